/*
 * Lets the player put out a candle through a two-option prompt and counts it against a total held
 * by UntendedTheatreCutSceneController; the candle that brings that total to zero starts the
 * controller's Scene2 coroutine. Action opens the prompt only while the candle is lit,
 * ChoiceSelect waits on DialogueText's shared showingChoices flag, and Update moves the highlight
 * and clears that flag on Z to confirm.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActionCandle : MonoBehaviour
{
    DialogueText Dialogue;
    GameObject DialogueBox;
    public GameObject Option1Box;
    public GameObject Option2Box;
    public Sprite activeBox;
    public Sprite inactiveBox;
    public Sprite extiguishedCandle;
    public bool isExtinguished;
    /// <summary>
    /// 1 means Extinguish Flame, 2 means Leave; the value is kept between prompts.
    /// </summary>
    int index = 1;
    void Awake()
    {
        // Looked up in Awake, so Dialogue is already set before Start runs.
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }



    public void Action()
    {
        // Once isExtinguished is set the prompt is not offered here again, so only a lit candle
        // can reach the decrement in ChoiceSelect.
        if (!isExtinguished)
        {
            Dialogue.DisplayTextWith2Choices("* The candle burns brilliantly providing light to the area", DialogueBox);
            StartCoroutine(ChoiceSelect());
        }
        else
        {
            Dialogue.DisplayText("* The candle has been extinguished already", DialogueBox);
        }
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
        // Waits until DialogueText has raised showingChoices before showing and labelling the
        // boxes.
        yield return new WaitForEndOfFrame();
        while (Dialogue.showingChoices == false)
        {
            yield return new WaitForEndOfFrame();
        }

        Option1Box.GetComponent<Image>().enabled = true;
        Option2Box.GetComponent<Image>().enabled = true;

        Option1Box.GetComponentInChildren<Text>().text = "Extinguish Flame";
        Option2Box.GetComponentInChildren<Text>().text = "Leave";
        UpdateMenu();
        yield return new WaitForEndOfFrame();
        while (Dialogue.showingChoices == true)
        {
            yield return new WaitForEndOfFrame();
        }
        // after choice
        Option1Box.GetComponentInChildren<Text>().text = string.Empty;
        Option2Box.GetComponentInChildren<Text>().text = string.Empty;

        if (index == 1)
        {
            // Decrement, flag and sprite swap happen before the message so the text shows the new
            // count: with 4 remaining, it reads "3 candles remain".
            UntendedTheatreCutSceneController.Instance.candlesToExtinguish -= 1;
            isExtinguished = true;
            // The Animator is turned off before the sprite is replaced, leaving the extinguished
            // sprite in place of the flame animation.
            gameObject.GetComponent<Animator>().enabled = false;
            gameObject.GetComponent<SpriteRenderer>().sprite = extiguishedCandle;
            Dialogue.DisplayText("* You extinguish the candle's flame" +
                "\n* " + UntendedTheatreCutSceneController.Instance.candlesToExtinguish.ToString() + " candles remain", DialogueBox);

            // Only the candle that brings the count to exactly 0 starts Scene2, and it runs as a
            // coroutine on this candle's component.
            if (UntendedTheatreCutSceneController.Instance.candlesToExtinguish == 0)
            {
                StartCoroutine(UntendedTheatreCutSceneController.Instance.Scene2());
            }


        }
        else
        {
            Dialogue.DisplayText("* You decide to not to do anything.", DialogueBox);
        }

        Option1Box.GetComponent<Image>().enabled = false;
        Option2Box.GetComponent<Image>().enabled = false;
    }

}
