/*
 * Moves an NPC along a spline whose position wraps between 0 and 1. After a random rest it walks a
 * random stretch in a random direction. A saved state with both flags false shows the dead sprite
 * with animation and colliders off instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPCMovement : MonoBehaviour
{
    public bool canMove = true;
    Vector2 moveDirection;
    Animator anim;
    public BezierSpline path;
    bool moving;
    public float maxPathMotion = 1;
    public float moveSpeed = 0.1f;
    public float targetPathPosition;
    public float currentPathPosition;
    public float restingTime = 10;

    public Sprite deadSprite;
    public Collider2D[] aliveCollisions;

    void Start()
    {
        anim = GetComponent<Animator>();
        // Either flag means the NPC is alive, and its saved path position is restored.
        if (GetComponent<SerializedObject>().state.initialState || GetComponent<SerializedObject>().state.secondaryState)
        {
            if (GetComponent<SerializedObject>())
            {
                currentPathPosition = GetComponent<SerializedObject>().state.npcPathPosition;
            }
            StartCoroutine("BeginMoving");
        }
        else
        {
            anim.enabled = false;
            GetComponent<SpriteRenderer>().sprite = deadSprite;
            foreach(Collider2D col in GetComponents<Collider2D>())
            {
                col.enabled = false;
            }
        }
    }

    public IEnumerator GetToPath()
    {
        Vector3 initialPos = transform.position;
        // Each frame closes a Time.deltaTime fraction of the remaining gap, so the NPC slows near
        // the point, then allows wandering once within 0.05 units.
        while (Vector3.Distance(transform.position, path.GetPoint(currentPathPosition)) > 0.05f)
        {
            transform.position = Vector3.Lerp(transform.position, path.GetPoint(currentPathPosition), Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        canMove = true;
    }

    public IEnumerator BeginMoving()
    {
        while (true)
        {
            while(canMove)
            {
                // With the default restingTime of 10 the rest lasts 5 to 12.5 seconds; while
                // canMove is false the loop only checks again each frame.
                yield return new WaitForSeconds(Random.Range(restingTime * 0.5f, restingTime * 1.25f));
                StartCoroutine("MoveNPC");
                yield return new WaitUntil(()=>(!moving));
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public IEnumerator MoveNPC()
    {
        moving = true;
        anim.SetBool("iswalking", true);
        float sign = Mathf.Sign(Random.Range(-1f, 1f));
        targetPathPosition = currentPathPosition + Random.Range(maxPathMotion * 0.25f, maxPathMotion) * sign;
        // The overshoot clamps below set the position exactly to the target, which is what lets
        // this exact float comparison end the loop.
        while (currentPathPosition != targetPathPosition)
        {
            currentPathPosition += moveSpeed * sign * Time.deltaTime;
            if (sign > 0 && currentPathPosition > targetPathPosition)
            {
                currentPathPosition = targetPathPosition;
            }else if ( sign < 0 && currentPathPosition < targetPathPosition)
            {
                currentPathPosition = targetPathPosition;
            }

            // Wrapping shifts both values by 1 so their gap is kept; for example, at 0.98 heading
            // to 1.2, passing 1 gives about 0.01 heading to 0.2.
            if (currentPathPosition >= 1)
            {
                currentPathPosition -= 1;
                targetPathPosition -= 1;
            }else if (currentPathPosition < 0)
            {
                currentPathPosition += 1;
                targetPathPosition += 1;
            }
            anim.SetFloat("input_x", path.GetPoint(currentPathPosition).x - transform.position.x);
            anim.SetFloat("input_y", path.GetPoint(currentPathPosition).y - transform.position.y);
            transform.position = path.GetPoint(currentPathPosition);

            yield return new WaitForEndOfFrame();
        }
        moving = false;
        anim.SetBool("iswalking", false);
    }

    public void StopMoving()
    {
        // This also ends BeginMoving, so wandering stays off until BeginMoving is started again.
        StopAllCoroutines();
        moving = false;
        anim.SetBool("iswalking", false);
    }
}
