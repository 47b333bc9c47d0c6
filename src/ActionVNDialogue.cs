/*
 * Shows one inspector-set line in visual-novel style, passing the speaker name and brackets flag
 * straight to DialogueText.
 */
using UnityEngine;

public class ActionVNDialogue : MonoBehaviour
{
    DialogueText Dialogue;

    GameObject DialogueBox;

    public string dialogueText;
    public string characterName;
    public bool brackets;

    void Start(){
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }

    public void Action(){
        Dialogue.DisplayVNText(dialogueText, characterName, DialogueBox, brackets);
    }
}
