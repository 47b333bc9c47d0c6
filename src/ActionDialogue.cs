/*
 * Shows the line stored in the dialogue repository under the key set in the inspector whenever the
 * object is used.
 */
using UnityEngine;

public class ActionDialogue: MonoBehaviour {
    private DialogueText Dialogue;
    private GameObject DialogueBox;
    public string dialogueRepoVariable;

    // Use this for initialization
    private void Start() {
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }

    public void Action() {
        Dialogue.DisplayText(DialogueRepo.Instance.GetDialogue(dialogueRepoVariable), DialogueBox);
    }
}
