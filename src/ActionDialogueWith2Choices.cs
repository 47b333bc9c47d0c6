/*
 * Shows a two-option prompt whose question and option labels are set in the Inspector, and answers
 * the choice with one of two fixed messages. Action opens the prompt and starts ChoiceSelect,
 * which waits for DialogueText's shared showingChoices flag to rise and then fall; Update toggles
 * the highlighted option with the arrow keys and clears the flag on Z.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActionDialogueWith2Choices : MonoBehaviour
{
    DialogueText Dialogue;
    GameObject DialogueBox;
    public GameObject Option1Box;
    public GameObject Option2Box;
    public Sprite activeBox;
    public Sprite inactiveBox;
    public string dialogueText;
    public string Option1;
    public string Option2;
    /// <summary>
    /// 1 selects Option1, 2 selects Option2; it keeps its value between prompts.
    /// </summary>
    int index = 1;
    // Start is called before the first frame update
    void Start()
    {
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }



    public void Action()
    {
        Dialogue.DisplayTextWith2Choices(dialogueText, DialogueBox);
        StartCoroutine(ChoiceSelect());
    }
    void Update()
    {
        if (Dialogue.showingChoices)
        {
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
            // Z confirms by clearing showingChoices, which releases the second wait loop in
            // ChoiceSelect.
            if (Input.GetKeyDown(KeyCode.Z))
            {
                Dialogue.showingChoices = false;
            }
        }
    }
    void UpdateMenu()
    {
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
        yield return new WaitForEndOfFrame();
        while (Dialogue.showingChoices == false)
        {
            yield return new WaitForEndOfFrame();
        }

        Option1Box.GetComponent<Image>().enabled = true;
        Option2Box.GetComponent<Image>().enabled = true;

        // Labels are filled only after the prompt is up and cleared again once the choice is made,
        // so between prompts the boxes hold empty text.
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

        // Only the outcome text depends on the choice; neither branch changes any game state.
        if (index == 1)
        {
            Dialogue.DisplayText("* You kneel before the altar. And offer a prayer for the fallen.", DialogueBox);

        }
        else
        {
            Dialogue.DisplayText("* You feel an ominous presence beneath your feet as you turn to walk away.", DialogueBox);
        }

        // Images are disabled last, hiding both boxes whichever option was picked.
        Option1Box.GetComponent<Image>().enabled = false;
        Option2Box.GetComponent<Image>().enabled = false;
    }
}
