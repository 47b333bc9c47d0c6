/*
 * Runs the theatre's cutscenes. Start plays Scene1 once, guarded by Game.current flags, and does
 * nothing after the theatre is completed. Scene2 is public, and Scene1 and Scene2 share one
 * pattern: lock the player with inCutscene, hide the clock UI, point CameraFollow at crowsinger,
 * and show dialogue lines one at a time, waiting for each to close. Scene2 then fades to black,
 * moves the player to prisonStandingPoint facing down, and fades back in. Each scene ends by
 * restoring the camera target, the clock and player control.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// cutscene for intro in to the untended theater

public class UntendedTheatreCutSceneController : MonoBehaviour
{
    // Public Variables
    public static UntendedTheatreCutSceneController Instance;
    public GameObject clock;
    public GameObject dialogueBox;
    public GameObject crowsinger;
    /// <summary>
    /// World position the player is placed at during Scene2.
    /// </summary>
    public Vector3 prisonStandingPoint;
    public int candlesToExtinguish = 9;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    private void Start()
    {
        // Do not loop
        if (Game.current.triggerUntendedTheatreCompleted) { return; }

        if (!Game.current.triggerUntendedTheatreIntroCutscene)
        {
            StartCoroutine("Scene1");
        }
    }

    // Intro Sequence
    IEnumerator Scene1()
    {
        // A one-second pause after the scene loads before the intro begins.
        yield return new WaitForSeconds(1.0f);

        // Set this for future loops
        Game.current.triggerUntendedTheatreIntroCutscene = true;

        // Stop Player Movement
        PlayerMovement.Instance.inCutscene = true;

        SetClockInvis();

        // Camera pans to Tenma
        CameraFollow.Instance.target = crowsinger.transform;

        // Dialogue
        DialogueText.Instance.DisplayVNText("A guest? Have you come to attend the final concert of this world?", "??????", dialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Come to me, I'm too weak now to strain myself.", "??????", dialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);

        // Camera pans back to player
        CameraFollow.Instance.target = PlayerMovement.Instance.transform;

        SetClockSolid();
        PlayerMovement.Instance.inCutscene = false;
    }

    public IEnumerator Scene2()
    {
        // Waits for any dialogue already showing to close before the prison scene starts.
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        yield return new WaitForSeconds(1.0f);

        // The prison flag is set before the sequence runs, not after it.
        Game.current.triggerUntendedTheatrePrison = true;

        // Stop Player Movement
        PlayerMovement.Instance.inCutscene = true;

        SetClockInvis();

        // Camera pans to Tenma
        CameraFollow.Instance.target = crowsinger.transform;

        // Dialogue
        DialogueText.Instance.DisplayVNText("Kekekekeke I tricked you! Now you shall rot for preventing the bell tower from ringing!", "Tenma", dialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Come my flock, the lights are extinguished and you can apprehend the traveler!", "Tenma", dialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);

        // Main area fade out
        ScreenFader.Instance.StartCoroutine("FadeToBlack");
        // The player is moved only once the screen is fully black, so the jump is not seen.
        yield return new WaitUntil(() => ScreenFader.Instance.isFading == false);

        // move player + fade in
        PlayerMovement.Instance.transform.position = prisonStandingPoint;
        // An input of (0, -1) makes the Animator show the player facing down.
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_x", 0);
        PlayerMovement.Instance.GetComponent<Animator>().SetFloat("input_y", -1);
        // Camera pans back to player
        CameraFollow.Instance.target = PlayerMovement.Instance.transform;

        SetClockSolid();

        // The fade to clear is not awaited, so control returns while the screen is still fading
        // in.
        ScreenFader.Instance.StartCoroutine("FadeToClear");

        PlayerMovement.Instance.inCutscene = false;
    }

    private void SetClockInvis()
    {
        // Alpha 0 hides the clock while the colour stays white. By default GetComponentsInChildren
        // also returns the root Image, but not Images on inactive children.
        clock.GetComponent<Image>().color = new Color(1, 1, 1, 0);

        foreach (Image image in clock.GetComponentsInChildren<Image>())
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
