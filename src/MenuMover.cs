/*
 * Two coroutines glide the object to targetLoc or back to startLoc, and each first stops the other
 * by name. Every frame the object covers a deltaTime * speed fraction of the remaining gap, so the
 * motion eases out, then it snaps into place once within 0.01 units.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuMover : MonoBehaviour
{
    public Vector3 targetLoc;
    public float speed;
    private Vector3 startLoc;

    public IEnumerator MoveIn()
    {
        StopCoroutine("MoveOut");
        while (Vector3.Distance(transform.position, targetLoc) > 0.01f) {
            transform.position = Vector3.Lerp(transform.position, targetLoc, Time.deltaTime * speed);
            yield return new WaitForEndOfFrame();
        }
        transform.position = targetLoc;
    }

    public IEnumerator MoveOut()
    {
        StopCoroutine("MoveIn");
        while (Vector3.Distance(transform.position, startLoc) > 0.01f) {
            transform.position = Vector3.Lerp(transform.position, startLoc, Time.deltaTime * speed);
            yield return new WaitForEndOfFrame();
        }
        transform.position = startLoc;
    }
}
