using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the settings and indices only; nothing here changes what is active.
/// </summary>
public class DynamicSerializedLoader : MonoBehaviour
{
    public static DynamicSerializedLoader Instance;
    private Transform playerReference;
    public Transform trackingTransform;
    public List<Transform> serializedList;

    //Load distance for including objects
    public float loadDistance = 20.0f;

    //Index values for tracking where to modify loads
    public int smallIndex;
    public int largeIndex;
}
