using System.Collections;
using UnityEngine;

public class FootprintGenerator : MonoBehaviour
{
    // For generating footprints
    public GameObject[] cloneUpDown;
    public GameObject[] cloneLeftRight;

    // Animator
    Animator anim;
    /// <summary>
    /// Swaps after every print so left and right feet alternate.
    /// </summary>
    int index;     // 0 for left foot, 1 for right foot

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
        // Started once; the coroutine starts itself again, so prints are checked about every 0.075
        // seconds for the object's lifetime.
        StartCoroutine("Footprint");
    }

    // Coroutine that is called when the character is walking
    // Place down footprints that fade after a couple of seconds
    IEnumerator Footprint()
    {
        if (anim.GetBool("iswalking"))
        {
            GameObject footprint = null;

            // Vertical movement gets the up/down prints; anything else, including diagonals with y
            // input, uses up/down too only while y is nonzero.
            if (anim.GetFloat("input_y") != 0)
            {
                footprint = Instantiate(cloneUpDown[index]);
                // Offsets are in world units so the print sits near the character's feet.
                footprint.transform.position = this.gameObject.transform.position - new Vector3(0, 0.4f, 0);
            }
            else
            {
                footprint = Instantiate(cloneLeftRight[index]);
                footprint.transform.position = this.gameObject.transform.position - new Vector3(0.0f, 0.35f, 0);
            }

            if (index == 0)
            {
                index = 1;
            }
            else
            {
                index = 0;
            }

            footprint.GetComponent<SpriteRenderer>().sortingLayerName = "Weird Things";

            // Each print is destroyed after 2 seconds.
            Destroy(footprint, 2);
        }

        yield return new WaitForSeconds(0.075f);
        StartCoroutine("Footprint");
    }
}
