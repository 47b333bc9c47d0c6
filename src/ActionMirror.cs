/*
 * Lets the player inspect a mirror pillar and, unless the pillar is static, place or remove a
 * glass piece through a two-option dialogue. Action shows the prompt and starts ChoiceSelect.
 * ChoiceSelect waits for the dialogue to report that choices are showing, then fills and shows the
 * two option boxes, and then waits for that flag to drop. While choices show, Update toggles index
 * with the arrow keys and clears the flag on Z, which ends that wait. ChoiceSelect then acts on
 * index, moving glass between the quest item list and the pillar and keeping the sprite renderer
 * in step with mirrorInSlot.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ActionMirror : MonoBehaviour
{
	private MirrorController mirrorController;
    public bool isStaticMirror;
    private DialogueText Dialogue;
    private GameObject DialogueBox;
    
    //Options Variables:
    public GameObject Option1Box;
    public GameObject Option2Box;
    public Sprite activeBox;
    public Sprite inactiveBox;
    
    //Options Index:
    private int index = 1;
    
    // Use this for initialization
    private void Start()
    {
	    mirrorController = GetComponent<MirrorController>();
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }

    public void Action()
    {
        
        // Static mirrors only show text and start no coroutine, so their option boxes stay hidden
        // and the slot state never changes here.
        if (!isStaticMirror)
        {
            if (mirrorController.mirrorInSlot)
                Dialogue.DisplayTextWith2Choices("* There is a piece of glass used to reflect light embedded in the pillar", DialogueBox);
           
            else
                Dialogue.DisplayTextWith2Choices("* There is a spot that would allow for an object to be embedded in the pillar", DialogueBox);

            StartCoroutine(ChoiceSelect());
        }
        else
        {
            if (mirrorController.mirrorInSlot)
                Dialogue.DisplayText("* This mirror is stuck in the pillar.", DialogueBox);

            else
                Dialogue.DisplayText("* There is no way to put an object into this pillar.", DialogueBox);
        }
    }


    private void Update()
    {
        if (Dialogue.showingChoices)
        {
            //Player input for moving the selectible option:
            if (Input.GetKeyDown(KeyCode.LeftArrow)
                || Input.GetKeyDown(KeyCode.RightArrow))
            {
                // Either arrow key flips index between 1 and 2, so with two options left and right
                // act alike: 1 becomes 2, and another press gives 1 again. index is never reset,
                // so the next dialogue starts on the last choice.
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
        // Polls at each frame end until the dialogue sets showingChoices, and only then enables
        // the option boxes.
        yield return new WaitForEndOfFrame();

        while (!Dialogue.showingChoices)
        {
            yield return new WaitForEndOfFrame();
        }
        Option1Box.GetComponent<Image>().enabled = true;
        Option2Box.GetComponent<Image>().enabled = true;
       
        if(!mirrorController.mirrorInSlot)
            Option1Box.GetComponentInChildren<Text>().text = "Place Glass";
        else
            Option1Box.GetComponentInChildren<Text>().text = "Remove Glass";
        Option2Box.GetComponentInChildren<Text>().text = "Leave";


        UpdateMenu();

        yield return new WaitForEndOfFrame();

        // wait until choices aren't displayed anymore
        while (Dialogue.showingChoices)
        {
            yield return new WaitForEndOfFrame();
        }

        Option1Box.GetComponentInChildren<Text>().text = string.Empty;
        Option2Box.GetComponentInChildren<Text>().text = string.Empty;



        // index 1 is the Place/Remove option and 2 is Leave, and which branch runs depends on
        // mirrorInSlot at the moment the choice ended.
        if (index == 1)
        {
            if (mirrorController.mirrorInSlot)
            {
                Dialogue.DisplayText("* You remove a piece of glass from the pylon.", DialogueBox);
                Game.current.questItems.Add(new QuestItem(questItemTypes.Glass));
                GetComponent<SpriteRenderer>().enabled = false;
                mirrorController.mirrorInSlot = false;
            }

            else
            {
                QuestItem glass = null;

                // The loop keeps the last item whose name matches, and only that one item is
                // removed below.
                foreach (QuestItem item in Game.current.questItems)
                {
                    if (item.GetName() == "Crystal Glass")
                    {
                        glass = item;
                    }
                }
                
                if (glass != null)
                {
                    Dialogue.DisplayText("* You place a piece of glass in the pylon.", DialogueBox);
                    Game.current.questItems.Remove(glass);
                    GetComponent<SpriteRenderer>().enabled = true;
                    mirrorController.mirrorInSlot = true;
                }

                else
                {
                    Dialogue.DisplayText("* You have nothing to place in the pylon.", DialogueBox);
                }
            }
        }
        else
        {
            Dialogue.DisplayText("* You decide to not to do anything.", DialogueBox);
        }


        // Hiding both boxes here pairs with enabling them once choices appeared, so they are
        // visible only during a choice.
        Option1Box.GetComponent<Image>().enabled = false;
        Option2Box.GetComponent<Image>().enabled = false;
    }
}
