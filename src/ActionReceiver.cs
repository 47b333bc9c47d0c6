/*
 * Forwards to every component on this object that has an Action method.
 */
using UnityEngine;

public class ActionReceiver : MonoBehaviour
{
    public void SendActionMessage()
    {
        // DontRequireReceiver keeps the call silent on objects without an Action method.
        gameObject.SendMessage("Action", SendMessageOptions.DontRequireReceiver);
    }
}
