/*
 * Shows a repository line, then once it has finished displaying, locks the player, wipes the
 * screen through the camera's transition material and loads the named scene, optionally at a given
 * position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActionDialogueNewLocation: MonoBehaviour {
    private DialogueText Dialogue;
    private GameObject DialogueBox;
    public string dialogueRepoVariable;
    public string sceneName;
    public bool useNewPosition;
    public Vector3 newPosition;
    Material battleTransMat;

    // Use this for initialization
    private void Start() {
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }

    public void Action() {
        Dialogue.DisplayText(DialogueRepo.Instance.GetDialogue(dialogueRepoVariable), DialogueBox);
        StartCoroutine("Transition");
    }

    IEnumerator Transition() {
        // Checks once per frame, so the wipe starts only after the dialogue box has finished
        // showing the line.
        while (Dialogue.showingText == true) {
            //wait until the text is done
            yield return new WaitForEndOfFrame();
        }
        PlayerMovement.Instance.inCutscene = true;
        // The material is taken from the camera's blit component when the transition begins, not
        // in Start.
        battleTransMat = CameraFollow.Instance.gameObject.GetComponent<SimpleBlit>().TransitionMaterial;
        float cutoff = 0;
        while (cutoff <= 1f) {
            cutoff += 0.01f;
            battleTransMat.SetFloat("_Cutoff", cutoff);
            yield return new WaitForEndOfFrame();
        }
        // After about 100 frames of 0.01 steps the cutoff is put back to 0 before the load starts.
        battleTransMat.SetFloat("_Cutoff", 0);
        if (useNewPosition == true) {
            // The positioned load is run as a coroutine on the loader, while the plain load is
            // called directly.
            SceneLoader.Instance.StartCoroutine(SceneLoader.Instance.LoadIntoSceneAtPosition(sceneName, newPosition));
        } else {
            SceneLoader.Instance.LoadIntoScene(sceneName);
        }
    }
}
