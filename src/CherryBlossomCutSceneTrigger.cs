/*
 * Starts cutscene 1 when the Player-tagged object enters, then disables its box collider so it
 * fires once.
 */
using UnityEngine;

public class CherryBlossomCutSceneTrigger : MonoBehaviour
{
    public void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag == "Player")
        {
            CherryBlossomCutSceneController.Instance.SceneStarter(1);
            GetComponent<BoxCollider2D>().enabled = false;
        }
    }
}
