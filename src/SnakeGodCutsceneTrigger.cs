/*
 * When the Player-tagged collider enters, this starts the coroutine named "Scene" + sceneNum and
 * disables its own collider.
 */
using UnityEngine;

public class SnakeGodCutsceneTrigger : MonoBehaviour
{
  public int sceneNum;
  public void OnTriggerEnter2D(Collider2D other)
  {
    if (other.gameObject.tag == "Player")
    {
      SnakeGodCutsceneController.Instance.StartCoroutine("Scene" + sceneNum);
      GetComponent<Collider2D>().enabled = false;
    }
  }
}
