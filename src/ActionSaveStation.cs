/*
 * Offers the player a choice at a ticket booth to call a Save train. Action shows the prompt and
 * starts ChoiceSelect. While choices show, Update moves the highlight with the arrow keys and
 * clears showingChoices on Z. ChoiceSelect then reads index, and for option 1 it sets the train
 * station controller's next train type to Save.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ActionSaveStation : MonoBehaviour
{
    private DialogueText Dialogue;
    private GameObject DialogueBox;
    public TrainStationController tsc;
    
    //Options Variables:
    public GameObject Option1Box;
    public GameObject Option2Box;
    public Sprite activeBox;
    public Sprite inactiveBox;
    
    //Options Index:
    private int index = 1;
    
    // Use this for initialization
    void Start()
    {
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }

    public void Action()
    {
        Dialogue.DisplayTextWith2Choices("* The Ticket Booth screen lights up waiting for your command.\n" +
                                             "* The only option available is to call a Save Train", DialogueBox);
        StartCoroutine(ChoiceSelect());
    }


    private void Update()
    {
        if (Dialogue.showingChoices)
        {
            //Player input for moving the selectible option:
            if (Input.GetKeyDown(KeyCode.LeftArrow)
                || Input.GetKeyDown(KeyCode.RightArrow))
            {
                // Both arrow keys flip index between 1 and 2. It keeps its value after the
                // dialogue ends, so a later visit starts with the previous choice highlighted.
                if (index == 1)
                    index = 2;
                else if (index == 2)
                    index = 1;
                UpdateMenu();
            }

            //Player input for selecting an option
            if (Input.GetKeyDown(KeyCode.Z))
                Dialogue.showingChoices = false;

        }
    }

    private void UpdateMenu()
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

    private IEnumerator ChoiceSelect()
    {
        yield return new WaitForEndOfFrame();

        while (!Dialogue.showingChoices)
        {
            yield return new WaitForEndOfFrame();
        }
        Option1Box.GetComponent<Image>().enabled = true;
        Option2Box.GetComponent<Image>().enabled = true;
       
        Option1Box.GetComponentInChildren<Text>().text = "Save Train";
        Option2Box.GetComponentInChildren<Text>().text = "Leave";


        // Syncs the sprites with the stored index, which may still be 2 from an earlier visit.
        UpdateMenu();

        // Yields one more frame, then polls until the Z press in Update clears showingChoices.
        yield return new WaitForEndOfFrame();

        // wait until choices aren't displayed anymore
        while (Dialogue.showingChoices)
        {
            yield return new WaitForEndOfFrame();
        }

        Option1Box.GetComponentInChildren<Text>().text = string.Empty;
        Option2Box.GetComponentInChildren<Text>().text = string.Empty;



        if (index == 1)
        {
            Dialogue.DisplayText("* A ticket with a small heart pops out of the machine.\n" +
                                 " * A Save Train will arrive soon", DialogueBox);
            // Only the next train's type is set here, and nothing in this class assigns tsc, so it
            // must be set from outside.
            tsc.nextTrainType = TrainTypes.Save;
        }
        else
        {
            Dialogue.DisplayText("* You walk away from the Ticket Booth.", DialogueBox);
        }


        Option1Box.GetComponent<Image>().enabled = false;
        Option2Box.GetComponent<Image>().enabled = false;
    }
}
