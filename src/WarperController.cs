/*
 * Switches its own BoxCollider2D on or off; the collider is cached in Awake, so calls need Awake
 * first.
 */
using UnityEngine;

public class WarperController : MonoBehaviour
{
    private BoxCollider2D bc2d;

    private void Awake()
    {
        bc2d = GetComponent<BoxCollider2D>();
    }

    public void Activate()
    {
        bc2d.enabled = true;
    }

    public void Deactivate()
    {
        bc2d.enabled = false;
    }
}
