/*
 * Uses the computer: without the camera trigger it only shows a message. With it, it waits for the
 * text to close, marks the computer in use and loads the camera viewer.
 */
using System.Collections;
using UnityEngine;

public class ActionPrintPhotos : MonoBehaviour
{
    public IEnumerator Action()
    {
        GameObject DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");

        if (Game.current.triggerCameraObtained)
        {
            DialogueText.Instance.DisplayText("* You boot up the computer and access the photos on the camera", DialogueBox);
            // Waits for the player to dismiss the line, so the viewer never loads over open
            // dialogue.
            yield return new WaitUntil(() => DialogueText.Instance.showingText == false);

            Game.current.usingComputer = true;
            SceneLoader.Instance.LoadIntoCameraViewer();
        }
        else
        {
            DialogueText.Instance.DisplayText("* You try to boot up the computer but it requires the Youkai Camera to function", DialogueBox);
        }
        
    }
}
