/*
 * Fades to black on any trigger entry, then loads the final cavern floor once
 * Game.current.triggerFinishedAllPuzzles is set, and floor 1 otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WarpToNewRoomOrAriadna : MonoBehaviour
{
    private IEnumerator OnTriggerEnter2D(Collider2D other)
    {
        ScreenFader sf = GameObject.FindGameObjectWithTag("Fader").GetComponent<ScreenFader>();
        yield return StartCoroutine(sf.FadeToBlack());
        if (Game.current.triggerFinishedAllPuzzles)
        {
            SceneLoader.Instance.LoadIntoScene("Crystal Flowers Cavern - Final Floor");
        }
        else
        {
            SceneLoader.Instance.LoadIntoScene("Crystal Flowers Cavern - Floor 1");
        }
    }
}
