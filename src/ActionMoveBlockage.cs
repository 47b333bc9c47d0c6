/*
 * Once the snake god sequence has started, each blockage can be pushed once: it hands this object
 * to the controller's MoveBlockage coroutine and sets the Game.current flag for its number.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionMoveBlockage : MonoBehaviour
{
    public int blockageNumber;  // 1 or 2
    bool pushed;

    public void Action()
    {
        if (!pushed && Game.current.triggerSnakeGodStarted)
        {
            SnakeGodCutsceneController.Instance.StartCoroutine("MoveBlockage", this.gameObject);
            pushed = true;

            switch (blockageNumber)
            {
                case 1:
                    Game.current.triggerBlockage1 = true;
                    break;
                case 2:
                    Game.current.triggerBlockage2 = true;
                    break;
                // Any number other than 1 or 2 still starts MoveBlockage and marks the blockage
                // pushed, but sets no flag.
                default:
                    break;
            }
        }
    }
}
