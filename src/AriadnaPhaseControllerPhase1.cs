/*
 * Runs one enemy phase as a coroutine. It swaps DDRGeneration's arrow prefab for a layered one,
 * shows a random terrain with the memory screen and terrain camera, and fades the camera's
 * transition material in. It then waits until DDRGeneration stops attacking and starts
 * StopPhaseActions, which restores the prefab saved in Start, fades out and turns every terrain
 * and screen off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AriadnaPhaseControllerPhase1 : BasePhaseController
{
    public GameObject memoryScreen;

    public GameObject terrainCamera;

    public GameObject[] terrains;

    public GameObject dynamicLayeredArrowPrefab;
    GameObject originalArrow;

    private void Start()
    {
        // Saved before any phase runs so StopPhaseActions can put the prefab back after the swap.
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

        //Fade from white
        Material battleTransMat = terrainCamera.GetComponent<SimpleBlit>().TransitionMaterial;
        float cutoff = 1.0f;

        // Steps of 0.01 per frame take about 100 frames to go from 1 to 0.
        while (cutoff > 0.0f)
        {
            cutoff -= 0.01f;
            battleTransMat.SetFloat("_Cutoff", cutoff);
            yield return new WaitForEndOfFrame();
        }

        // Repeated float steps can end just below zero, so the cutoff is pinned at exactly 0.
        battleTransMat.SetFloat("_Cutoff", 0);


        //Wait for DDR to end
        yield return new WaitWhile(() => DDRGeneration.Instance.attacking);

        StartCoroutine("StopPhaseActions");

        yield return null;
    }
    public override IEnumerator StopPhaseActions()
    {
        running = false;

        DDRGeneration.Instance.arrowPrefab = originalArrow;

        //Fade to white
        Material battleTransMat = terrainCamera.GetComponent<SimpleBlit>().TransitionMaterial;
        float cutoff = 0f;

        // The loop runs while cutoff is at most 1, so it stops once the value passes 1, after
        // roughly 101 frames.
        while (cutoff <= 1.0f)
        {
            cutoff += 0.01f;
            battleTransMat.SetFloat("_Cutoff", cutoff);
            yield return new WaitForEndOfFrame();
        }

        battleTransMat.SetFloat("_Cutoff", 0);

        memoryScreen.SetActive(false);
        terrainCamera.SetActive(false);



        foreach (var terrain in terrains)
        {
            terrain.SetActive(false);
        }


        yield return null;
    }
}
