/*
 * Moves one rhythm arrow along a spline over a fixed time, then shrinks it away and reports a miss
 * if no key press has used it first. ArrowChecker calls WithinHitRange and HitArrow on the front
 * arrow of a lane. Both the hit path and the miss path end in DestroyArrow, which removes the
 * front entry of the lane list and destroys the object, and that also stops this coroutine.
 */
using UnityEngine;
using System.Collections;

public class Arrow : MonoBehaviour {

    public BezierSpline arrowPath;
    public float arrowPathTimeInSeconds;
    public ArrowTypes arrowType;

    public float progress;
    public bool finishedMoving;
    public float timeSinceFinish;

    /// <summary>
    /// The shrink phase lasts as long as the widest hit window, so an arrow stays hittable until it
    /// has fully vanished.
    /// </summary>
    private static float shrinkTime = (1.0f / 6.0f);

    
    /// <summary>
    /// Timing windows, in seconds from the arrow's arrival, are about 0.042, 0.083 and 0.167.
    /// </summary>
    private float perfect = (5.0f / 120.0f);
    private float close = (1.0f / 12.0f);
    private float off = (1.0f / 6.0f);

    // Use this for initialization
    void Start () {
        StartCoroutine("MoveArrow");
    }

    public IEnumerator MoveArrow()
    {
        while (progress < 1.0f)
        {

            // Progress is the fraction of the path covered. With a 2 second path and a 0.02 second
            // frame it grows by 0.01 per frame, and the clamp puts the last point exactly at the
            // path end.
            progress += Time.deltaTime / arrowPathTimeInSeconds;
            if (progress > 1f)
            {
                progress = 1f;
            }
            transform.localPosition = arrowPath.GetPoint(progress);
            yield return new WaitForEndOfFrame();
        }
        finishedMoving = true;

        while(timeSinceFinish < shrinkTime)
        {
            timeSinceFinish += Time.deltaTime;
            // Scale falls linearly from 1 to 0 over the shrink time, and z stays at 1.
            float scale = (shrinkTime - timeSinceFinish) / shrinkTime;
            this.transform.localScale = new Vector3(scale, scale, 1.0f);

            if(timeSinceFinish >= shrinkTime)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        // This is reached only if no hit destroyed the arrow first.
        ArrowChecker.Instance.CauseMissEffect(this.arrowType);
        DestroyArrow();
    }

    public bool WithinHitRange()
    {
        // For example, a 2 second path at progress 0.95 has 0.1 seconds left, which is inside the
        // 1/6 second window.
        if(finishedMoving || (arrowPathTimeInSeconds - (progress * arrowPathTimeInSeconds) <= off))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void HitArrow()
    {
        if (!finishedMoving)
        {
            // This is the number of seconds left before arrival. A 2 second path at progress 0.97
            // gives 0.06, which grades as Close.
            float distance = arrowPathTimeInSeconds - (progress * arrowPathTimeInSeconds);

            if (distance <= perfect)
            {
                ArrowChecker.Instance.CauseHitEffect(this.arrowType, HitTypes.Perfect);
            }
            else if (distance <= close)
            {
                ArrowChecker.Instance.CauseHitEffect(this.arrowType, HitTypes.Close);
            }
            else if (distance <= off)
            {
                ArrowChecker.Instance.CauseHitEffect(this.arrowType, HitTypes.Off);
            }
            else
            {
                Debug.Log("Tried to hit but arrow should've been destroyed because it's before possible hit time and should've been a miss");
            }
        }
        else
        {
            // After arrival, the grade uses the time elapsed since finishing instead.
            if (timeSinceFinish <= perfect)
            {
                ArrowChecker.Instance.CauseHitEffect(this.arrowType, HitTypes.Perfect);
            }
            else if (timeSinceFinish <= close)
            {
                ArrowChecker.Instance.CauseHitEffect(this.arrowType, HitTypes.Close);
            }
            else if (timeSinceFinish <= off)
            {
                ArrowChecker.Instance.CauseHitEffect(this.arrowType, HitTypes.Off);
            }
            else
            {
                Debug.Log("Tried to hit but arrow should've been destroyed because it's past final hit time and should've been a miss");
                Debug.Log("Time was: " + timeSinceFinish);
            }

        }
        DestroyArrow();
    }

    public void DestroyArrow()
    {
        switch(this.arrowType)
        {
            case ArrowTypes.North:
                ArrowChecker.Instance.arrows[0].RemoveAt(0);
                break;
            case ArrowTypes.East:
                ArrowChecker.Instance.arrows[1].RemoveAt(0);
                break;
            case ArrowTypes.South:
                ArrowChecker.Instance.arrows[2].RemoveAt(0);
                break;
            case ArrowTypes.West:
                ArrowChecker.Instance.arrows[3].RemoveAt(0);
                break;
        } 
        Destroy(gameObject);
    }
}
