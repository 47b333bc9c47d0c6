/*
 * Drives screen fades through an Animator: each fade coroutine sets a trigger, then waits frame by
 * frame until AnimationComplete clears isFading, while the SetTo methods stop running coroutines
 * and jump straight to a faded state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last ScreenFader to wake is the one reachable here.
    /// </summary>
    public static ScreenFader Instance;
    
    private Animator anim;

    public bool isFading;
    
    void Awake()
    {
      Instance = this;
    }
    
    
    void Start()
    {
        //Get the animator, which is attached to the GameObject you are intending to animate via transition.
        anim = GetComponent<Animator>();
    }

    public IEnumerator FadeToClear()
    {
        isFading = true;
        anim.SetTrigger("FadeIn");
        // Only AnimationComplete sets isFading back to false, so this loop ends only when it runs
        // or when StopAllCoroutines halts it.
        while (isFading)
        { 
            yield return new WaitForEndOfFrame();
        }
    }

    public IEnumerator FadeToBlack()
    {
        isFading = true;
        anim.SetTrigger("FadeOut");
        while (isFading)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    public void SetToClear()
    {
        StopAllCoroutines();
        anim.SetTrigger("MakeFadedIn");
    }
    
    public void SetToBlack()
    {
        StopAllCoroutines();
        anim.SetTrigger("MakeFadedOut");
    }

    void AnimationComplete()
    {
        isFading = false;
    }
}
