/*
 * Runs the cherry blossom quest as a chain of coroutines driven by the flags on Game.current.
 * Unless the quest is already completed, WispDance circles the five wisps around the campfire
 * spline, and the shouldDance flag pauses it without losing its place. PossessObjects parks each
 * unfound wisp, invisible, on its object and pulses that object's sprite. SceneStarter(1) plays
 * the opening scene, which scatters the wisps and sets cherryBlossomStarted. GhostScenes plays
 * once per recovered wisp and, on the fifth, chains into Scene2, which merges the wisps into
 * largeWisp, grants rewards and sets cherryBlossomCompleted. Start reads those flags, so a
 * reloaded game resumes at the right stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CherryBlossomCutSceneController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is only valid after this object wakes, and a later instance replaces it;
    /// the trigger reaches the controller through this field.
    /// </summary>
    public static CherryBlossomCutSceneController Instance;

    public GameObject clock;
    public GameObject dialogueBox;
    /// <summary>
    /// Index i pairs wisps[i] with possessedObjectsSprites[i], runawayPaths[i] and
    /// cherryBlossomWispsFound[i]; several loops run to a fixed 5, so each of these needs at least
    /// five entries.
    /// </summary>
    public GameObject[] wisps;
    public GameObject largeWisp;
    public BezierSpline campfirePath;
    public BezierSpline[] runawayPaths;
    public SpriteRenderer[] possessedObjectsSprites;
    /// <summary>
    /// Seconds per lap of the campfire path; Scene2 lowers it toward 0.5, which both speeds the
    /// dance and drives the merge.
    /// </summary>
    public float wispDanceDuration = 1f;
    /// <summary>
    /// Alpha change per second; with pulseSpeed 0.7 and pulseLowPoint 0.65, one fade from 1 down to
    /// 0.65 takes 0.5 s.
    /// </summary>
    public float pulseSpeed;
    public float pulseLowPoint = 0.65f;
    /// <summary>
    /// Pausing keeps wispDanceProgression inside the running coroutine, so the dance resumes where
    /// it stopped.
    /// </summary>
    private bool shouldDance = true;
    public float runawaySpeed = 1f;
    public Vector3 treeStandingPoint;
    public float combineSpeed = 1f;
    public CherryBlossomCutSceneTrigger questStart;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // A completed quest removes the whole wisp group; otherwise the dance starts and, if the
        // quest was already begun, possession resumes and the start trigger is removed so the
        // opening scene cannot replay.
        if (Game.current.cherryBlossomCompleted)
        {
            // Destroys the parent of the first wisp, so every wisp is expected to share that
            // parent.
            Destroy(wisps[0].transform.parent.gameObject);
        } else
        {
            StartCoroutine("WispDance");
            if (Game.current.cherryBlossomStarted)
            {
                StartCoroutine("PossessObjects");
                Destroy(questStart.gameObject);
            }
        }
    }

    IEnumerator WispDance()
    {
        float wispDanceProgression = 0f;

        foreach(GameObject wisp in wisps)
        {
            wisp.GetComponent<Animator>().SetBool("iswalking", true);
        }

        while (true)
        {
            if (shouldDance)
            {
                // Advances the lap fraction and wraps it into 0..1; with duration 1 s, 0.95 plus a
                // 0.1 s frame gives 1.05, which wraps to 0.05.
                wispDanceProgression = (wispDanceProgression + Time.deltaTime * (1f / wispDanceDuration)) > 1 ? wispDanceProgression + Time.deltaTime * (1f / wispDanceDuration) - 1 : wispDanceProgression + Time.deltaTime * (1f / wispDanceDuration);
                for (int i = 0; i < 5; i++)
                {
                    // Before the quest starts every wisp dances; after it starts, only recovered
                    // wisps do, and the rest stay parked on their objects.
                    if(Game.current.cherryBlossomWispsFound[i] || !Game.current.cherryBlossomStarted)
                    {
                        // Offsets of 0.2 spread the five wisps evenly around the loop; at
                        // progression 0.9, wisp 3 sits at 1.5 - 1 = 0.5.
                        Vector3 newPosition = campfirePath.GetPoint((wispDanceProgression + 0.2f * i) < 1 ? (wispDanceProgression + 0.2f * i) : (wispDanceProgression + 0.2f * i) - 1);
                        // The Animator gets this frame's movement delta, read before the position
                        // is updated, so each wisp faces the way it travels.
                        wisps[i].GetComponent<Animator>().SetFloat("input_x", newPosition.x - wisps[i].transform.position.x);
                        wisps[i].GetComponent<Animator>().SetFloat("input_y", newPosition.y - wisps[i].transform.position.y);
                        wisps[i].transform.position = newPosition;
                    }
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator PossessObjects()
    {
        for(int i = 0; i < 5; i++)
        {
            if (!Game.current.cherryBlossomWispsFound[i])
            {
                // Each unfound wisp is moved onto its object and made fully transparent; the
                // object's pulsing sprite stands in for it.
                wisps[i].transform.position = possessedObjectsSprites[i].transform.position;
                wisps[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                wisps[i].GetComponent<Animator>().SetBool("iswalking", false);
                possessedObjectsSprites[i].gameObject.AddComponent<ActionReceiver>();
                // possessionIndex ties the added touch component to slot i, which matches the
                // index GhostScenes takes.
                possessedObjectsSprites[i].gameObject.AddComponent<ActionPossessedObjectTouch>().possessionIndex = i;
            }
        }

        float alphaValue = 1f;
        bool[] currentPossessedObjects = new bool[5];
        while (true)
        {
            // The found flags are copied once per pulse cycle, so an object found mid-cycle keeps
            // receiving the pulse colour until the next copy.
            Game.current.cherryBlossomWispsFound.CopyTo(currentPossessedObjects, 0);
            while (alphaValue > pulseLowPoint)
            {
                // Clamped so alpha stops exactly at the low point and the next loop rises from
                // there back to 1.
                alphaValue = Mathf.Max(pulseLowPoint, alphaValue - Time.deltaTime * pulseSpeed);

                Color curPossessionColor = new Color(1, 1, 1, alphaValue);
                for(int i = 0; i < 5; i++)
                {
                    if (!currentPossessedObjects[i])
                    {
                        possessedObjectsSprites[i].color = curPossessionColor;
                    }
                }

                yield return new WaitForEndOfFrame();
            }

            while (alphaValue < 1f)
            {
                alphaValue = Mathf.Min(1, alphaValue + Time.deltaTime * pulseSpeed);

                Color curPossessionColor = new Color(1, 1, 1, alphaValue);
                for (int i = 0; i < 5; i++)
                {
                    if (!currentPossessedObjects[i])
                    {
                        possessedObjectsSprites[i].color = curPossessionColor;
                    }
                }

                yield return new WaitForEndOfFrame();
            }
        }
    }

    public void SceneStarter(int sceneNumber)
    {
        // The coroutine is started by name, so the number selects Scene1 or Scene2; started this
        // way it can also be stopped by name.
        StartCoroutine("Scene" + sceneNumber);
    }

    IEnumerator Scene1()
    {
        PlayerMovement.Instance.inCutscene = true;
        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        // Each fade is started on the fader and then awaited through its isFading flag, so later
        // steps run on a fully black or fully clear screen.
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        SetClockInvis();

        PlayerMovement.Instance.transform.position = treeStandingPoint;
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_x", 0f);
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_y", 1f);
        // The camera centres on the campfire path object while the player is placed at the tree
        // facing up.
        CameraFollow.Instance.target = campfirePath.transform;
        CameraFollow.Instance.InstantCenter();

        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        yield return new WaitForSeconds(3);

        // Pauses the dance and turns every wisp idle and facing down to address the player.
        shouldDance = false;
        foreach(GameObject wisp in wisps)
        {
            wisp.GetComponent<Animator>().SetBool("iswalking", false);
            wisp.GetComponent<Animator>().SetFloat("input_x", 0);
            wisp.GetComponent<Animator>().SetFloat("input_y", -1);
        }
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue("CHERRYBLOSSOM_SCENE_1_TEXT_1"), "Wisps", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue("CHERRYBLOSSOM_SCENE_1_TEXT_2"), "Wisps", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue("CHERRYBLOSSOM_SCENE_1_TEXT_3"), "Wisps", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        for (int i = 0; i < runawayPaths.Length; i++)
        {
            // Control point 0 of each runaway path is moved to its wisp's current local position,
            // so each escape starts where the wisp stopped dancing.
            runawayPaths[i].SetControlPoint(0, wisps[i].transform.localPosition);
        }

        foreach (GameObject wisp in wisps)
        {
            wisp.GetComponent<Animator>().SetBool("iswalking", true);
        }

        float runawayProgression = 0f;
        // runawayProgression rises at runawaySpeed per second and is clamped at 1; at speed 1 the
        // escape lasts one second, and every wisp ends at the end of its path.
        while(runawayProgression < 1f)
        {
            runawayProgression = Mathf.Min(1f, runawayProgression + Time.deltaTime * runawaySpeed);

            for(int i = 0; i < wisps.Length; i++)
            {
                Vector3 newPosition = runawayPaths[i].GetPoint(runawayProgression);
                wisps[i].GetComponent<Animator>().SetFloat("input_x", newPosition.x - wisps[i].transform.position.x);
                wisps[i].GetComponent<Animator>().SetFloat("input_y", newPosition.y - wisps[i].transform.position.y);
                wisps[i].transform.position = runawayPaths[i].GetPoint(runawayProgression);
            }

            yield return new WaitForEndOfFrame();
        }
        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        // Possession starts under the black screen, parking all five wisps because none are found
        // yet.
        StartCoroutine("PossessObjects");
        // cherryBlossomStarted is set before this coroutine next yields, so when the dance resumes
        // it moves only found wisps and leaves the parked ones alone.
        shouldDance = true;
        foreach (GameObject wisp in wisps)
        {
            wisp.GetComponent<Animator>().SetBool("iswalking", false);
        }
        SetClockSolid();
        CameraFollow.Instance.target = PlayerMovement.Instance.transform;
        CameraFollow.Instance.InstantCenter();
        Game.current.cherryBlossomStarted = true;

        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
        PlayerMovement.Instance.inCutscene = false;
    }

    public IEnumerator GhostScenes(int possessionIndex)
    {
        PlayerMovement.Instance.inCutscene = true;
        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        SetClockInvis();

        // The camera follows the recovered wisp, which is turned toward the player.
        CameraFollow.Instance.target = wisps[possessionIndex].transform;
        CameraFollow.Instance.InstantCenter();

        wisps[possessionIndex].GetComponent<Animator>().SetFloat("input_x", PlayerMovement.Instance.transform.position.x - wisps[possessionIndex].transform.position.x);
        wisps[possessionIndex].GetComponent<Animator>().SetFloat("input_y", PlayerMovement.Instance.transform.position.y - wisps[possessionIndex].transform.position.y);

        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        // The hidden wisp fades from alpha 0 to 1 over one second.
        float alphaValue = 0f;
        while (alphaValue < 1)
        {
            alphaValue = Mathf.Min(1, alphaValue + Time.deltaTime);
            Color curWispColor = new Color(1, 1, 1, alphaValue);
            wisps[possessionIndex].GetComponent<SpriteRenderer>().color = curWispColor;
            yield return new WaitForEndOfFrame();
        }

        // Counts found flags plus one for this wisp, whose own flag is not yet set; with two
        // already found, count is 3 and the line key is CHERRYBLOSSOM_WISP_3.
        int count = 1;
        foreach (bool wisp in Game.current.cherryBlossomWispsFound)
        {
            if (wisp) count++;
        }
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue("CHERRYBLOSSOM_WISP_" + count), "Wisp", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        // Marking it found and walking hands the wisp to WispDance, which moves it onto the
        // campfire path from the next frame.
        Game.current.cherryBlossomWispsFound[possessionIndex] = true;
        wisps[possessionIndex].GetComponent<Animator>().SetBool("iswalking", true);

        // On the fifth wisp the screen stays black, the clock hidden and the player in cutscene;
        // Scene2 starts from that state and restores all of them at its end.
        if (count == 5)
        {
            SceneStarter(2);
        } else
        {
            SetClockSolid();
            CameraFollow.Instance.target = PlayerMovement.Instance.transform;
            CameraFollow.Instance.InstantCenter();

            ScreenFader.Instance.StartCoroutine("FadeToClear");
            yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
            PlayerMovement.Instance.inCutscene = false;
        }
    }

    IEnumerator Scene2()
    {
        // No fade out here: GhostScenes left the screen black before calling this.
        PlayerMovement.Instance.transform.position = treeStandingPoint;
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_x", 0f);
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_y", 1f);
        CameraFollow.Instance.target = campfirePath.transform;
        CameraFollow.Instance.InstantCenter();

        shouldDance = false;

        for (int i = 0; i < wisps.Length; i++)
        {
            // Places wisp i at lap fraction 0.2*i, the same even spacing the dance uses at
            // progression 0.
            wisps[i].transform.position = campfirePath.GetPoint(0.2f * i);
        }

        foreach (GameObject wisp in wisps)
        {
            wisp.GetComponent<Animator>().SetFloat("input_x", 0);
            wisp.GetComponent<Animator>().SetFloat("input_y", -1);
        }
        foreach (GameObject wisp in wisps)
        {
            wisp.GetComponent<Animator>().SetBool("iswalking", false);
        }
        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue("CHERRYBLOSSOM_SCENE_2_TEXT_1"), "Wisps", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // Kept only as the start value for the shrink scalar below.
        float originalDanceDuration = wispDanceDuration;
        shouldDance = true;
        foreach (GameObject wisp in wisps)
        {
            wisp.GetComponent<Animator>().SetBool("iswalking", true);
        }
        largeWisp.GetComponent<Animator>().SetFloat("input_x", 0);
        largeWisp.GetComponent<Animator>().SetFloat("input_y", -1);
        // If wispDanceDuration already starts at 0.5 or less, this loop is skipped and the wisps
        // are destroyed at once.
        while (wispDanceDuration > 0.5f)
        {
            wispDanceDuration = Mathf.Max(0.5f, wispDanceDuration - Time.deltaTime * combineSpeed);

            
            // Runs from 1 down to 0 as the duration falls; with an original of 1 s, a duration of
            // 0.75 gives 0.25 / 0.5 = 0.5, halving the path size and the wisps' alpha.
            float curScalar = ((wispDanceDuration - 0.5f) / (originalDanceDuration - 0.5f));
            campfirePath.transform.localScale = Vector3.one * curScalar;

            foreach (GameObject wisp in wisps)
            {
                wisp.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, curScalar);
            }

            // Once the small wisps are below a quarter scale, the large wisp grows from 0 to scale
            // 2 and alpha 0 to 1; at curScalar 0.125 it has scale 1 and alpha 0.5.
            if (curScalar < 0.25f)
            {
                float largeWispScalar = (0.25f - curScalar) / 0.125f;
                largeWisp.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, largeWispScalar / 2);
                largeWisp.transform.localScale = new Vector3(largeWispScalar, largeWispScalar, largeWispScalar);
            }


            yield return new WaitForEndOfFrame();
        }
        // The dance is stopped by name before the wisps are destroyed, so it no longer touches
        // them.
        StopCoroutine("WispDance");
        foreach (GameObject wisp in wisps)
        {
            GameObject.Destroy(wisp);
        }

        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue("CHERRYBLOSSOM_SCENE_2_TEXT_2"), "Wisps", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);
        DialogueText.Instance.DisplayText(DialogueRepo.Instance.GetDialogue("CHERRYBLOSSOM_SCENE_2_TEXT_3"), dialogueBox);
        Game.current.totalMemoriesCollected++;
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);
        Game.current.questItems.Add(new QuestItem(questItemTypes.EssenceOfBoredom));
        DialogueText.Instance.DisplayText(DialogueRepo.Instance.GetDialogue("CHERRYBLOSSOM_SCENE_2_TEXT_4"), dialogueBox);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        Game.current.shards.Add(new Shard(shardTypes.boredom));

        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
        SetClockSolid();
        CameraFollow.Instance.target = PlayerMovement.Instance.transform;
        CameraFollow.Instance.InstantCenter();
        Destroy(largeWisp);
        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
        // Set only after the final fade, so a reload from here on takes the completed branch in
        // Start and removes the wisps.
        Game.current.cherryBlossomCompleted = true;
        PlayerMovement.Instance.inCutscene = false;
    }

    /// <summary>
    /// Forces every Image under the clock to white at alpha 0, so any tint is replaced;
    /// SetClockSolid restores white at alpha 1.
    /// </summary>
    private void SetClockInvis()
    {
        clock.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        foreach(Image image in clock.GetComponentsInChildren<Image>())
        {
            image.color = new Color(1, 1, 1, 0);
        }
    }

    private void SetClockSolid()
    {
        clock.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        foreach (Image image in clock.GetComponentsInChildren<Image>())
        {
            image.color = new Color(1, 1, 1, 1);
        }
    }
}
