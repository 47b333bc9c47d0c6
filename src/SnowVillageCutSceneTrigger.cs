using UnityEngine;

public class SnowVillageCutSceneTrigger : MonoBehaviour
{
    public int sceneNum;

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")   //Check the tag on the other object. We only care about commands issued by the player
        {
            // The coroutine is started by name, so sceneNum must match an existing SceneN method
            // on the controller, e.g. 2 runs "Scene2".
            SnowVillageCutSceneController.Instance.StartCoroutine("Scene" + sceneNum);
            // Disabling the collider stops later entries from starting the same scene again.
            this.GetComponent<BoxCollider2D>().enabled = false;  //Almost forgot this one, but this is the cheap way to not have the coroutine start over and over again
        }
    }
}
