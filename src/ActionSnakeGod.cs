/*
 * Starts the "Head" coroutine on the SnakeGodCutsceneController singleton while
 * triggerSnakeGodFinished is false, then removes this object's ActionReceiver.
 */
using UnityEngine;

public class ActionSnakeGod : MonoBehaviour
{
    GameObject dialogueBox;
    void Start(){
        dialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }

    public void Action()
    {
        if(Game.current.triggerSnakeGodFinished == false){        
            SnakeGodCutsceneController.Instance.StartCoroutine("Head");
            Destroy(GetComponent<ActionReceiver>());
        }
    }
}
