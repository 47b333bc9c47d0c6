using System.Collections;
using UnityEngine;

/// <summary>
/// The ghost girl of the Snow Village. While she follows the player, her animator copies the
/// player's walking and facing every frame.
/// </summary>
public class GhostGirlController : MonoBehaviour
{
    public Animator anim;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    IEnumerator PlayerAnimationTracking()
    {
        Animator playerAnim = PlayerMovement.Instance.GetComponent<Animator>();
        while (true)
        {
            anim.SetBool("iswalking", playerAnim.GetBool("iswalking"));
            anim.SetFloat("input_x", playerAnim.GetFloat("input_x"));
            anim.SetFloat("input_y", playerAnim.GetFloat("input_y"));
            yield return null;
        }
    }
}
