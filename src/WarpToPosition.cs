/*
 * Fades to black, moves the player assigned in the inspector to warpTarget, and fades back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WarpToPosition : MonoBehaviour
{
    public Vector3 warpTarget;
    public GameObject player;

    /// <summary>
    /// The same sequence, with no name check.
    /// </summary>
    private IEnumerator Action()
    {

        ScreenFader sf = GameObject.FindGameObjectWithTag("Fader").GetComponent<ScreenFader>();
        yield return StartCoroutine(sf.FadeToBlack());
        player.transform.position = warpTarget;
        yield return StartCoroutine(sf.FadeToClear());
    }

    private IEnumerator OnTriggerEnter2D(Collider2D other)
    {
        // Only an object named exactly Player starts the warp, yet the object moved is the player
        // field, not the collider that entered.
        if (other.gameObject.name == "Player")
        {
            ScreenFader sf = GameObject.FindGameObjectWithTag("Fader").GetComponent<ScreenFader>();
            yield return StartCoroutine(sf.FadeToBlack());
            player.transform.position = warpTarget;
            yield return StartCoroutine(sf.FadeToClear());
        }
    }
}
