/*
 * Enables the end texts only while ms.screen is gameover and fills them from MasterScript's
 * results: the headline from win or loss, the loss reason from the remaining time, elapsed time as
 * starttime minus finaltime, lives floored at 0, and the score.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class EndgameScript : MonoBehaviour
{
    public TextMeshPro[] endTMPros;
    public TextMeshPro timeText;
    public TextMeshPro livesText;
    public TextMeshPro scoreText;
    public TextMeshPro resultText;
    public TextMeshPro resultTextB;
    public TextMeshPro gameOverText;
    
    public MasterScript ms;
    void Start()
    {
        
    }

    void Update()
    {
        if (ms.screen != "gameover")
        {
            for (int i = 0; i < endTMPros.Length; i++)
            {
                endTMPros[i].enabled = false;
            }
        }
        else
        {
            for (int i = 0; i < endTMPros.Length; i++)
            {
                endTMPros[i].enabled = true;
            }
            
            if (ms.won)
            {
                gameOverText.text = "You Win!";
                resultText.text = "You Are The True Pumpking!";
            }
            else
            {
                // A loss with no time left reads as a timeout, and any other loss is put down to
                // lives.
                if (ms.finaltime <= 0)
                {
                    resultText.text = $"Ran Out Of Time!";
                }
                else
                {
                    resultText.text = $"Ran Out Of Lives!";
                }
                gameOverText.text = "Game Over!";
            }
            
            resultTextB.text = resultText.text;

            string formatTime = HelpFuncs.formattime(ms.starttime - ms.finaltime);
            
            timeText.text = formatTime;
            string lives = HelpFuncs.livesdisplay(Mathf.Max(ms.finallives, 0));
            livesText.text = Mathf.Max(ms.finallives, 0).ToString();
            // A 0 is appended, so a stored score of 57 shows as 570.
            string score = "Final Score: " + ms.score.ToString() + "0";
            scoreText.text = score;
        }
        
    }
}
