/*
 * Runs the snow village story as a chain of coroutine cutscenes, Scene1 to Scene7. They pose the
 * player, walk a ghost-girl object along Bezier splines, show dialogue, raise the snow particle
 * rate step by step and set progress flags on Game.current. On load, Start reads those flags and
 * reapplies the lasting world changes of each finished scene (trigger colliders off, carts moved,
 * enemies shown or hidden, snow rate), then resumes Scene7 if Scene6 was done. The longer scenes
 * share one order: set PlayerMovement.inCutscene, fade to black, rearrange while the screen is
 * dark, fade back, play the scene, write its flag and release the player. Fades and dialogue are
 * awaited by polling ScreenFader.isFading and DialogueText.showingText, so those singletons must
 * exist while a scene runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Exposes itself through the static Instance, and every object, spline and point is assigned in
/// the Inspector. The index-based code below needs allTriggers to hold at least six entries and
/// enemyNPCMovements at least six.
/// </summary>
public class SnowVillageCutSceneController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened controller is the one reachable here.
    /// </summary>
    public static SnowVillageCutSceneController Instance;

    /// <summary>
    /// dialogueBox is passed to every DialogueText call. ghostGirl and memoryShard are destroyed
    /// during Scene7, so no code may use them after that point.
    /// </summary>
    public GameObject clock, dialogueBox, ghostGirl, memoryShard;
    /// <summary>
    /// Scene1, and Start for a save past Scene1, only enable each enemy's SpriteRenderer and
    /// movement rather than activating it. Scene3 and completion deactivate the whole objects.
    /// </summary>
    public GameObject[] enemies;
    public GameObject grandValkyrie;
    /// <summary>
    /// toggledTriggers are switched on once Scene3 ends. Start reads allTriggers by fixed index (0,
    /// 1, 2 and 5 for scenes 1, 2, 3 and 6), and completion deactivates all of them.
    /// </summary>
    public GameObject[] toggledTriggers, allTriggers;

    /// <summary>
    /// Each weather change sets the same emission rate on every system: 40 after Scene2, 70 after
    /// Scene3, 90 in Scene4, 180 in Scene5, 250 in Scene6, and 20 when Start resumes after Scene6.
    /// </summary>
    public ParticleSystem[] snow;

    /// <summary>
    /// Splines sampled with GetPoint(t) for t from 0 to 1. Scene7 also runs path 7 backwards, from
    /// 1 down to 0.3, to carry the memory shard.
    /// </summary>
    public BezierSpline ghostGirlPath1, ghostGirlPath2, ghostGirlPath3, ghostGirlPath7;
    /// <summary>
    /// World point the Grand Valkyrie eases toward in Scene6 before her line.
    /// </summary>
    public Vector3 grandValkyrieDialoguePoint;

    /// <summary>
    /// In Scene1, cameraPanPathTarget is moved along this spline and serves as both the camera
    /// target and the DynamicLoader tracking transform for the whole pan.
    /// </summary>
    public BezierSpline cameraPanPath;
    public Transform cameraPanPathTarget;

    // scene 1
    float scene1PathProgression;
    /// <summary>
    /// Positions the player is moved to while the screen is black at the start of the matching
    /// scene.
    /// </summary>
    public Vector3 scene1StandingPoint;
    /// <summary>
    /// Scene1PanningListener starts GetToPath on indices 0 to 5 in turn, so this needs at least six
    /// entries.
    /// </summary>
    public NPCMovement[] enemyNPCMovements;
    public Transform cart1;
    /// <summary>
    /// Cart1 has two resting places: this one after Scene1 and on completion, and
    /// cart1TargetPosition2 after Scene3.
    /// </summary>
    public Vector3 cart1TargetPosition;

    // scene 2
    float scene2PathProgression;
    public Vector3 scene2StandingPoint;
    public Transform cart2;
    public Vector3 cart2TargetPosition;

    // scene 3
    float scene3PathProgression;
    public Vector3 scene3StandingPoint;
    public Vector3 cart1TargetPosition2;

    // scene 6
    public Vector3 scene6StandingPoint;

    // scene 7
    float scene7PathProgression;

    /// <summary>
    /// Fraction of a spline covered per second. At 0.1 the ghost girl needs 10 seconds for path 1;
    /// the later scenes divide it by 2 or 4 for slower walks.
    /// </summary>
    public float pathMoveSpeed = 0.1f;

    // dialogue variables
    string scene1dialogueStopText1Variable = "SNOW_SCENE_1_STOP_TEXT_1";
    string scene1dialogueStopText2Variable = "SNOW_SCENE_1_STOP_TEXT_2";
    string scene1dialogueStopText3Variable = "SNOW_SCENE_1_STOP_TEXT_3";
    string scene1dialogueStopText4Variable = "SNOW_SCENE_1_STOP_TEXT_4";

    string scene2dialogueStopText1Variable = "SNOW_SCENE_2_STOP_TEXT_1";
    string scene2dialogueStopText2Variable = "SNOW_SCENE_2_STOP_TEXT_2";
    string scene2dialogueStopText3Variable = "SNOW_SCENE_2_STOP_TEXT_3";

    string scene3dialogueStopText1Variable = "SNOW_SCENE_3_STOP_TEXT_1";
    string scene3dialogueStopText2Variable = "SNOW_SCENE_3_STOP_TEXT_2";
    string scene3dialogueStopText3Variable = "SNOW_SCENE_3_STOP_TEXT_3";
    string scene3dialogueStopText4Variable = "SNOW_SCENE_3_STOP_TEXT_4";
    string scene3dialogueStopText5Variable = "SNOW_SCENE_3_STOP_TEXT_5";
    string scene3dialogueStopText6Variable = "SNOW_SCENE_3_STOP_TEXT_6";

    string scene7dialogueStopText1Variable = "SNOW_SCENE_7_STOP_TEXT_1";
    string scene7dialogueStopText2Variable = "SNOW_SCENE_7_STOP_TEXT_2";
    string scene7dialogueStopText3Variable = "SNOW_SCENE_7_STOP_TEXT_3";
    string scene7dialogueStopText4Variable = "SNOW_SCENE_7_STOP_TEXT_4";
    string scene7dialogueStopText5Variable = "SNOW_SCENE_7_STOP_TEXT_5";
    string scene7dialogueStopText6Variable = "SNOW_SCENE_7_STOP_TEXT_6";

    /// <summary>
    /// Assigning Instance in Awake makes it available before any Start call reads it.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // The completed branch applies the final world state directly. Otherwise each
        // finished-scene flag gets its own if, so a save past Scene3 runs the Scene1, Scene2 and
        // Scene3 blocks in order and later values win: snow ends at 70, cart1 ends at
        // cart1TargetPosition2, and the enemies end inactive.
        if (Game.current.snowVillageCompleted)
        {
            // cutscene completed
            // turn off enemies
            foreach(GameObject obj in enemies)
            {
                obj.SetActive(false);
            }

            // turn off triggers
            foreach(GameObject obj in allTriggers)
            {
                obj.SetActive(false);
            }

            // turn on grand valkyrie
            grandValkyrie.SetActive(true);

            // move cart
            cart1.position = cart1TargetPosition;

        } else if (Game.current.snowVillageStarted)
        {
            // not completed but has started
            ghostGirl.transform.SetParent(PlayerMovement.Instance.transform);
            // Attaches the ghost girl to the player at a fixed local offset and restarts her
            // tracking coroutine by name, the same state every walking scene leaves her in when it
            // ends.
            ghostGirl.transform.localPosition = new Vector2(-0.1f, -0.2f);
            ghostGirl.GetComponent<GhostGirlController>().StartCoroutine("PlayerAnimationTracking");

            if (Game.current.snowVillageFinishedScene1)
            {
                // trigger off; move cart; enemies on;
                allTriggers[0].GetComponent<BoxCollider2D>().enabled = false;
                cart1.position = cart1TargetPosition;
                
                // Scene1 leaves the enemies active, with visible sprites and movement allowed, so
                // the same two switches are restored here.
                foreach(GameObject obj in enemies)
                {
                    obj.GetComponent<SpriteRenderer>().enabled = true;
                    obj.GetComponent<NPCMovement>().canMove = true;
                }
            }

            if (Game.current.snowVillageFinishedScene2)
            {
                // trigger off; move cart; snow
                allTriggers[1].GetComponent<BoxCollider2D>().enabled = false;
                cart2.transform.position = cart2TargetPosition;
                foreach(ParticleSystem sys in snow)
                {
                    var temp = sys.emission;
                    temp.rate = new ParticleSystem.MinMaxCurve(40);
                }
            }

            if (Game.current.snowVillageFinishedScene3)
            {
                // trigger off; move cart; enemies off; snow; next triggers on
                allTriggers[2].GetComponent<BoxCollider2D>().enabled = false;
                cart1.position = cart1TargetPosition2;
                foreach(GameObject obj in enemies)
                {
                    obj.SetActive(false);
                }
                foreach(ParticleSystem sys in snow)
                {
                    var temp = sys.emission;
                    temp.rate = new ParticleSystem.MinMaxCurve(70);
                }
                foreach(GameObject obj in toggledTriggers)
                {
                    obj.SetActive(true);
                }
            }

            // Scene6 sets this flag before sending Action to the Grand Valkyrie. Finding it here
            // starts Scene7 immediately, by name, without any opening fade.
            if (Game.current.snowVillageFinishedScene6)
            {
                // trigger off; snow; grand valkyrie on; play scene 7
                allTriggers[5].GetComponent<BoxCollider2D>().enabled = false;
                grandValkyrie.SetActive(true);
                foreach(ParticleSystem sys in snow)
                {
                    var temp = sys.emission;
                    temp.rate = new ParticleSystem.MinMaxCurve(20);
                }

                StartCoroutine("Scene7");
            }
        }
    }

    /// <summary>
    /// Sets snowVillageStarted at once, so a reload after this point takes the started branch of
    /// Start even if this scene never sets its finished flag.
    /// </summary>
    IEnumerator Scene1()
    {
        // trigger 1
        Game.current.snowVillageStarted = true;
        PlayerMovement.Instance.inCutscene = true;

        // fade to black; make clock invisible
        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        // The clock is hidden only once the screen is fully black, so the change is never seen.
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
        SetClockInvis();

        // position Cleirach
        PlayerMovement.Instance.transform.position = scene1StandingPoint;
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_x", 0);
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_y", 1);

        // position ghost girl
        ghostGirl.transform.position = ghostGirlPath1.GetPoint(0);
        // The camera follows the ghost girl and snaps to her before the fade-in reveals the scene.
        CameraFollow.Instance.target = ghostGirl.transform;
        CameraFollow.Instance.InstantCenter();

        // fade back to clear
        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        // move ghost girl
        ghostGirl.GetComponent<GhostGirlController>().anim.SetBool("iswalking", true);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_y", -1);
        // Progress grows by deltaTime times pathMoveSpeed and is clamped at 1. At 0.1 per second
        // and 60 frames per second, each frame adds about 0.0017 and the walk takes 10 seconds.
        // The point at 1 is set again after the loop so the final position is exact.
        scene1PathProgression = 0;
        while(scene1PathProgression < 1f)
        {
            scene1PathProgression = Mathf.Min(scene1PathProgression + Time.deltaTime * pathMoveSpeed, 1f);
            ghostGirl.transform.position = ghostGirlPath1.GetPoint(scene1PathProgression);
            yield return new WaitForEndOfFrame();
        }
        ghostGirl.transform.position = ghostGirlPath1.GetPoint(1f);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetBool("iswalking", false);

        // dialogue stop 1
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue(scene1dialogueStopText1Variable), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // dialogue stop 2
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue(scene1dialogueStopText2Variable), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // dialogue stop 3
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue(scene1dialogueStopText3Variable), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // dialogue stop 4
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue(scene1dialogueStopText4Variable), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // camera panning
        cameraPanPathTarget.position = cameraPanPath.GetPoint(1f); // for dynamic loader
        // Camera and DynamicLoader both follow the pan target during the pan. Both are pointed
        // back at the player after the next fade to black.
        CameraFollow.Instance.target = cameraPanPathTarget;
        DynamicLoader.Instance.trackingTransform = cameraPanPathTarget;
        // The shared progress must be reset here because it still holds 1 from the walk. A value
        // of 1 would pass every listener threshold at once.
        scene1PathProgression = 0;
        // At 0.05 per second the pan lasts 20 seconds, twice as long as the walk at the default
        // pathMoveSpeed.
        float cameraPanSpeed = 0.05f;
        // Runs in parallel and reads scene1PathProgression as this loop advances it, which is why
        // progress is a field and not a local.
        StartCoroutine("Scene1PanningListener");
        while(scene1PathProgression < 1f)
        {
            scene1PathProgression = Mathf.Min(scene1PathProgression + Time.deltaTime * cameraPanSpeed, 1f);
            cameraPanPathTarget.position = cameraPanPath.GetPoint(scene1PathProgression);
            yield return new WaitForEndOfFrame();
        }
        cameraPanPathTarget.transform.position = cameraPanPath.GetPoint(1f);

        // fade to black
        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        // reposition camera
        CameraFollow.Instance.target = PlayerMovement.Instance.transform;
        DynamicLoader.Instance.trackingTransform = PlayerMovement.Instance.transform;
        // InstantCenter snaps the camera onto the player while the screen is still black, so the
        // fade-in shows no sweep across the map.
        CameraFollow.Instance.InstantCenter();

        // reposition ghost girl
        ghostGirl.transform.SetParent(PlayerMovement.Instance.transform);
        // Same parenting and offset that Start restores for a save past Scene1.
        ghostGirl.transform.localPosition = new Vector2(-0.1f, -0.2f);
        ghostGirl.GetComponent<GhostGirlController>().StartCoroutine("PlayerAnimationTracking");

        // fade back to clear
        yield return new WaitForSeconds(1f);
        // The clock returns only after a one-second hold on black, just before the fade-in.
        SetClockSolid();
        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
        // Set only after the last fade, so if the scene stops before this point the flag stays
        // unset and Start will not apply Scene1's changes.
        Game.current.snowVillageFinishedScene1 = true;
        PlayerMovement.Instance.inCutscene = false;
    }

    /// <summary>
    /// Reveals the six enemies one by one as the Scene1 pan passes fixed progress marks. At 0.05
    /// per second, the marks 0.05, 0.15, 0.4, 0.6, 0.75 and 0.9 fall about 1, 3, 8, 12, 15 and 18
    /// seconds into the pan. Each test is strict, so progress must go past a mark before that enemy
    /// is released.
    /// </summary>
    IEnumerator Scene1PanningListener()
    {
        yield return new WaitUntil(() => scene1PathProgression > 0.05f);
        enemyNPCMovements[0].StartCoroutine("GetToPath");
        enemyNPCMovements[0].GetComponent<SpriteRenderer>().enabled = true;

        yield return new WaitUntil(() => scene1PathProgression > 0.15f);
        enemyNPCMovements[1].StartCoroutine("GetToPath");
        enemyNPCMovements[1].GetComponent<SpriteRenderer>().enabled = true;

        yield return new WaitUntil(() => scene1PathProgression > 0.4f);
        enemyNPCMovements[2].StartCoroutine("GetToPath");
        enemyNPCMovements[2].GetComponent<SpriteRenderer>().enabled = true;

        yield return new WaitUntil(() => scene1PathProgression > 0.6f);
        // Cart1 starts easing away in its own coroutine at the 0.6 mark, alongside the fourth
        // enemy.
        StartCoroutine("MoveCart1Away");
        enemyNPCMovements[3].StartCoroutine("GetToPath");
        enemyNPCMovements[3].GetComponent<SpriteRenderer>().enabled = true;

        yield return new WaitUntil(() => scene1PathProgression > 0.75f);
        enemyNPCMovements[4].StartCoroutine("GetToPath");
        enemyNPCMovements[4].GetComponent<SpriteRenderer>().enabled = true;

        yield return new WaitUntil(() => scene1PathProgression > 0.9f);
        enemyNPCMovements[5].StartCoroutine("GetToPath");
        enemyNPCMovements[5].GetComponent<SpriteRenderer>().enabled = true;
        
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Each frame covers deltaTime × 0.5 of the remaining gap (about 0.8% at 60 frames per second),
    /// so the cart slows as it nears the target. Once within 0.1 units it snaps exactly onto the
    /// target.
    /// </summary>
    IEnumerator MoveCart1Away()
    {
        while(Vector3.Distance(cart1.position, cart1TargetPosition) > 0.1f)
        {
            cart1.position = Vector3.Lerp(cart1.position, cart1TargetPosition, Time.deltaTime * 0.5f);
            yield return new WaitForEndOfFrame();
        }
        cart1.position = cart1TargetPosition;
    }

    /// <summary>
    /// The ghost girl walks the first half of path 2, pauses on a silent line, finishes the path
    /// and then speaks. Cart2 and the heavier snow are applied behind the closing fade.
    /// </summary>
    IEnumerator Scene2()
    {
        PlayerMovement.Instance.inCutscene = true;

        // fade to black; make clock invisible
        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
        SetClockInvis();

        // position Cleirach
        PlayerMovement.Instance.transform.position = scene2StandingPoint;
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_x", 0);
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_y", 1);

        // position ghost girl
        ghostGirl.transform.position = ghostGirlPath2.GetPoint(0);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_x", 0);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_y", 1);

        // fade back to clear
        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        // pathfinding
        ghostGirl.GetComponent<GhostGirlController>().StopCoroutine("PlayerAnimationTracking");
        ghostGirl.GetComponent<GhostGirlController>().anim.SetBool("iswalking", true);
        scene2PathProgression = 0;
        // The first leg stops at 0.5 at half speed, taking 0.5 / (0.1 / 2) = 10 seconds. The
        // second leg covers the other half at full speed in 5 seconds.
        while (scene2PathProgression < 0.5f)
        {
            scene2PathProgression = Mathf.Min(scene2PathProgression + Time.deltaTime * pathMoveSpeed / 2f, 0.5f);
            // The facing inputs are this frame's step, the next path point minus her current
            // position, so she faces the way she moves. They must be set before the position is
            // updated, or the step would be zero.
            ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_x", ghostGirlPath2.GetPoint(scene2PathProgression).x - ghostGirl.transform.position.x);
            ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_y", ghostGirlPath2.GetPoint(scene2PathProgression).y - ghostGirl.transform.position.y);
            ghostGirl.transform.position = ghostGirlPath2.GetPoint(scene2PathProgression);
            yield return new WaitForEndOfFrame();
        }
        ghostGirl.transform.position = ghostGirlPath2.GetPoint(0.5f);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetBool("iswalking", false);

        yield return new WaitForSeconds(1.5f);

        // Spaced dots with no speaker act as a silent beat. It is still awaited through
        // showingText like any other line.
        DialogueText.Instance.DisplayText("  .  .  .", dialogueBox);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        yield return new WaitForSeconds(1.5f);

        ghostGirl.GetComponent<GhostGirlController>().anim.SetBool("iswalking", true);
        // Continues from 0.5, because scene2PathProgression is not reset between the two legs.
        while (scene2PathProgression < 1f)
        {
            scene2PathProgression = Mathf.Min(scene2PathProgression + Time.deltaTime * pathMoveSpeed, 1f);
            ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_x", ghostGirlPath2.GetPoint(scene2PathProgression).x - ghostGirl.transform.position.x);
            ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_y", ghostGirlPath2.GetPoint(scene2PathProgression).y - ghostGirl.transform.position.y);
            ghostGirl.transform.position = ghostGirlPath2.GetPoint(scene2PathProgression);
            yield return new WaitForEndOfFrame();
        }
        ghostGirl.transform.position = ghostGirlPath2.GetPoint(1f);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetBool("iswalking", false);

        // dialogue stop 1
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue(scene2dialogueStopText1Variable), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // dialogue stop 2
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue(scene2dialogueStopText2Variable), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // dialogue stop 3
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue(scene2dialogueStopText3Variable), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // fade back to black
        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        // reposition ghost girl
        ghostGirl.transform.SetParent(PlayerMovement.Instance.transform);
        ghostGirl.transform.localPosition = new Vector2(-0.1f, -0.2f);
        ghostGirl.GetComponent<GhostGirlController>().StartCoroutine("PlayerAnimationTracking");

        // move cart2 and make snow heavier
        cart2.transform.position = cart2TargetPosition;
        SetClockSolid();
        foreach(ParticleSystem sys in snow)
        {
            // The emission module is a struct handle that writes through to its ParticleSystem, so
            // setting rate on this local copy changes the live system.
            var temp = sys.emission;
            temp.rate = new ParticleSystem.MinMaxCurve(40);
        }

        // fade back to clear
        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
        // Start reapplies cart2 and snow rate 40 from this flag on later loads.
        Game.current.snowVillageFinishedScene2 = true;
        PlayerMovement.Instance.inCutscene = false;
    }

    /// <summary>
    /// A slow walk along path 3 and five lines of dialogue come first. Behind a fade, cart1 then
    /// moves to its second spot, the enemies are deactivated and the snow rises to 70. After the
    /// fade-in, the next triggers unlock and one more line plays before a second fade cycle.
    /// </summary>
    IEnumerator Scene3()
    {
        PlayerMovement.Instance.inCutscene = true;

        // fade to black; make clock invisible
        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
        SetClockInvis();

        // position Cleirach
        PlayerMovement.Instance.transform.position = scene3StandingPoint;
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_x", 0);
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_y", 1);

        // position ghost girl
        ghostGirl.transform.position = ghostGirlPath3.GetPoint(0);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_x", 0);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_y", 1);

        // fade bak to clear
        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        // pathfinding
        ghostGirl.GetComponent<GhostGirlController>().StopCoroutine("PlayerAnimationTracking");
        ghostGirl.GetComponent<GhostGirlController>().anim.SetBool("iswalking", true);
        scene3PathProgression = 0;
        while (scene3PathProgression < 1f)
        {
            // Half speed over the whole path: 1 / 0.05 = 20 seconds at pathMoveSpeed 0.1.
            scene3PathProgression = Mathf.Min(scene3PathProgression + Time.deltaTime * pathMoveSpeed / 2f, 1f);
            ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_x", ghostGirlPath3.GetPoint(scene3PathProgression).x - ghostGirl.transform.position.x);
            ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_y", ghostGirlPath3.GetPoint(scene3PathProgression).y - ghostGirl.transform.position.y);
            ghostGirl.transform.position = ghostGirlPath3.GetPoint(scene3PathProgression);
            yield return new WaitForEndOfFrame();
        }
        ghostGirl.transform.position = ghostGirlPath3.GetPoint(1f);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetBool("iswalking", false);

        yield return new WaitForSeconds(1f);

        DialogueText.Instance.DisplayText("  .  .  .", dialogueBox);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        yield return new WaitForSeconds(1f);

        // A 0.1-second pose at (1, 0) before settling on (0, -1) makes her turn briefly before
        // facing the player.
        ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_x", 1);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_y", 0);
        yield return new WaitForSeconds(0.1f);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_x", 0);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_y", -1);

        // dialogue stop 1
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue(scene3dialogueStopText1Variable), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // dialogue stop 2
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue(scene3dialogueStopText2Variable), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // dialogue stop 3
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue(scene3dialogueStopText3Variable), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // dialogue stop 4
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue(scene3dialogueStopText4Variable), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // dialogue stop 5
        DialogueText.Instance.DisplayVNText(DialogueRepo.Instance.GetDialogue(scene3dialogueStopText5Variable), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // fade to black
        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        // move cart1
        cart1.position = cart1TargetPosition2;

        // make enemies disappear
        foreach(GameObject obj in enemies)
        {
            // Unlike Scene1's renderer toggle, this deactivates the objects themselves.
            obj.SetActive(false);
        }

        // reposition ghost girl
        ghostGirl.transform.SetParent(PlayerMovement.Instance.transform);
        ghostGirl.transform.localPosition = new Vector2(-0.1f, -0.2f);
        ghostGirl.GetComponent<GhostGirlController>().StartCoroutine("PlayerAnimationTracking");

        // make snow really heavy
        foreach(ParticleSystem sys in snow)
        {
            var temp = sys.emission;
            temp.rate = new ParticleSystem.MinMaxCurve(70);
        }

        // face cleirach down
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_x", 0);
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_y", -1);

        // fade back to clear
        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        // unlock next trigger
        foreach (GameObject obj in toggledTriggers)
        {
            // Activated only after the fade-in, while the player is still held by inCutscene.
            obj.SetActive(true);
        }

        // ltter
        DialogueText.Instance.DisplayText(DialogueRepo.Instance.GetDialogue(scene3dialogueStopText6Variable), dialogueBox);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // fade to black
        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        // The clock is restored behind an extra fade to black and back.
        SetClockSolid();

        // fade back to clear
        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        Game.current.snowVillageFinishedScene3 = true;
        PlayerMovement.Instance.inCutscene = false;
    }

    /// <summary>
    /// Short scene with no fade: one narrator line, then snow rate 90. It sets no progress flag on
    /// Game.current.
    /// </summary>
    IEnumerator Scene4()
    {
        PlayerMovement.Instance.inCutscene = true;
        DialogueText.Instance.DisplayText("* Fierce gusts of wind kick up even more snow", dialogueBox);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // make snow really heavy
        foreach (ParticleSystem sys in snow)
        {
            var temp = sys.emission;
            temp.rate = new ParticleSystem.MinMaxCurve(90);
        }

        PlayerMovement.Instance.inCutscene = false;
    }

    /// <summary>
    /// Same pattern as Scene4, with snow rate 180 and no progress flag.
    /// </summary>
    IEnumerator Scene5()
    {
        PlayerMovement.Instance.inCutscene = true;
        DialogueText.Instance.DisplayText("* The blizzard rages even stronger", dialogueBox);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // make snow really really heavy
        foreach (ParticleSystem sys in snow)
        {
            var temp = sys.emission;
            temp.rate = new ParticleSystem.MinMaxCurve(180);
        }

        PlayerMovement.Instance.inCutscene = false;
    }

    /// <summary>
    /// While the screen is black, sets the heaviest snow (250) and poses the player facing down at
    /// scene6StandingPoint. After a silent beat it brings in the Grand Valkyrie.
    /// </summary>
    IEnumerator Scene6()
    {
        PlayerMovement.Instance.inCutscene = true;
        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);

        // make snow looks even heavier
        foreach (ParticleSystem sys in snow)
        {
            var temp = sys.emission;
            temp.rate = new ParticleSystem.MinMaxCurve(250);
        }

        // make clock invis
        SetClockInvis();

        // move cleirach
        PlayerMovement.Instance.transform.position = scene6StandingPoint;
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_x", 0);
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_y", -1);

        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
        yield return new WaitForSeconds(1f);

        DialogueText.Instance.DisplayText("  .  .  .", dialogueBox);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        yield return new WaitForSeconds(1.5f);

        // move valkyrie
        grandValkyrie.SetActive(true);
        grandValkyrie.GetComponent<Animator>().SetFloat("input_x", 0);
        grandValkyrie.GetComponent<Animator>().SetFloat("input_y", 1);
        // Each frame covers deltaTime of the remaining gap (about 1.7% at 60 frames per second),
        // then the position snaps once she is within 0.1 units.
        while(Vector3.Distance(grandValkyrie.transform.position, grandValkyrieDialoguePoint) > 0.1f)
        {
            grandValkyrie.transform.position = Vector3.Lerp(grandValkyrie.transform.position, grandValkyrieDialoguePoint, Time.deltaTime * 1);
            yield return new WaitForEndOfFrame();
        }
        grandValkyrie.transform.position = grandValkyrieDialoguePoint;

        DialogueText.Instance.DisplayVNText("HER SOUL BELONGS TO US!!!", "Grand Valkyrie", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // Written before the Action message, so the flag is already saved when the encounter
        // begins.
        Game.current.snowVillageFinishedScene6 = true;
        // The encounter ignores Action during a cutscene, so the player is released first.
        PlayerMovement.Instance.inCutscene = false;
        // SendMessage calls each method named Action on the Grand Valkyrie's components. With the
        // default RequireReceiver option, Unity logs an error if none exists.
        grandValkyrie.SendMessage("Action");
    }

    /// <summary>
    /// Final scene, started by Start when snowVillageFinishedScene6 is saved. The ghost girl walks
    /// path 7 at quarter speed and speaks, then fades out as the memory shard fades in. The shard
    /// drifts back along the path, and the quest rewards are added before the completed world state
    /// is applied.
    /// </summary>
    IEnumerator Scene7()
    {
        PlayerMovement.Instance.inCutscene = true;

        // set clock invis
        SetClockInvis();

        // position ghost girl
        ghostGirl.transform.position = ghostGirlPath7.GetPoint(0);

        // face cleirach down
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_x", 0);
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_y", -1);

        // pathfinding
        ghostGirl.GetComponent<GhostGirlController>().StopCoroutine("PlayerAnimationTracking");
        ghostGirl.GetComponent<GhostGirlController>().anim.SetBool("iswalking", true);
        scene7PathProgression = 0;
        while (scene7PathProgression < 1f)
        {
            // A quarter of pathMoveSpeed gives 1 / 0.025 = 40 seconds for the full path at 0.1.
            scene7PathProgression = Mathf.Min(scene7PathProgression + Time.deltaTime * pathMoveSpeed / 4f, 1f);
            ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_x", ghostGirlPath7.GetPoint(scene7PathProgression).x - ghostGirl.transform.position.x);
            ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_y", ghostGirlPath7.GetPoint(scene7PathProgression).y - ghostGirl.transform.position.y);
            ghostGirl.transform.position = ghostGirlPath7.GetPoint(scene7PathProgression);
            yield return new WaitForEndOfFrame();
        }
        ghostGirl.transform.position = ghostGirlPath7.GetPoint(1f);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetBool("iswalking", false);

        // Turns the player through (-1, 0) for 0.2 seconds, then to (0, 1).
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_x", -1);
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_y", 0);
        yield return new WaitForSeconds(0.2f);
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_x", 0);
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_y", 1);

        // Each scene 7 line is a format string in which {0} becomes Game.current.name. A brace
        // that is not a valid placeholder would make string.Format throw FormatException.
        DialogueText.Instance.DisplayVNText(string.Format(DialogueRepo.Instance.GetDialogue(scene7dialogueStopText1Variable), Game.current.name), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // The ghost girl mirrors the player's turn: (1, 0) for 0.2 seconds, then (0, -1).
        ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_x", 1);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_y", 0);
        yield return new WaitForSeconds(0.2f);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_x", 0);
        ghostGirl.GetComponent<GhostGirlController>().anim.SetFloat("input_y", -1);

        DialogueText.Instance.DisplayVNText(string.Format(DialogueRepo.Instance.GetDialogue(scene7dialogueStopText2Variable), Game.current.name), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        DialogueText.Instance.DisplayVNText(string.Format(DialogueRepo.Instance.GetDialogue(scene7dialogueStopText3Variable), Game.current.name), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // tracker rises 0.2 per second, so the cross-fade lasts about 5 seconds. The ghost girl's
        // alpha follows 1 - tracker while the shard's follows tracker.
        float tracker = 0;
        while((tracker = Mathf.Min(tracker + (Time.deltaTime * 0.2f), 1f)) < 1f)
        {
            ghostGirl.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f - tracker);
            memoryShard.transform.localScale = new Vector3(1f - tracker, 1f - tracker, 1f);
            memoryShard.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, tracker);
            memoryShard.transform.localScale = new Vector3(tracker, tracker, 1f);
            yield return new WaitForEndOfFrame();
        }

        // Nothing after this line touches ghostGirl.
        Destroy(ghostGirl);

        yield return new WaitForSeconds(1.5f);

        // Reuses the path progress to move the shard from the path end back to 0.3 at quarter
        // speed: 0.7 / 0.025 = 28 seconds at pathMoveSpeed 0.1.
        scene7PathProgression = 1f;
        while(scene7PathProgression > 0.3f)
        {
            scene7PathProgression = Mathf.Max(scene7PathProgression - Time.deltaTime * pathMoveSpeed / 4, 0.3f);
            memoryShard.transform.position = ghostGirlPath7.GetPoint(scene7PathProgression);
            yield return new WaitForEndOfFrame();
        }
        memoryShard.transform.position = ghostGirlPath7.GetPoint(0.3f);

        DialogueText.Instance.DisplayVNText(string.Format(DialogueRepo.Instance.GetDialogue(scene7dialogueStopText4Variable), Game.current.name), "Lost Girl", dialogueBox, true);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);

        // The shard is removed before the fifth line. The quest item and memory count are added
        // only after that line is dismissed, and the shard entry only after the sixth.
        Destroy(memoryShard);
        DialogueText.Instance.DisplayText(DialogueRepo.Instance.GetDialogue(scene7dialogueStopText5Variable), dialogueBox);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);
        Game.current.questItems.Add(new QuestItem(questItemTypes.EssenceOfDespair));
        Game.current.totalMemoriesCollected++;
        DialogueText.Instance.DisplayText(DialogueRepo.Instance.GetDialogue(scene7dialogueStopText6Variable), dialogueBox);
        yield return new WaitUntil(() => !DialogueText.Instance.showingText);
        Game.current.shards.Add(new Shard(shardTypes.despair));

        // fade to black
        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
        // Clears started and sets completed, so the next load takes Start's completed branch. The
        // steps below repeat that branch, so the live scene already matches what a reload would
        // build.
        Game.current.snowVillageStarted = false;
        Game.current.snowVillageCompleted = true;

        // turn off enemies
        foreach(GameObject obj in enemies)
        {
            obj.SetActive(false);
        }

        // turn off triggers
        foreach(GameObject obj in allTriggers)
        {
            obj.SetActive(false);
        }

        // turn on grand valkyrie
        grandValkyrie.SetActive(true);

        // move cart
        cart1.position = cart1TargetPosition;

        // The clock returns and the player is released only after the final fade-in.
        SetClockSolid();
        ScreenFader.Instance.StartCoroutine("FadeToClear");
        yield return new WaitUntil(() => !ScreenFader.Instance.isFading);
        PlayerMovement.Instance.inCutscene = false;
    }

    /// <summary>
    /// Sets alpha 0, with white RGB, on the clock's own Image and on each Image found below it; an
    /// Image is required on the clock object itself. GetComponentsInChildren skips inactive
    /// children by default, so those keep their color.
    /// </summary>
    void SetClockInvis()
    {
        clock.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0);
        foreach (Image img in clock.GetComponentsInChildren<Image>()) img.color = new Color(1f, 1f, 1f, 0);
    }

    /// <summary>
    /// Counterpart of SetClockInvis. It sets alpha 1 and pure white on the same Images, so any
    /// earlier tint is replaced by white.
    /// </summary>
    void SetClockSolid()
    {
        clock.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        foreach (Image img in clock.GetComponentsInChildren<Image>()) img.color = new Color(1f, 1f, 1f, 1f);
    }
}
