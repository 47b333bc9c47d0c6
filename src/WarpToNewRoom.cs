/*
 * Fades to black when anything enters the trigger, then loads sceneName through SceneLoader. It
 * uses the positioned load when useNewPosition is set, and there is no fade back in here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WarpToNewRoom : MonoBehaviour
{
    public string sceneName;
    public bool useNewPosition;
    public Vector3 newPosition;

    private IEnumerator OnTriggerEnter2D(Collider2D other)
    {
        
        ScreenFader sf = GameObject.FindGameObjectWithTag("Fader").GetComponent<ScreenFader>();
        yield return StartCoroutine(sf.FadeToBlack());
        if (useNewPosition)
        {
            // The positioned load is a coroutine started on SceneLoader.Instance, so its lifetime
            // is tied to that object rather than to this trigger.
            SceneLoader.Instance.StartCoroutine(SceneLoader.Instance.LoadIntoSceneAtPosition(sceneName, newPosition));

        } else
        {
            SceneLoader.Instance.LoadIntoScene(sceneName);
        }
        
    }

    /// <summary>
    /// Runs the same sequence without needing a collider.
    /// </summary>
    private IEnumerator Action()
    {
        ScreenFader sf = GameObject.FindGameObjectWithTag("Fader").GetComponent<ScreenFader>();
        yield return StartCoroutine(sf.FadeToBlack());
        if (useNewPosition)
        {
            SceneLoader.Instance.StartCoroutine(SceneLoader.Instance.LoadIntoSceneAtPosition(sceneName, newPosition));
        }
        else
        {
            SceneLoader.Instance.LoadIntoScene(sceneName);
        }
    }
}
