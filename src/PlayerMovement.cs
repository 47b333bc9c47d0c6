/*
 * Moves the player from raw input each frame unless a menu, fade, dialogue or cutscene is active.
 * It plays rate-limited footsteps chosen by scene, drives the walk animation and records an
 * eight-way heading. Entering a LocationZone trigger sends that zone's name to the location
 * display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerMovement : MonoBehaviour {

    public static PlayerMovement Instance;

    public bool inCutscene;
    public float speed;
    public Directions movingDirection;

    Animator anim;
    AudioSource audio;

    private bool canStep;
    public AudioClip[] grass;
    public AudioClip[] floor;

    private ScreenFader sf;

    // Use this for initialization
    void Awake ()
    {
        Instance = this;
    }

    void Start()
    {
        anim = GetComponent<Animator>();
        audio = GetComponent<AudioSource>();
        // Start reads ScreenFader.Instance, so the fader must set it in its own Awake first.
        sf = ScreenFader.Instance;
        canStep = true;
    }

    IEnumerator WaitForFootSteps(float stepsLength)
    {
        // canStep stays false for stepsLength seconds, so footsteps play at most once per that
        // span no matter how many frames the player moves.
        canStep = false;
        yield return new WaitForSeconds(stepsLength);
        canStep = true;
    }

    void WalkOnGrass()
    {
        audio.clip = grass[Random.Range(0, grass.Length)];
        audio.volume = 1;
        audio.Play();
        StartCoroutine(WaitForFootSteps(0.3f));
    }

    void WalkOnFloor()
    {
        audio.clip = floor[Random.Range(0, floor.Length)];
        // Floor steps play slightly quieter than grass, at volume 0.8 against 1.
        audio.volume = 0.8f;
        audio.Play();
        StartCoroutine(WaitForFootSteps(0.3f));
    }

    // Update is called once per frame
    void Update () {
        // Any blocking state stops both movement and the walk animation.
        if (!MenuController.Instance.inMenu && !sf.isFading && !DialogueText.Instance.showingText && !inCutscene)
        {
            Vector2 moveVector = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

            if (moveVector != Vector2.zero)
            {
                if (canStep)
                {
                    // Only these scene names get grass footsteps; every other scene uses floor
                    // sounds.
                    if(SceneManager.GetActiveScene().name == "Forest" || 
                        SceneManager.GetActiveScene().name == "Naraka - White Serpent God" || 
                        SceneManager.GetActiveScene().name == "Snow Village" ||
                        SceneManager.GetActiveScene().name == "Naraka - Apartment Complex")
                    {
                        WalkOnGrass();
                    }
                    else
                    {
                        WalkOnFloor();
                    }
                }
                anim.SetBool("iswalking", true);
                anim.SetFloat("input_x", moveVector.x);
                anim.SetFloat("input_y", moveVector.y);

                // Normalizing keeps diagonal speed equal to straight speed: input (1,1) becomes
                // about (0.707, 0.707) before it is scaled by speed and frame time.
                transform.position += new Vector3(moveVector.x, moveVector.y, 0).normalized * speed * Time.deltaTime;
                SetDirection(moveVector);
            }else
            {
                anim.SetBool("iswalking", false);
                movingDirection = Directions.None;
            }
        }else
        {
            // Blocked frames leave movingDirection unchanged; only an idle input frame resets it.
            anim.SetBool("iswalking", false);
        }
	}

    void SetDirection(Vector2 moveVector)
    {
        // The cast truncates toward zero, so keyboard values of -1, 0 or 1 map to the eight
        // headings, while a partial analog value such as 0.7 counts as 0.
        switch ((int)moveVector.x)
        {
            case 1:
                switch ((int)moveVector.y)
                {
                    case 1:
                        movingDirection = Directions.NorthEast;
                        break;
                    case 0:
                        movingDirection = Directions.East;
                        break;
                    case -1:
                        movingDirection = Directions.SouthEast;
                        break;
                    default:
                        Debug.Log("ERROR: moveVector.y = " + moveVector.y);
                        break;
                }
                break;
            case 0:
                switch ((int)moveVector.y)
                {
                    case 1:
                        movingDirection = Directions.North;
                        break;
                    case 0:
                        movingDirection = Directions.None;
                        break;
                    case -1:
                        movingDirection = Directions.South;
                        break;
                    default:
                        Debug.Log("ERROR: moveVector.y = " + moveVector.y);
                        break;
                }
                break;
            case -1:
                switch ((int)moveVector.y)
                {
                    case 1:
                        movingDirection = Directions.NorthWest;
                        break;
                    case 0:
                        movingDirection = Directions.West;
                        break;
                    case -1:
                        movingDirection = Directions.SouthWest;
                        break;
                    default:
                        Debug.Log("ERROR: moveVector.y = " + moveVector.y);
                        break;
                }
                break;
            default:
                Debug.Log("ERROR: moveVector.x = " + moveVector.x);
                break;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "LocationZone")
        {
            // The collider's GameObject name is the text shown, so zone objects need to be named
            // after their location.
            LocationBoxController.Instance.ShowNewLocation(other.name);
        }
    }
}
