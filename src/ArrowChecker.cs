/*
 * Reads lane key presses during an attack and turns them into graded hits or misses, spawning a
 * feedback sprite and applying damage. It owns four per-lane arrow lists, indexed North, East,
 * South and West as 0 to 3. DDRGeneration appends to these lists when spawning, and Arrow removes
 * from their front when destroyed. Each press looks only at the first arrow in its lane: if that
 * arrow is within range the Arrow grades it, otherwise the press counts as a miss. Damage goes to
 * the enemy in a player attack and to the player in an enemy attack.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowChecker : MonoBehaviour {

    /// <summary>
    /// This is set in Awake, and other classes reach the checker only through it.
    /// </summary>
    public static ArrowChecker Instance;
    public GameObject[] arrowFields;
    /// <summary>
    /// This array is indexed by the HitTypes value, so its order must follow that enum.
    /// </summary>
    public GameObject[] arrowHitSprites;
    /// <summary>
    /// There is one list per lane, with the oldest spawned arrow first.
    /// </summary>
    public List<GameObject>[] arrows = new List<GameObject>[4];

    private void Awake()
    {
        Instance = this;
        // The lists are created in Awake so they exist before any arrow is added to them.
        for (int i = 0; i < arrows.Length; i++)
        {
            arrows[i] = new List<GameObject>();
        }
    }

    // Update is called once per frame
    void Update () {

        // Keys are ignored outside an attack. DDRGeneration sets attacking while it waits for and
        // runs an attack.
        if (DDRGeneration.Instance.attacking)
        {
            // A press counts as a miss when the lane has no arrow or when its front arrow is still
            // too far away.
            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
            {
                if (arrows[0].Count > 0)
                {
                    if (arrows[0][0].GetComponent<Arrow>().WithinHitRange())
                    {
                        arrows[0][0].GetComponent<Arrow>().HitArrow();
                    }
                    else
                    {
                        CauseMissEffect(ArrowTypes.North);
                    }
                }
                else
                {
                    CauseMissEffect(ArrowTypes.North);
                }
            }
            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
            {
                if (arrows[1].Count > 0)
                {
                    if (arrows[1][0].GetComponent<Arrow>().WithinHitRange())
                    {
                        arrows[1][0].GetComponent<Arrow>().HitArrow();
                    }
                    else
                    {
                        CauseMissEffect(ArrowTypes.East);
                    }
                }
                else
                {
                    CauseMissEffect(ArrowTypes.East);
                }
            }
            if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
            {
                if (arrows[2].Count > 0)
                {
                    if (arrows[2][0].GetComponent<Arrow>().WithinHitRange())
                    {
                        arrows[2][0].GetComponent<Arrow>().HitArrow();
                    }
                    else
                    {
                        CauseMissEffect(ArrowTypes.South);
                    }
                }
                else
                {
                    CauseMissEffect(ArrowTypes.South);
                }
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
            {
                if (arrows[3].Count > 0)
                {
                    if (arrows[3][0].GetComponent<Arrow>().WithinHitRange())
                    {
                        arrows[3][0].GetComponent<Arrow>().HitArrow();
                    }
                    else
                    {
                        CauseMissEffect(ArrowTypes.West);
                    }
                }
                else
                {
                    CauseMissEffect(ArrowTypes.West);
                }
            }
        }  
	}

    /// <summary>
    /// During an enemy attack a miss costs the player the full per-arrow damage. During a player
    /// attack it only spawns the sprite. In any other state it is logged.
    /// </summary>
    public void CauseMissEffect(ArrowTypes directionType)
    {
        SpawnHitText(directionType, HitTypes.Miss);

        switch (TurnController.Instance.currentBattleState)
        {
            case BattleState.PlayerAttack:
                break;
            case BattleState.EnemyAttack:
                CharacterManager.Instance.DamagePlayer(DDRGeneration.Instance.currentAttacksIndividualArrowDamage);
                break;
            default:
                Debug.Log("ERROR: Missed arrow from battle state: " + TurnController.Instance.currentBattleState.ToString());
                break;
        }
    }

    public void CauseHitEffect(ArrowTypes directionType, HitTypes hitType)
    {
        switch(hitType)
        {
            case HitTypes.Perfect:
                SpawnHitText(directionType, HitTypes.Perfect);
                break;
            case HitTypes.Close:
                SpawnHitText(directionType, HitTypes.Close);
                break;
            case HitTypes.Off:
                SpawnHitText(directionType, HitTypes.Off);
                break;
            default:
                Debug.Log("ERROR: CauseHitEffect wasn't given a possible HitType");
                break;
        }

        // Damage uses integer division. With 10 per arrow, a player Close deals 5 and an Off deals
        // 2 to the enemy. In an enemy attack, Perfect blocks all damage, Close lets 5 through and
        // Off lets 7 through.
        switch(TurnController.Instance.currentBattleState)
        {
            case BattleState.PlayerAttack:
                switch (hitType)
                {
                    case HitTypes.Perfect:
                        CharacterManager.Instance.DamageEnemy(DDRGeneration.Instance.currentAttacksIndividualArrowDamage);
                        break;
                    case HitTypes.Close:
                        CharacterManager.Instance.DamageEnemy(DDRGeneration.Instance.currentAttacksIndividualArrowDamage / 2);
                        break;
                    case HitTypes.Off:
                        CharacterManager.Instance.DamageEnemy(DDRGeneration.Instance.currentAttacksIndividualArrowDamage / 4);
                        break;
                    default:
                        Debug.Log("ERROR: CauseHitEffect wasn't given a possible HitType");
                        break;
                }
                break;
            case BattleState.EnemyAttack:
                switch (hitType)
                {
                    case HitTypes.Perfect:
                        break;
                    case HitTypes.Close:
                        CharacterManager.Instance.DamagePlayer(DDRGeneration.Instance.currentAttacksIndividualArrowDamage / 2);
                        break;
                    case HitTypes.Off:
                        CharacterManager.Instance.DamagePlayer((3 * DDRGeneration.Instance.currentAttacksIndividualArrowDamage) / 4);
                        break;
                    default:
                        Debug.Log("ERROR: CauseHitEffect wasn't given a possible HitType");
                        break;
                }
                break;
            default:
                Debug.Log("ERROR: Hit arrow from impossible battle state: " + TurnController.Instance.currentBattleState.ToString());
                break;
        }
    }

    private void SpawnHitText(ArrowTypes direction, HitTypes spriteType)
    {
        // The sprite appears 0.75 units above its lane field, shifted sideways by a random amount
        // between -0.5 and 0.5.
        Vector3 spawnLocation = (Vector3.up * .75f) + (Vector3.right * Random.Range(-.5f, .5f));
        switch(direction)
        {
            case ArrowTypes.North:
                spawnLocation += arrowFields[0].transform.position;
                break;
            case ArrowTypes.East:
                spawnLocation += arrowFields[1].transform.position;
                break;
            case ArrowTypes.South:
                spawnLocation += arrowFields[2].transform.position;
                break;
            case ArrowTypes.West:
                spawnLocation += arrowFields[3].transform.position;
                break;
            default:
                spawnLocation += Vector3.zero;
                break;
        }
        GameObject spawnedObject = Instantiate(arrowHitSprites[(int)spriteType], spawnLocation, Quaternion.identity);
    }
}
