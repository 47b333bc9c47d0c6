using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Caches an object's start position; the loader uses these values, so objects are treated as never
/// moving.
/// </summary>
[System.Serializable]
public class DynamicObjectReference
{
    public Transform trans;
    public float xValue;
    public float yValue;
    public bool xInRange;
    public bool yInRange;

    public DynamicObjectReference(Transform trans)
    {
        this.trans = trans;
        xValue = trans.position.x;
        yValue = trans.position.y;
    }
}

/// <summary>
/// Shows only objects within xLoadDistance and yLoadDistance of the player, using two sorted lists
/// with a moving window in each.
/// </summary>
public class DynamicLoader : MonoBehaviour
{
    public static DynamicLoader Instance;
    public Transform trackingTransform;

    public float xLoadDistance = 20.0f;
    public float yLoadDistance = 20.0f;

    public List<DynamicObjectReference> originalList;
    public List<DynamicObjectReference> xList;
    public List<DynamicObjectReference> yList;

    public int xSmallIndex;
    public int xLargeIndex;
    public int ySmallIndex;
    public int yLargeIndex;

    void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        trackingTransform = PlayerMovement.Instance.transform;

        // Only grandchildren count as objects; direct children are just groups.
        foreach (Transform group in transform)
        {
            foreach (Transform actualObject in group)
            {
                originalList.Add(new DynamicObjectReference(actualObject));
            }
        }

        xList = new List<DynamicObjectReference>(originalList);
        yList = new List<DynamicObjectReference>(originalList);

        // The sentinels are never within range, so the windows stop at them and the indices never
        // leave the list.
        DynamicObjectReference posInfReference = new DynamicObjectReference(new GameObject("Positive Infinity").transform);
        posInfReference.trans.SetParent(transform);
        posInfReference.xValue = Mathf.Infinity;
        posInfReference.yValue = Mathf.Infinity;

        DynamicObjectReference negInfReference = new DynamicObjectReference(new GameObject("Negative Infinity").transform);
        negInfReference.trans.SetParent(transform);
        negInfReference.xValue = Mathf.NegativeInfinity;
        negInfReference.yValue = Mathf.NegativeInfinity;

        xList.Add(posInfReference);
        xList.Add(negInfReference);
        yList.Add(posInfReference);
        yList.Add(negInfReference);

        // The lists must be sorted so the in-range objects form one unbroken run between the two
        // indices.
        xList.Sort(delegate (DynamicObjectReference x, DynamicObjectReference y) {
            return x.xValue.CompareTo(y.xValue);
        });
        yList.Sort(delegate (DynamicObjectReference x, DynamicObjectReference y) {
            return x.yValue.CompareTo(y.yValue);
        });

        xSmallIndex = 0;
        // Moves past every object left of the range; the first object in range or right of the
        // player stops this loop, at the latest the positive infinity sentinel.
        while (xList[xSmallIndex].xValue < trackingTransform.position.x && Mathf.Abs(trackingTransform.position.x - xList[xSmallIndex].xValue) > xLoadDistance)
        {
            xList[xSmallIndex].trans.gameObject.SetActive(false);
            xSmallIndex+=1;
        }
        xLargeIndex = xList.Count - 1;
        // Trims the right end the same way; at the latest the negative infinity sentinel at index 0
        // stops it.
        while (xList[xLargeIndex].xValue > trackingTransform.position.x && Mathf.Abs(trackingTransform.position.x - xList[xLargeIndex].xValue) > xLoadDistance)
        {
            xList[xLargeIndex].trans.gameObject.SetActive(false);
            xLargeIndex-=1;
        }

        // Marks the x window; an object is shown only when its x and y flags are both set.
        for (int i = xSmallIndex; i < xLargeIndex + 1; i+=1)
        {
            xList[i].xInRange = true;
        }

        ySmallIndex = 0;
        while (yList[ySmallIndex].yValue < trackingTransform.position.y && Mathf.Abs(trackingTransform.position.y - yList[ySmallIndex].yValue) > yLoadDistance)
        {
            yList[ySmallIndex].trans.gameObject.SetActive(false);
            ySmallIndex+=1;
        }
        yLargeIndex = yList.Count - 1;
        while (yList[yLargeIndex].yValue > trackingTransform.position.y && Mathf.Abs(trackingTransform.position.y - yList[yLargeIndex].yValue) > yLoadDistance)
        {
            yList[yLargeIndex].trans.gameObject.SetActive(false);
            yLargeIndex-=1;
        }

        for (int i = ySmallIndex; i < yLargeIndex + 1; i+=1)
        {
            yList[i].yInRange = true;
        }
    }

    /// <summary>
    /// Each edge moves at most one step per frame, so a large jump takes several frames to settle.
    /// </summary>
    void Update()
    {
        // Things are in range. Activate objects until we find ones not in range.
        // NOTE: This means that since objects are sorted, no objects after the first not in range will be in range

        // Small-X-Side
        if (Mathf.Abs(trackingTransform.position.x - xList[xSmallIndex].xValue) > xLoadDistance)
        {
            // We are past the index's range
            xList[xSmallIndex].xInRange = false;
            // Hiding happens when either axis leaves range, while showing needs both axes in
            // range.
            xList[xSmallIndex].trans.gameObject.SetActive(false);
            // If we have exited out of the left side of our xrange
            if (xList[xSmallIndex].xValue < trackingTransform.position.x)
            {
                // If this object is to the left distance wise, move on
                xSmallIndex = Mathf.Min(xSmallIndex + 1, xList.Count - 1);
            }
        }

        // Grows the window by one to the left when the next lower object has come into range.
        if (xSmallIndex - 1 >= 0)
        {
            if (Mathf.Abs(trackingTransform.position.x - xList[xSmallIndex - 1].xValue) <= xLoadDistance)
            {
                xList[xSmallIndex - 1].xInRange = true;

                TryActivate(xList[xSmallIndex - 1]);

                xSmallIndex-=1;
            }
        }

        // Large-X-Side
        if (Mathf.Abs(trackingTransform.position.x - xList[xLargeIndex].xValue) > xLoadDistance)
        {
            // We are past the index's range
            xList[xLargeIndex].xInRange = false;
            // Leaving range on x alone is enough to hide the object.
            xList[xLargeIndex].trans.gameObject.SetActive(false);
            // If we exit out of the right side of our x loading
            if (xList[xLargeIndex].xValue > trackingTransform.position.x)
            {
                // If this object is to the right distance wise (negative inf in)
                xLargeIndex = Mathf.Max(xLargeIndex - 1, 0);
            }
        }

        // Grows the window by one to the right when the next object has come into range.
        if (xLargeIndex + 1 < xList.Count)
        {
            if (Mathf.Abs(trackingTransform.position.x - xList[xLargeIndex + 1].xValue) <= xLoadDistance)
            {
                xList[xLargeIndex + 1].xInRange = true;

                TryActivate(xList[xLargeIndex + 1]);

                xLargeIndex+=1;
            }
        }

        // Small-Y-Side
        if (Mathf.Abs(trackingTransform.position.y - yList[ySmallIndex].yValue) > yLoadDistance)
        {
            // We are past the index's range
            yList[ySmallIndex].yInRange = false;
            // Same rules as the x side, applied on the y axis.
            yList[ySmallIndex].trans.gameObject.SetActive(false);
            // If we have exited out of the lower side of our yrange
            if (yList[ySmallIndex].yValue < trackingTransform.position.y)
            {
                // If this object is below distance wise, move on
                ySmallIndex = Mathf.Min(ySmallIndex + 1, yList.Count - 1);
            }
        }

        if (ySmallIndex - 1 >= 0)
        {
            if (Mathf.Abs(trackingTransform.position.y - yList[ySmallIndex - 1].yValue) <= yLoadDistance)
            {
                yList[ySmallIndex - 1].yInRange = true;

                TryActivate(yList[ySmallIndex - 1]);

                ySmallIndex-=1;
            }
        }

        // Large-Y-Side
        if (Mathf.Abs(trackingTransform.position.y - yList[yLargeIndex].yValue) > yLoadDistance)
        {
            // We are past the index's range
            yList[yLargeIndex].yInRange = false;
            yList[yLargeIndex].trans.gameObject.SetActive(false);
            // If we exit out of the upper side of our y loading
            if (yList[yLargeIndex].yValue > trackingTransform.position.y)
            {
                // If this object is above distance wise
                yLargeIndex = Mathf.Max(yLargeIndex - 1, 0);
            }
        }

        if (yLargeIndex + 1 < yList.Count)
        {
            if (Mathf.Abs(trackingTransform.position.y - yList[yLargeIndex + 1].yValue) <= yLoadDistance)
            {
                yList[yLargeIndex + 1].yInRange = true;

                TryActivate(yList[yLargeIndex + 1]);

                yLargeIndex+=1;
            }
        }
    }

    /// <summary>
    /// Called when one axis comes into range; the object shows only if the other axis is in range
    /// too.
    /// </summary>
    void TryActivate(DynamicObjectReference referenceObj)
    {
        if (referenceObj.xInRange && referenceObj.yInRange)
        {
            referenceObj.trans.gameObject.SetActive(true);
        }
    }
}
