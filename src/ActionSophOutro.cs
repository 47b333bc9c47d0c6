/*
 * Plays Soph's closing dialogue on the train and then opens the doors: it stops the camera shake,
 * enables the door colliders, plays a random door sound and sets the train animator's "Stopped"
 * bool. A flag on Game.current makes later interactions show only the arrival line again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionSophOutro : MonoBehaviour
{
    DialogueText Dialogue;

    GameObject DialogueBox;
    /// <summary>
    /// Assigned in the inspector; it must carry a ScreenShake component, which is read once the
    /// dialogue ends.
    /// </summary>
    public GameObject camera;

    AudioSource audio;
    public AudioClip[] traindoor;

    public Animator trainAnimator;


    void Start(){
        audio = GetComponent<AudioSource>();
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }
    public void Action(){
        if(Game.current.triggerOutro){
            DialogueText.Instance.DisplayVNText("We've arrived at your final destination, traveler. I hope you enjoyed your stay in our world.", "Soph", DialogueBox, true);
        }else{
            StartCoroutine("FirstDialogue");
        }
    }

    private IEnumerator FirstDialogue(){
        DialogueText.Instance.DisplayVNText("Ah you are awake traveller.", "Soph", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Your timing is impeccable we are about to arrive at your final destination.", "Soph", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("I hope you found what you were searching for in our world.", "Soph", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("And thanks for allowing it and yourself to reach tomorrow.", "Soph", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("We've arrived at your final destination, traveler. I hope you enjoyed your stay in our world.", "Soph", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        Game.current.triggerOutro = true;
        camera.GetComponent<ScreenShake>().enabled = false;
        // The doors open only from this coroutine; the repeat branch in Action never calls
        // OpenDoors.
        OpenDoors();
    }

    private void OpenDoors(){
        //enable collider doors
        foreach (BoxCollider2D collider in GetComponents<BoxCollider2D>()){
            collider.enabled = true;
        }
        // The int overload of Random.Range excludes its maximum, so the index runs from 0 to
        // traindoor.Length - 1; with three clips it picks 0, 1 or 2.
        audio.clip = traindoor[Random.Range(0, traindoor.Length)];
        audio.volume = 1f;
        audio.Play();
        trainAnimator.SetBool("Stopped", true);
    }
}
