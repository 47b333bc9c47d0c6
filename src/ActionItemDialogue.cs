using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Generic pickup: shows the item's text, adds the quest item and then names it.
/// </summary>
public class ActionItemDialogue : MonoBehaviour
{
    DialogueText Dialogue;

    GameObject DialogueBox;

    public string dialogueText;
    public questItemTypes item;
    QuestItem newItem;
    bool obtained;

    private void Start() {
        //destroys instantly if camera already obtained
        if(item == questItemTypes.YoukaiCamera && Game.current.triggerCameraObtained == true){
            this.gameObject.SetActive(false);
        }
    }

    //New Action Script that automatically adds dialogue to the item it sets
    public void Action(){
        // The item is given once; later interactions do nothing.
        if (obtained) {
            return;
        }
        obtained = true;
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
        // The item is created below before the coroutine's first wait ends, so newItem is set by
        // the time the name is shown.
        StartCoroutine(Wait());
        newItem = new QuestItem(item);
        Game.current.questItems.Add(newItem);
        if(item == questItemTypes.YoukaiCamera){
            Game.current.triggerCameraObtained = true;
        }
    }

    IEnumerator Wait(){
        Dialogue.DisplayText(dialogueText, DialogueBox);
        while(Dialogue.showingText == true){
            yield return new WaitForEndOfFrame();
        }
        Dialogue.DisplayText("* You have received the " + newItem.GetName(), DialogueBox);
    }
}
