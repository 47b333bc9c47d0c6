/*
 * Loads the scene named by level whenever Action is called on this object.
 */
using UnityEngine;

public class ActionLevelChange : MonoBehaviour
{
    public string level;

    public void Action()
    {
        SceneLoader.Instance.LoadIntoScene(level);
    }
}
