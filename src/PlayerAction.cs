/*
 * Lets the player interact with whatever they face. Each frame it casts a ray along the direction
 * stored in the animator's input_x and input_y floats, and shows the alert sprite when the first
 * hit other than the player has an ActionReceiver. When Z is pressed, it sends that receiver its
 * action message unless dialogue is showing or a menu is open.
 */
using UnityEngine;

public class PlayerAction : MonoBehaviour
{
    public GameObject alert;
    public float interactDist;
    public LayerMask interactLayer;

    Animator _anim;
    Vector2 _dir;
    void Start()
    {
        _anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        _dir = new Vector2(_anim.GetFloat("input_x"), _anim.GetFloat("input_y"));
        CheckForAlert(_dir);
        if(Input.GetKeyDown(KeyCode.Z) && !DialogueText.Instance.showingText && !MenuController.Instance.inMenu){
            PerformAction(_dir);
        }
    }

    void PerformAction(Vector2 dir){
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, dir, interactDist, interactLayer);
        foreach(RaycastHit2D hit in hits){
            if(hit.transform.gameObject != this.gameObject){
                ActionReceiver action = hit.transform.GetComponent<ActionReceiver>();
                if(action)
                    action.SendActionMessage();
                // Only the first hit that isn't the player counts; if it has no ActionReceiver,
                // objects farther along the ray are ignored.
                break;
            }
        }
    }

    void CheckForAlert(Vector2 dir){
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, dir, interactDist, interactLayer);
        foreach(RaycastHit2D hit in hits){
            if(hit.transform.gameObject != this.gameObject){
                ActionReceiver action = hit.transform.GetComponent<ActionReceiver>();
                if(action){
                    alert.GetComponent<SpriteRenderer>().enabled = true;
                    return;
                }
                break;
            }
        }
        alert.GetComponent<SpriteRenderer>().enabled = false;
    }
}
