using UnityEngine;
using System.Collections.Generic;

public class DynamicLoaderFaster : MonoBehaviour
{
    public static DynamicLoaderFaster Instance;
    public Transform trackingTransform;
    public float trackingDist;

    public List<DynamicObjectReference> originalList;

    void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Start reads PlayerMovement.Instance, so the player must exist by then.
        trackingTransform = PlayerMovement.Instance.transform;

        foreach (Transform group in transform)
        {
            // Only the grandchildren are tracked; the group objects themselves always stay active.
            foreach (Transform actualObject in group)
            {
                originalList.Add(new DynamicObjectReference(actualObject));
            }
        }
    }

    void Update()
    {
        foreach (DynamicObjectReference reference in originalList)
        {
            float dist = Vector3.Distance(reference.trans.position, trackingTransform.position);

            // A distance equal to trackingDist counts as out of range. For example, with a value
            // of 20, an object exactly 20 away is hidden.
            if (dist >= trackingDist)
            {
                reference.trans.gameObject.SetActive(false);
            }
            else
            {
                reference.trans.gameObject.SetActive(true);
            }
        }
    }
}
