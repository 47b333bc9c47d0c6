/*
 * Starts the GhostScenes coroutine for possessionIndex, then removes only this component, so the
 * touch fires once.
 */
using UnityEngine;

public class ActionPossessedObjectTouch : MonoBehaviour
{
    public int possessionIndex;

    public void Action()
    {
        CherryBlossomCutSceneController.Instance.StartCoroutine("GhostScenes", possessionIndex);
        Destroy(this);
    }
}
