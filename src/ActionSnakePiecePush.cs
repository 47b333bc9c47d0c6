/*
 * Once the snake god sequence starts, starts the coroutine named "Bone" plus boneNumber, e.g.
 * Bone3 for 3, once per component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionSnakePiecePush : MonoBehaviour
{
    public int boneNumber;
    bool pushed;

    public void Action()
    {
        if (!pushed && Game.current.triggerSnakeGodStarted)
        {
            SnakeGodCutsceneController.Instance.StartCoroutine("Bone" + boneNumber);
            pushed = true;
        }
        
    }
}
