/*
 * Follows the player with a horizontal dead zone and 16-unit vertical screens, or sweeps back and
 * forth in Scroll, clamping so the view stays within x 0.3 to 127.7. PlayerUpdate also switches
 * the active background holder and the music by the player's 16-unit depth band. LateUpdate
 * handles the fade overlay, the end screen positions and the title music. Actor reads camx and
 * camy for culling, and camera(x, y) places the transform.
 */
using UnityEngine;

public class CamScript : MonoBehaviour 
{
	public float camx;
	public float camy;
	private float startZ;
	public float camytarget;
	public float camoff;
	public SpriteRenderer gameOverFade;
	public Transform gameOverTF;
	public Transform gamewonTF;
	public GameObject[] bgObjHolders;
	public MasterScript ms;

	public LevelMusic levelMusic;
	
	private float camDisplayHalfWidth;

	/// <summary>
	/// No real width matches this value, so the first check always measures the view.
	/// </summary>
	private int lastScreenWidth = -1234;
	private float minX = 0.3f;
	private float maxX = 127.7f;

	private int lastPlayerLevel = -1;
	private float camOffDistance = 2.5f;
	private void Awake()
	{
		startZ = transform.position.z;
	}

    public void ResetCam()
	{
		camx = 0;
		camy = 0;
		camytarget = -8;
		camoff = 0;
    }
    
    /// <summary>
    /// Finds half the visible world width by casting the bottom-left screen corner onto the z = 0
    /// plane; this is redone only when the screen width changes.
    /// </summary>
    private void ScreenSizeCheck()
    {
	    if (lastScreenWidth != Screen.width) //Screen size changed!
	    {
		    lastScreenWidth = Screen.width;

		    Ray ray = GetComponent<Camera>().ScreenPointToRay(Vector3.zero);
		
		    Plane p = new Plane(-Vector3.forward, Vector3.zero);
		    float dist = 0f;
		    if (p.Raycast(ray, out dist))
		    {
			    var hitpoint = ray.origin + ray.direction * dist;
			    camDisplayHalfWidth = transform.position.x - hitpoint.x;
		    }
	    }
    }

    public void PlayerUpdate(Actor player)
	{
		ScreenSizeCheck();
		
		// Dead zone: camx may lag the player by up to 1.5 units, shifted by the previous update's
		// camoff.
		camx = Mathf.Clamp(camx, player.x - 1.5f + camoff, player.x + 1.5f + camoff);
		camx = Mathf.Clamp(camx, minX + camDisplayHalfWidth, maxX - camDisplayHalfWidth);

		// Depth bands of 16: y above -16 is band 0, above -32 band 1, above -48 band 2, otherwise
		// band 3; band 1 leads the camera the other way.
		int useLevel = 3;
		camoff = camOffDistance;
		if (player.y > -16 * 3)
		{
			useLevel = 2;
			camoff = camOffDistance;
		}
		if (player.y > -16 * 2)
		{
			useLevel = 1;
			camoff = -camOffDistance;
		}
		if (player.y > -16 * 1)
		{
			useLevel = 0;
			camoff = camOffDistance;
		}
		
		if (lastPlayerLevel != useLevel)
		{
			lastPlayerLevel = useLevel;
			
			for (int i = 0; i < bgObjHolders.Length; i++)
			{
				if (i == useLevel)
					bgObjHolders[i].SetActive(true);
				else
					bgObjHolders[i].SetActive(false);
			}
			// The music index is the band plus one, with a fade.
			levelMusic.PlayMusic(lastPlayerLevel + 1, true);
		}
		
		
		// camytarget moves in whole 16-unit steps when the player leaves its ±8 window; camy eases
		// 20% of the gap per update and snaps once within 1, e.g. from 0 toward -16 it goes -3.2,
		// then -5.76.
		if (player.y > camytarget + 8f)
		{
			camytarget += 16f;
		}
		if (player.y < camytarget - 8f)
		{
			camytarget -= 16f;
		}
		if (camy < camytarget + 1f && camy > camytarget - 1f)
		{
			camy = camytarget;
			return;
		}
		camy = Mathf.Lerp(camy, camytarget, 0.2f);
	}

	/// <summary>
	/// Here camytarget is only a direction flag: 0 scrolls right by 0.0625 per call and any other
	/// value scrolls left, flipping at each clamped edge.
	/// </summary>
	public void Scroll()
	{
		ScreenSizeCheck();
		
		camy = -8f;
		if (camytarget == 0f)
		{
			camx += 0.0625f;
		}
		if (camytarget != 0f)
		{
			camx -= 0.0625f;
		}
		if (camx > maxX - camDisplayHalfWidth)
		{
			camytarget = 1f;
		}
		if (camx < minX + camDisplayHalfWidth)
		{
			camytarget = 0f;
		}
		camx = Mathf.Clamp(camx, minX + camDisplayHalfWidth, maxX - camDisplayHalfWidth);
	}

	public void camera()
	{
		
	}

	public void camera(float x, float y)
	{
		transform.position = new Vector3(x, y, startZ);
	}

	private void LateUpdate()
	{
		if (ms.screen == "gameover")
		{
			gameOverFade.enabled = true;
			if (ms.won)
			{
				transform.position = gamewonTF.position;
			}
			else
			{
				transform.position = gameOverTF.position;
			}
		}
		else if (CreditsScript.showCredits || ms.paused)
		{
			gameOverFade.enabled = true;
		}
		else
		{
			gameOverFade.enabled = false;
		}
		
		
		if (ms.screen == "title")
		{
			levelMusic.PlayMusic(0, false);
			levelMusic.playVolume = 1f;
			// Reset so the next PlayerUpdate reselects the background and the music.
			lastPlayerLevel = -1;
			for (int i = 0; i < bgObjHolders.Length; i++)
			{
				if (i == 0)
					bgObjHolders[i].SetActive(true);
				else
					bgObjHolders[i].SetActive(false);
			}
			
			if (MenuCollection.menuName != "Credits")
			{
				MenuCollection.menuName = "Title";
			}
		}
		else
		{
			levelMusic.playVolume = 0.5f;
			
			if (ms.screen == "gameover")
			{
				levelMusic.playVolume = 0f;
				levelMusic.PlayMusic(-1, false);
			}
		}
	}
}
