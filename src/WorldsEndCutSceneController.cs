/*
 * Plays the World's End intro once, guarded by a Game.current flag. Scene1 waits until start
 * becomes true, pauses a second, then locks the player and hides the clock. It turns the camera to
 * soph and shows two dialogue lines, waiting for each to close, then hands camera and control
 * back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// cutscene for intro in to the world's end station

public class WorldsEndCutSceneController : MonoBehaviour
{
    // Public Variables
    public static WorldsEndCutSceneController Instance;
    public GameObject clock;
    public GameObject dialogueBox;
    public GameObject soph;
    /// <summary>
    /// Gate for Scene1. Start sets it false, and nothing else in this class sets it true.
    /// </summary>
    public bool start;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    private void Start()
    {
        start = false;

        if (!Game.current.triggerWorldsEndIntroCutscene)
        {
            StartCoroutine("Scene1");
        }
    }

    // Intro Sequence
    IEnumerator Scene1()
    {
        // The cutscene waits here, frame by frame, until start is set true from outside.
        yield return new WaitUntil(() => start == true);
        yield return new WaitForSeconds(1.0f);

        // Set this for future loops
        Game.current.triggerWorldsEndIntroCutscene = true;

        // Stop Player Movement
        PlayerMovement.Instance.inCutscene = true;

        SetClockInvis();

        // Camera pans to Soph
        CameraFollow.Instance.target = soph.transform;

        // Dialogue
        DialogueText.Instance.DisplayVNText("Ahh a traveler? Welcome to the World's End Train Station.", "??????", dialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Come over here and we can talk some more.", "??????", dialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);

        // Camera pans back to player
        CameraFollow.Instance.target = PlayerMovement.Instance.transform;

        SetClockSolid();
        PlayerMovement.Instance.inCutscene = false;
    }

    /// <summary>
    /// Alpha 0 hides the root Image and its active child Images without changing their colour.
    /// </summary>
    private void SetClockInvis()
    {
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
