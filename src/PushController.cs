/*
 * Moves a block one tile at a time across a grid of WorngroundController tiles when the player
 * keeps pushing into it. A collision with the player starts PushCheck, which needs the push held
 * in one cardinal direction for 25 frames within 0.75 s. It then checks the player's side, the
 * tile's allowed axis and the neighbour's occupancy before Push slides the block 0.5 units. The
 * pushing flag stays set from the check until the slide lands, so only one push runs at a time.
 * The block tells the tiles it leaves and lands on, which lets pressure plates react.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PushController : MonoBehaviour
{
    /// <summary>
    /// Frames of sustained contact a push needs; together with pushTimeLimit the player must push
    /// for 25 frames within 0.75 s.
    /// </summary>
    private static int contactLimit = 25;
    private static float pushTimeLimit = 0.75f;
    private static float lerpSpeed = 3f;
    /// <summary>
    /// Each frame moves the block by 1/50 of its step, so a 0.5 step takes about 50 frames at 0.01
    /// per frame.
    /// </summary>
    private static float moveFactor = 50f;

    public bool pushing;

    private WorngroundController currentWorngroundController;

    // Start is called before the first frame update
    void Start()
    {
        // Finds the tile under the collider's centre on the Wornground layer, so the block must
        // start over such a tile.
        currentWorngroundController = Physics2D.OverlapPoint((Vector2) transform.position + GetComponent<BoxCollider2D>().offset, 1 << LayerMask.NameToLayer("Wornground")).GetComponent<WorngroundController>();
        // Claims the starting tile, so no other block can be pushed onto it.
        currentWorngroundController.ObjectMovedOn();
    }

    private void OnCollisionStay2D(Collision2D col)
    {
        if (col.gameObject.tag.Equals("Player") && !this.pushing )
        {
            // The player's current moving direction is passed in; the pushing guard keeps repeated
            // stay events from starting more checks.
            StartCoroutine("PushCheck", PlayerMovement.Instance.movingDirection);
        }
    }

    IEnumerator PushCheck(Directions pushDirection)
    {
        // Only the four cardinal directions can push; other directions return without setting
        // pushing.
        if(pushDirection == Directions.NorthEast || pushDirection == Directions.SouthEast || pushDirection == Directions.SouthWest || pushDirection == Directions.NorthWest || pushDirection == Directions.None)
        {
            yield break;
        }

        this.pushing = true;

        float deltaTime = 0f;
        int contactFrames = 0;

        // The post-increment counts the frame before the test, so the loop ends once 25 frames
        // pass, time runs out, or the player turns. Reaching the frame limit first is the only
        // success path, and the only one that leaves contactFrames above the limit.
        while (contactFrames++ < contactLimit && (deltaTime += Time.deltaTime) < pushTimeLimit && PlayerMovement.Instance.movingDirection == pushDirection)
        {
            yield return new WaitForEndOfFrame();
        }

        // Timing out or changing direction leaves contactFrames at most at the limit, which falls
        // through to clearing pushing.
        if (contactFrames > contactLimit)
        {
            switch (pushDirection)
            {
                case Directions.North:
                    // The push is accepted only when the player's collider centre is on the far
                    // side from the move, a neighbour exists, the tile type allows this axis
                    // (LeftRight blocks north and south, UpDown blocks east and west) and the
                    // neighbour is free.
                    if ((PlayerMovement.Instance.transform.position.y + PlayerMovement.Instance.GetComponent<BoxCollider2D>().offset.y < transform.position.y + GetComponent<BoxCollider2D>().offset.y)
                        && currentWorngroundController.northGroundController != null && currentWorngroundController.type != WornGroundType.LeftRight
                        && !currentWorngroundController.northGroundController.isObjectOn)
                    {
                        // The old tile is released and the new one claimed before the slide
                        // starts; Push marks the new tile occupied as the slide starts.
                        currentWorngroundController.ObjectMovedOff();
                        currentWorngroundController = currentWorngroundController.northGroundController;
                        // The 0.5 step matches the spacing WorngroundController uses to find its
                        // neighbours.
                        StartCoroutine("Push", new Vector3(0f, 0.5f, 0f));
                    } 
                    else
                    {
                        pushing = false;
                    }
                    break;
                case Directions.East:
                    if ((PlayerMovement.Instance.transform.position.x + PlayerMovement.Instance.GetComponent<BoxCollider2D>().offset.x < transform.position.x + GetComponent<BoxCollider2D>().offset.x)
                        && currentWorngroundController.eastGroundController != null && currentWorngroundController.type != WornGroundType.UpDown
                        && !currentWorngroundController.eastGroundController.isObjectOn)
                    {
                        currentWorngroundController.ObjectMovedOff();
                        currentWorngroundController = currentWorngroundController.eastGroundController;
                        StartCoroutine("Push", new Vector3(0.5f, 0f, 0f));
                    } 
                    else
                    {
                        pushing = false;
                    }
                    break;
                case Directions.South:
                    if ((PlayerMovement.Instance.transform.position.y + PlayerMovement.Instance.GetComponent<BoxCollider2D>().offset.y > transform.position.y + GetComponent<BoxCollider2D>().offset.y)
                        && currentWorngroundController.southGroundController != null && currentWorngroundController.type != WornGroundType.LeftRight
                        && !currentWorngroundController.southGroundController.isObjectOn)
                    {
                        currentWorngroundController.ObjectMovedOff();
                        currentWorngroundController = currentWorngroundController.southGroundController;
                        StartCoroutine("Push", new Vector3(0f, -0.5f, 0f));
                    }
                    else
                    {
                        pushing = false;
                    }
                    break;
                case Directions.West:
                    if ((PlayerMovement.Instance.transform.position.x + PlayerMovement.Instance.GetComponent<BoxCollider2D>().offset.x > transform.position.x + GetComponent<BoxCollider2D>().offset.x)
                        && currentWorngroundController.westGroundController != null && currentWorngroundController.type != WornGroundType.UpDown
                        && !currentWorngroundController.westGroundController.isObjectOn)
                    {
                        currentWorngroundController.ObjectMovedOff();
                        currentWorngroundController = currentWorngroundController.westGroundController;
                        StartCoroutine("Push", new Vector3(-0.5f, 0f, 0f));
                    }
                    else
                    {
                        pushing = false;
                    }
                    break;
                default:
                    Debug.Log("direction = " + pushDirection);
                    break;
            }
        } 
        else
        {
            pushing = false;
        }
    }

    IEnumerator Push(Vector3 deltaPosition)
    {
        // The new tile is taken at once, so no other block is pushed onto it during the slide.
        currentWorngroundController.isObjectOn = true;
        Vector3 startPosition = transform.position;
        Vector3 targetPosition = startPosition + deltaPosition;
        float targetDistance = deltaPosition.magnitude;
        Vector3 moveVector = deltaPosition / moveFactor;
        // The block advances before each distance check, so the loop ends on the first frame the
        // step reaches or passes the target.
        while (Vector3.Distance(startPosition, transform.position += moveVector) < targetDistance)
        {
            yield return new WaitForEndOfFrame();
        }
        // Snaps to the exact target to remove drift from the summed steps.
        transform.position = targetPosition;

        // Landing notifies the new tile, which can trigger a pressure plate through TryActivate.
        currentWorngroundController.ObjectMovedOn();

        // Cleared last, so a new push cannot start until the block has landed.
        pushing = false;
    }
}
