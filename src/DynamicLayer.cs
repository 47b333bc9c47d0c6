using UnityEngine;

/// <summary>
/// Adjusts layer of object based on height of sprite in the game view
/// Lowest objects are rendered on top
/// </summary>
public class DynamicLayer : MonoBehaviour
{
    private SpriteRenderer rend;
    
    private void Awake()
    {
        rend = gameObject.GetComponent<SpriteRenderer>();
    }

    private void LateUpdate()
    {
        // Negative screen y of the sprite's bottom edge, so lower sprites draw on top; at a bottom
        // y of 300 pixels the order is -300.
        rend.sortingOrder = (int)(Camera.main.WorldToScreenPoint(rend.bounds.min).y) * -1;
    }
}
