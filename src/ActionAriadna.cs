/*
 * Drives the meeting with Ariadna. Below five collected memories it plays a fixed run of spoken
 * lines. At five or more it asks a yes/no question, and on yes it records where the player stood
 * and which scene and object they came from, then loads the battle scene. ChoiceSelect waits on
 * the shared showingChoices flag of the DialogueText singleton, while Update moves the highlight
 * between the two boxes and clears that flag on Z, which lets ChoiceSelect finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActionAriadna : MonoBehaviour
{
    DialogueText Dialogue;
    GameObject DialogueBox;
    public GameObject Option1Box;
    public GameObject Option2Box;
    public Sprite activeBox;
    public Sprite inactiveBox;

    string Option1; //yes
    string Option2; //no

    /// <summary>
    /// Selected option, toggled between 1 (Option1) and 2 (Option2); it is not reset after a
    /// choice, so the next prompt opens with the last selection highlighted.
    /// </summary>
    int index = 1;

    // Start is called before the first frame update
    void Start()
    {
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");

        Option1 = "Yes";
        Option2 = "No";

        Game.current.triggerFinishedAllPuzzles = true;
    }

    public void Action()
    {
        // Five is the count the intro dialogue asks for; with 4 collected the intro plays again,
        // with 5 or more the offer prompt appears.
        if (Game.current.totalMemoriesCollected >= 5)
        {
            Dialogue.DisplayTextWith2Choices("Offer the Essences to Ariadna?", DialogueBox);
            StartCoroutine(ChoiceSelect());
        }
        else
        {
            StartCoroutine(FirstDialogue());
        }
    }
    IEnumerator FirstDialogue()
    {
        DialogueText.Instance.DisplayVNText("Isn't it splendid? Even when the world has been abandoned these still remain. What memories have these trees collected over eternity?", "Ariadna", DialogueBox, true);
        // Each line waits until DialogueText reports showingText as false, so the five lines
        // appear one after another instead of replacing each other.
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Aah sorry how terribly rude of me! I am Ariadna.", "Ariadna", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("I'd love to get up and greet you but I am rather ill...", "Ariadna", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("You see, I am a vampire that feeds of Essences but I can't seem to find any anywhere", "Ariadna", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("If you could collect five of them and bring them here I'd greatly appreciate it!", "Ariadna", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);

    }

    void Update()
    {
        if (Dialogue.showingChoices)
        {
            // With only two options, either arrow flips the selection: 1 becomes 2 and 2 becomes
            // 1.
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                if (index == 1)
                {
                    index = 2;
                }
                else if (index == 2)
                {
                    index = 1;
                }
                UpdateMenu();
            }
            if (Input.GetKeyDown(KeyCode.Z))
            {
                // Clearing this shared flag is the confirm step; ChoiceSelect is polling it and
                // then acts on the current index.
                Dialogue.showingChoices = false;
            }
        }
    }
    void UpdateMenu()
    {
        // Both boxes are reset to the inactive sprite first so only the selected one ends up
        // highlighted.
        Option1Box.GetComponent<Image>().sprite = inactiveBox;
        Option2Box.GetComponent<Image>().sprite = inactiveBox;
        if (index == 1)
        {
            Option1Box.GetComponent<Image>().sprite = activeBox;
        }
        else if (index == 2)
        {
            Option2Box.GetComponent<Image>().sprite = activeBox;
        }
    }

    IEnumerator ChoiceSelect()
    {
        // Waits a frame, then until DialogueText sets showingChoices, so the boxes are only shown
        // once the prompt is up.
        yield return new WaitForEndOfFrame();
        while (Dialogue.showingChoices == false)
        {
            yield return new WaitForEndOfFrame();
        }

        Option1Box.GetComponent<Image>().enabled = true;
        Option2Box.GetComponent<Image>().enabled = true;

        Option1Box.GetComponentInChildren<Text>().text = Option1;
        Option2Box.GetComponentInChildren<Text>().text = Option2;
        UpdateMenu();
        yield return new WaitForEndOfFrame();
        while (Dialogue.showingChoices == true)
        {
            yield return new WaitForEndOfFrame();
        }
        // after choice
        Option1Box.GetComponentInChildren<Text>().text = string.Empty;
        Option2Box.GetComponentInChildren<Text>().text = string.Empty;

        // Index 1 is Yes: the player's position, this object's name and the current scene name are
        // stored in Game.current before the battle scene loads.
        if (index == 1)
        {
            Dialogue.DisplayVNText("My apologies and thanks for everything...But these are no longer enough. I can't hold back my hunger any longer, traveler.", "Ariadna", DialogueBox, true);
            Game.current.playerPreBattlePosition.SetPosition(PlayerMovement.Instance.transform.position);
            Game.current.enemyName = transform.name;
            Game.current.enemyLevelOfOrigin = SceneLoader.Instance.GetCurrentSceneName();
            SceneLoader.Instance.LoadIntoScene("Battle - Ariadna");

        }
        else
        {
            Dialogue.DisplayText("* You have an ominous feeling as you turn to walk away.", DialogueBox);
        }

        // Both boxes are hidden in either branch, after the outcome text has been requested.
        Option1Box.GetComponent<Image>().enabled = false;
        Option2Box.GetComponent<Image>().enabled = false;
    }





}
