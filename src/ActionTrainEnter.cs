/*
 * Asks the TrainController on this object or a parent to run PlayerEntered.
 */
using UnityEngine;

public class ActionTrainEnter : MonoBehaviour
{
    public void Action()
    {
        GetComponentInParent<TrainController>().StartCoroutine("PlayerEntered");
    }
}
