/*
 * Keeps one child icon per life to show, destroying or adding at the end of the list each frame
 * until the count matches livesToShow, which is floored at 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameLiveDisplay : MonoBehaviour
{
    public GameObject lifeDisplayPrefab;

    public int livesToShow = 5;

    List<GameObject> lives = new List<GameObject>();

    public float spacing = 1.1f;

    void Start()
    {
        
    }

    void Update()
    {
        if (livesToShow < 0)
        {
            livesToShow = 0;
        }
        
        while (livesToShow < lives.Count)
        {
            Destroy(lives[lives.Count - 1]);
            lives.RemoveAt(lives.Count - 1);
        }

        while (livesToShow > lives.Count)
        {
            var go = GameObject.Instantiate(lifeDisplayPrefab);
            go.transform.parent = this.transform;
            // Each new icon goes left of the last: icon n sits at -n * spacing, so the third sits
            // at -2.2.
            go.transform.localPosition = new Vector3(-lives.Count * spacing, 0, 0);
            go.transform.localScale = Vector3.one;
            lives.Add(go);
        }
    }
}
