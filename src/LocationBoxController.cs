using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the banner animation that names a newly reached location.
/// </summary>
public class LocationBoxController : MonoBehaviour
{
    public static LocationBoxController Instance;
    Animator locationBoxAnim;

    void Awake()
    {
        // Last instance to wake wins; callers reach the banner through this static.
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        locationBoxAnim = GetComponent<Animator>();
    }

    /*
     * Should be called if display of a brand new location is wanted.
     * 
     * This method will call a private coroutine for the new location and start it.
     */
    public void ShowNewLocation(string locationName)
    {
        // Started by name, so the string must match the coroutine's method name exactly.
        StartCoroutine("NewLocation", locationName);
    }

    //To be called for new locations the player has not visited yet.
    private IEnumerator NewLocation(string locationName)
    {
        this.gameObject.GetComponentInChildren<Text>().text = locationName;

        // The Animator must have a bool parameter named "Show" that drives the banner in and out.
        locationBoxAnim.SetBool("Show", true);

        yield return new WaitForSeconds(2f);
        locationBoxAnim.SetBool("Show", false);

        // Keeps the coroutine alive for the hide animation; a second call during this time runs
        // alongside it and both write the same text.
        yield return new WaitForSeconds(2f);
    }
}
