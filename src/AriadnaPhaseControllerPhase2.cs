/*
 * Runs a phase that keeps reshaping the arrow game while DDRGeneration is attacking. Each pass
 * shows the next terrain from a shuffled grab bag and takes the next attack from
 * attackPathsHolderPhase's grab bag. It points DDRGeneration at that attack's paths and sprites,
 * moves the arrow fields, and re-routes arrows already on screen. A five-second Timer coroutine
 * holds the loop through waitingForSwitch until the timer runs out or attacking ends.
 * StopPhaseActions then restores the arrow prefab, hides the screens and marks the enemy as dead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AriadnaPhaseControllerPhase2 : BasePhaseController
{
    public GameObject memoryScreen;

    public GameObject terrainCamera;

    public GameObject[] terrains;
    /// <summary>
    /// Each value must be a valid index into terrains.
    /// </summary>
    public int[] terrainGrabbag;
    /// <summary>
    /// Pending terrain indices in shuffled order, drained from the front and refilled from
    /// terrainGrabbag when empty.
    /// </summary>
    public List<int> terrainGrabbagList = new List<int>();

    public Phase attackPathsHolderPhase;

    int currentAttackPathIndex;

    public GameObject dynamicLayeredArrowPrefab;
    GameObject originalArrow;

    /// <summary>
    /// Set by Timer while it counts; the main loop waits for it to clear.
    /// </summary>
    bool waitingForSwitch;

    private void Start()
    {
        originalArrow = DDRGeneration.Instance.arrowPrefab;
    }

    public override IEnumerator StartPhaseActions()
    {
        running = true;

        DDRGeneration.Instance.arrowPrefab = dynamicLayeredArrowPrefab;

        //Choose terrain
        terrains[Random.Range(0, terrains.Length)].SetActive(true);

        //Turn on memory screen
        memoryScreen.SetActive(true);
        terrainCamera.SetActive(true);

        while (DDRGeneration.Instance.attacking)
        {
            //Reset grabbagList if needed
            if (terrainGrabbagList.Count == 0)
            {
                for (int i = 0; i < terrainGrabbag.Length; i++)
                {
                    // Inserting each entry at a random slot from 0 to Count, end included,
                    // shuffles the bag. For example, {0,1,2} can come out as [2,0,1], so every
                    // terrain shows once before any repeats.
                    terrainGrabbagList.Insert(UnityEngine.Random.Range(0, terrainGrabbagList.Count + 1), terrainGrabbag[i]);
                }
            }



            //Choose terrain to enable
            foreach (var terrain in terrains)
            {
                terrain.SetActive(false);
            }
            terrains[terrainGrabbagList[0]].SetActive(true);
            terrainGrabbagList.RemoveAt(0);





            //Pick new attack path
            currentAttackPathIndex = attackPathsHolderPhase.GetGrabbagAttackIndex();

            DDRGeneration.Instance.currentArrowPaths = attackPathsHolderPhase.attacks[currentAttackPathIndex].attackArrowPaths;

            if (attackPathsHolderPhase.attacks[currentAttackPathIndex].hasUniqueArrows)
            {
                DDRGeneration.Instance.currentArrowSprites = attackPathsHolderPhase.attacks[currentAttackPathIndex].attackArrowSprites;
            }
            else
            {
                DDRGeneration.Instance.currentArrowSprites = DDRGeneration.Instance.defaultArrowSprites;
            }

            //Update arrow field pos to new attack paths
            for (int i = 0; i < DDRGeneration.Instance.arrowFields.Length; i++)
            {
                // Each field sits at the point at parameter 1 of its path, so arrowFields must not
                // have more entries than currentArrowPaths.
                DDRGeneration.Instance.arrowFields[i].transform.localPosition = DDRGeneration.Instance.currentArrowPaths[i].GetPoint(1);
            }


            //Alter already spawned arrows
            Arrow[] arrows = DDRGeneration.Instance.arrowsParent.GetComponentsInChildren<Arrow>();

            foreach (Arrow a in arrows)
            {
                switch (a.arrowType)
                {
                    // Paths are read in North, East, South, West order, so an attack's
                    // attackArrowPaths must list four paths in that order.
                    case ArrowTypes.North: a.arrowPath = DDRGeneration.Instance.currentArrowPaths[0]; break;
                    case ArrowTypes.East: a.arrowPath = DDRGeneration.Instance.currentArrowPaths[1]; break;
                    case ArrowTypes.South: a.arrowPath = DDRGeneration.Instance.currentArrowPaths[2]; break;
                    case ArrowTypes.West: a.arrowPath = DDRGeneration.Instance.currentArrowPaths[3]; break;
                }
            }





            //Wait for next path start time
            StartCoroutine("Timer", 5f);

            //Wait for next path if needed
            yield return new WaitUntil(() => !waitingForSwitch || !DDRGeneration.Instance.attacking);
        }
        //DDR has ended

        StartCoroutine("StopPhaseActions");

        yield return null;
    }
    public override IEnumerator StopPhaseActions()
    {
        running = false;

        // Needs a TurnController on this same GameObject.
        GetComponent<TurnController>().currentBattleState = BattleState.EnemyDead;

        DDRGeneration.Instance.arrowPrefab = originalArrow;

        //Turn off memory screen
        memoryScreen.SetActive(false);
        terrainCamera.SetActive(false);



        foreach (var terrain in terrains)
        {
            terrain.SetActive(false);
        }

        yield return null;
    }

    IEnumerator Timer(float waitTime)
    {
        waitingForSwitch = true;

        yield return new WaitForSeconds(waitTime);

        waitingForSwitch = false;
    }
}
