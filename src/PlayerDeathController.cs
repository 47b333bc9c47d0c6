using UnityEngine;

/// <summary>
/// The "Player Death" scene: the death train takes the player back to World's End Station.
/// </summary>
public class PlayerDeathController : MonoBehaviour
{
    void Start()
    {
        // Run on the loader, which outlives this scene.
        SceneLoader.Instance.StartCoroutine("LoadInFromDeath");
    }
}
