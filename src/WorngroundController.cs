/*
 * Builds a grid of floor tiles that find each other by probing points 0.5 units away on the
 * Wornground layer. Each tile gives itself a tiny centred collider in Awake, so neighbours can
 * find it when their Start runs. Blocks flag occupancy through ObjectMovedOn and ObjectMovedOff,
 * and pressure plates also poll every frame for the player. Activation goes out as TryActivate and
 * TryDeactivate messages to the tile's own GameObject, and any tile without a receiver ignores
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorngroundController : MonoBehaviour
{
    private static LayerMask worngroundMask;
    public bool isPressurePlate;
    public bool isPlayerOn = false;
    public bool isObjectOn = false;
    public WornGroundType type;
    public WorngroundController northGroundController;
    public WorngroundController eastGroundController;
    public WorngroundController southGroundController;
    public WorngroundController westGroundController;

    public Collider2D col;

    private void Awake()
    {
        // Assumes the tile objects sit on the Wornground layer; both the neighbour probes and
        // PushController use this mask.
        worngroundMask = 1 << LayerMask.NameToLayer("Wornground");

        gameObject.AddComponent<BoxCollider2D>();
        BoxCollider2D bc = GetComponent<BoxCollider2D>();
        bc.offset = Vector2.zero;
        // The 0.05 box sits at the tile centre, so a probe 0.5 away hits only the neighbouring
        // tile's centre.
        bc.size = new Vector2(.05f, .05f);

        if (isPressurePlate)
        {
            StartCoroutine("CheckForPlayer");
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // A neighbour field stays as set in the Inspector, or null, when the probe finds no tile
        // on that side.
        if(Physics2D.OverlapPoint(new Vector2(transform.position.x, transform.position.y + 0.5f), worngroundMask))
        {
            northGroundController = Physics2D.OverlapPoint(new Vector2(transform.position.x, transform.position.y + 0.5f), worngroundMask).GetComponent<WorngroundController>();
        }

        if (Physics2D.OverlapPoint(new Vector2(transform.position.x + 0.5f, transform.position.y), worngroundMask))
        {
            eastGroundController = Physics2D.OverlapPoint(new Vector2(transform.position.x + 0.5f, transform.position.y), worngroundMask).GetComponent<WorngroundController>();
        }

        if (Physics2D.OverlapPoint(new Vector2(transform.position.x, transform.position.y - 0.5f), worngroundMask))
        {
            southGroundController = Physics2D.OverlapPoint(new Vector2(transform.position.x, transform.position.y - 0.5f), worngroundMask).GetComponent<WorngroundController>();
        }

        if (Physics2D.OverlapPoint(new Vector2(transform.position.x - 0.5f, transform.position.y), worngroundMask))
        {
            westGroundController = Physics2D.OverlapPoint(new Vector2(transform.position.x - 0.5f, transform.position.y), worngroundMask).GetComponent<WorngroundController>();
        }
    }

    public void ObjectMovedOn()
    {
        isObjectOn = true;
        // DontRequireReceiver lets tiles with no TryActivate handler ignore the message.
        SendMessage("TryActivate", Directions.None, SendMessageOptions.DontRequireReceiver);
    }
    public void ObjectMovedOff()
    {
        isObjectOn = false;
        SendMessage("TryDeactivate", SendMessageOptions.DontRequireReceiver);
    }

    IEnumerator CheckForPlayer()
    {
        while (true)
        {
            // Cleared on every check and set again below while the player stands on the plate.
            isPlayerOn = false;
            if ((col = Physics2D.OverlapArea(new Vector2(transform.position.x - 0.15f, transform.position.y + 0.125f), new Vector2(transform.position.x + 0.15f, transform.position.y + 0.12f), 1 << LayerMask.NameToLayer("Default"))) != null)
            {
                // Only a collider named Player counts; another Default-layer collider in the area
                // matches neither branch, so that frame neither activates nor deactivates.
                if (col.name == "Player")
                {
                    isPlayerOn = true;
                    SendMessage("TryActivate", Directions.None, SendMessageOptions.DontRequireReceiver);
                }
            } 
            else if (!isObjectOn)
            {
                // An occupying block keeps the plate active after the player steps off.
                SendMessage("TryDeactivate", SendMessageOptions.DontRequireReceiver);
            }

            yield return new WaitForEndOfFrame();
        }
    }
}
