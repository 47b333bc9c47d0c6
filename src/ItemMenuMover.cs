using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemMenuMover : MonoBehaviour
{
    //Where to move to
    public Vector3 targetLoc;

    //Speed at which to move
    public float speed;

    //Original location
    Vector3 startLoc;

    private void Awake()
    {
        // The position at Awake is where MoveOut returns to.
        startLoc = transform.position;
    }

    //Move this menu to the given target location
    public IEnumerator MoveIn()
    {
        // Stopping the opposite move keeps two coroutines from lerping against each other. This
        // works only if that coroutine was started by its string name.
        StopCoroutine("MoveOut");

        while (Vector3.Distance(transform.position, targetLoc) > 0.01f)
        {
            // Each frame covers a share of the remaining distance, so motion eases out and never
            // lands exactly, hence the 0.01 threshold and the snap afterwards.
            transform.position = Vector3.Lerp(transform.position, targetLoc, Time.deltaTime * speed);

            yield return new WaitForEndOfFrame();
        }

        transform.position = targetLoc;
    }

    //Move this menu back to the start position
    public IEnumerator MoveOut()
    {
        StopCoroutine("MoveIn");

        while (Vector3.Distance(transform.position, startLoc) > 0.01f)
        {
            transform.position = Vector3.Lerp(transform.position, startLoc, Time.deltaTime * speed);

            yield return new WaitForEndOfFrame();
        }

        transform.position = startLoc;
    }
}
