/*
 * Fades between clips: PlayMusic only records the target, and Update fades the current clip out,
 * switches to the target (or stops on -1) and fades back in, with volume equal to fadeVol times
 * playVolume.
 */
using UnityEngine;

public class LevelMusic : MonoBehaviour
{
    public int musicToPlay = 0;
    public AudioClip[] music;
    private AudioSource audioSource;
    private float fadeVol;

    public int testIndex = 0;
    private int targetClip = -1;
    public float playVolume = 0.5f;
    
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        PlayMusic(musicToPlay, false);
    }

    public void PlayMusic(int index, bool fadeIn)
    {
        if (targetClip == index)
        {
            return;
        }
        
        targetClip = index;
        
        if (!fadeIn)
        {
            // Without fadeIn the volume drops to 0, so the switch happens on the next Update.
            fadeVol = 0;
        }
    }
    
    void Update ()
    {
        // fadeVol moves by deltaTime in either direction, so a full fade out or in takes one
        // second.
        if (targetClip != musicToPlay)
        {
            fadeVol -= Time.deltaTime;
            if (fadeVol <= 0.0f)
            {
                musicToPlay = targetClip;
                
                if (musicToPlay != -1)
                {
                    audioSource.clip = music[musicToPlay];
                    audioSource.Play(); 
                }
                else
                {
                    audioSource.Stop();
                }
            }
        }
        
        if (targetClip == musicToPlay && musicToPlay != -1)
        {
            fadeVol += Time.deltaTime;
            fadeVol = Mathf.Min(fadeVol, 1.0f);
        }

        audioSource.volume = fadeVol * playVolume;
    }
}
