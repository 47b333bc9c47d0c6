/*
 * Overlays a static effect by blitting through StaticMaterial while on is set. It stays on in two
 * named scenes; elsewhere it turns on for one to two seconds after random gaps of 20 to 59
 * seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

[ExecuteInEditMode]
public class StaticEvents : MonoBehaviour
{
	public Material StaticMaterial;
    public bool on = false; 

    void Start()
    {
        if (SceneManager.GetActiveScene().name == "End Of World" || SceneManager.GetActiveScene().name == "Battle - Ariadna")
            on = true;
        else
        {
            // The int overload excludes the maximum, so the delay is 20 to 59 seconds.
            int rand = Random.Range(20, 60);

            StartCoroutine("TurnOnStaticInTime", rand); 
        }

    }

    void OnRenderImage(RenderTexture src, RenderTexture dst)
	{
        if (StaticMaterial != null && on)
            Graphics.Blit(src, dst, StaticMaterial);
	}

    IEnumerator TurnOnStaticInTime(int time)
    {
        yield return new WaitForSeconds(time);

        on = true;

        float randTime = Random.Range(1.0f, 2.0f);

        yield return new WaitForSeconds(randTime);

        on = false;

        randTime = Random.Range(20, 60);
        // Restarts itself, so the cycle repeats for as long as this object runs coroutines.
        StartCoroutine("TurnOnStaticInTime", (int)randTime);
    }
}
