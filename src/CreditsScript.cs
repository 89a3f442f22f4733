/*
 * Scrolls the credits text up by speed each frame while the static showCredits flag is set; at
 * maxY it clears the flag and returns the menu to the title, and while hidden the text rests at
 * its start position.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class CreditsScript : MonoBehaviour
{
    private Vector3 startPos;

    private TextMeshPro tmp;
    public static bool showCredits = false;

    public float maxY = 50f;
    public float speed = 5f;

    void Start()
    {
        startPos = transform.localPosition;
        tmp = GetComponent<TextMeshPro>();
    }

    void Update()
    {
        if (!showCredits)
        {
            tmp.enabled = false;
            transform.localPosition = startPos;
        }
        else
        {
            tmp.enabled = true;
            transform.localPosition += Vector3.up * speed;
            if (transform.localPosition.y > maxY)
            {
                showCredits = false;
                MenuCollection.menuName = "Title";
            }
        }
    }
}
