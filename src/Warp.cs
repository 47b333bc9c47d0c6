/*
 * Fades the screen to black, moves whatever collider entered, together with the main camera, to
 * warpTarget, and then fades back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Warp : MonoBehaviour
{
    public Transform warpTarget;

    private IEnumerator OnTriggerEnter2D(Collider2D other)
    {
        ScreenFader sf = GameObject.FindGameObjectWithTag("Fader").GetComponent<ScreenFader>();
        yield return StartCoroutine(sf.FadeToBlack());
        other.gameObject.transform.position = warpTarget.position;
        // The camera takes the target's full position, z included.
        Camera.main.transform.position = warpTarget.position;
        yield return StartCoroutine(sf.FadeToClear());
    }
}
