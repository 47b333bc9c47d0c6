using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves a train between arriveLocation and departLocation using coroutines started by name.
/// Arriving and departing each stop the other first, so only one of them steers the train at a
/// time.
/// </summary>
public class TrainController : MonoBehaviour
{
    public TrainStationController linkedStationController;
    public TrainTypes trainType;
    public Vector3 arriveLocation;
    public Vector3 departLocation;
    public TrainDirection trainDirection;
    private int departureTime;
    private EventDelegate departureEvent;
    private AudioSource audio;
    public AudioClip[] traindoor;

    private int trainDepartDelay = 5;
    private float trainMaxSpeed = 3.0f;

    private void Awake()
    {
        departureEvent = new EventDelegate(TrainDepartHelper);
    }
    private void Start()
    {
        audio = GetComponent<AudioSource>();    // get the audio component
       
    }

    //Start train arriving sequence
    public void TrainArriveHelper()
    {
        // departureTime counts whole minutes. For example, curMinute 598.7 gives 598 + 5 = 603,
        // which the next line splits into hour 10, minute 3.
        departureTime = (int)AnalogClock.Instance.curMinute + trainDepartDelay;
        TimedEventController.Instance.CreateEvent(Mathf.FloorToInt(departureTime / 60), Mathf.FloorToInt(departureTime % 60), departureEvent);

        // StopCoroutine with a string only stops coroutines started with the string overload, so
        // every start and stop here uses the name.
        StopCoroutine("TrainDepart");   //in case there is a depart routine playing
        StartCoroutine("TrainArrive", true);
    }

    //Start train arriving sequence
    private IEnumerator TrainArrive(bool activateColliders)
    {
        // Lerp by a fraction of the remaining gap slows the train near the end and never quite
        // arrives. At 60 fps the fraction is 3/60, so each frame covers 5% of what is left. The
        // 0.01 cutoff ends the loop and the next line snaps the train into place.
        while (Vector3.Distance(transform.position, arriveLocation) > 0.01f)
        {
            transform.position = Vector3.Lerp(transform.position, arriveLocation, Time.deltaTime * trainMaxSpeed);
            yield return new WaitForEndOfFrame();
        }

        transform.position = arriveLocation;

        OpenDoors();
        
        // PlayerArrives passes false, so the colliders stay disabled for that arrival.
        if(activateColliders)
        {
            ActivateColliders();
        }
        
    }

    //Start train departure sequence
    public void TrainDepartHelper()
    {
        StopCoroutine("TrainArrive");   //in case there is an arrive routine playing
        StartCoroutine("TrainDepart", true);
    }

    //Actually runs the departure sequence
    private IEnumerator TrainDepart(bool shouldDestroy)
    {
        
        // Colliders go off before the one-second door pause, and the train only starts moving
        // after it.
        DeactivateColliders();
        CloseDoors();
        yield return new WaitForSeconds(1);
        // Speed starts at 0, so the first Lerp steps barely move the train. It gains 2 per second
        // and reaches the cap of 3 after 1.5 seconds.
        float trainCurrentSpeed = 0;
        if (SceneManager.GetActiveScene().name == "World's End Station")
        {
            WorldsEndCutSceneController.Instance.start = true;
        }
        while (Vector3.Distance(transform.position, departLocation) > 0.01f)
        {
            transform.position = Vector3.Lerp(transform.position, departLocation, Time.deltaTime * trainCurrentSpeed);

            if (trainCurrentSpeed < trainMaxSpeed)
            {
                trainCurrentSpeed += Time.deltaTime * 2;
                if (trainCurrentSpeed > trainMaxSpeed)
                {
                    trainCurrentSpeed = trainMaxSpeed;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        // PlayerEntered passes false so the same train survives to run PlayerArrives on a save
        // stop.
        if (shouldDestroy)
        {
            Destroy(gameObject);    //remove train arriving
        }
    }

    //Open door animation/sound
    private void OpenDoors()
    {
        // The int overload of Random.Range excludes the maximum, so the index runs from 0 to
        // Length - 1.
        audio.clip = traindoor[UnityEngine.Random.Range(0, traindoor.Length)];    // select sound from clip array

        // World's End is always played at full volume. Elsewhere the sound is muted once the
        // player is more than 15 units away.
        if (SceneLoader.Instance.GetCurrentSceneName() == "World's End Station")     // get if world's end station
        {
            audio.volume = 1;    // set volume to max if in world's end
        }
        else if (Vector2.Distance(PlayerMovement.Instance.gameObject.transform.position, transform.position) > 15)    //see if distance is greater than the audio distance
        {
            audio.volume = 0;   // set volume to 0 so that it is not heard
        }
        else
        {
            audio.volume = 1;       // set volume to 1
        }
        
        audio.Play();   // play the audio

        //Set animators
        Animator[] animatorsArr = GetComponentsInChildren<Animator>();
        foreach (Animator animator in animatorsArr)
        {
            // "Stopped" true is the open-door state, and CloseDoors sets it back to false.
            animator.SetBool("Stopped", true);
        }
    }
    private void ActivateColliders()
    {
        //Set Colliders
        BoxCollider2D[] boxColliderArr = GetComponentsInChildren<BoxCollider2D>();
        foreach (BoxCollider2D boxCollider in boxColliderArr)
        {
            boxCollider.enabled = true;
        }
    }

    //Close door animation/sound
    private void CloseDoors()
    {
        // for sound effect
        try
        {
            // Any failure while picking or playing the sound is only logged, so the animators
            // below are still updated.
            audio.clip = traindoor[UnityEngine.Random.Range(0, traindoor.Length)];    // select sound from clip array

            if (SceneLoader.Instance.GetCurrentSceneName() == "World's End Station")     // get if world's end station
            {
                audio.volume = 1;    // set volume to max if in world's end
            }
            else if (Vector2.Distance(PlayerMovement.Instance.gameObject.transform.position, transform.position) > 15) // see if distance is greater than the audio distance
            {
                audio.volume = 0;   // set volume to 0 so that it is not heard
            }
            else
            {
                audio.volume = 1;       // set volume to 1
            }
            audio.Play();
        }
        catch (System.Exception e)
        {
            Debug.Log("SOUND EFFECT FAILED IN TRAIN CONTROLLER - CLOSEDOORS: " + e.Message);
        }


        //Set animators
        Animator[] animatorsArr = GetComponentsInChildren<Animator>();
        foreach (Animator animator in animatorsArr)
        {
            animator.SetBool("Stopped", false);
        }
    }

    private void DeactivateColliders()
    {
        //Set Colliders
        BoxCollider2D[] boxColliderArr = GetComponentsInChildren<BoxCollider2D>();
        foreach (BoxCollider2D boxCollider in boxColliderArr)
        {
            boxCollider.enabled = false;
        }
    }

    //Coroutine of what happens when a player actually enters the train
    public IEnumerator PlayerEntered()
    {
        DeactivateColliders();
        // Cancels the scheduled departure so TrainDepartHelper cannot fire in the middle of the
        // boarding sequence.
        TimedEventController.Instance.RemoveEvent(departureTime, departureEvent);

        //Player screen fade stuff
        ScreenFader.Instance.StartCoroutine("FadeToBlack");

        while(Camera.main.GetComponentInChildren<ScreenFader>().isFading)
        {
            yield return new WaitForEndOfFrame();
        }

        // The player is hidden only once the screen is fully black, and moved while it stays
        // black.
        PlayerMovement.Instance.gameObject.SetActive(false);    //deactivate player movement
        yield return new WaitForSeconds(0.5f);

        //Move the player and center the camera
        PlayerMovement.Instance.transform.position = linkedStationController.playerArriveLocation;
        CameraFollow.Instance.InstantCenter();

        ScreenFader.Instance.StartCoroutine("FadeToClear");

        while (Camera.main.GetComponentInChildren<ScreenFader>().isFading)
        {
            yield return new WaitForEndOfFrame();
        }

        // The train is kept rather than destroyed, because a save stop reuses it for
        // PlayerArrives.
        StopCoroutine("TrainArrive");   //if we are still driving place
        StartCoroutine("TrainDepart", false);   //depart with no destroy
        yield return new WaitForSeconds(2);     //wait for train to drive in

        ScreenFader.Instance.StartCoroutine("FadeToBlack");

        while (Camera.main.GetComponentInChildren<ScreenFader>().isFading)
        {
            yield return new WaitForEndOfFrame();
        }

        //Different logic depending on the train type
        switch (trainType)
        {
            case TrainTypes.Default:
                Game.current.currentStop = linkedStationController.trainStop;
                Game.current.currentTrainDirection = trainDirection;
                // Only the whole minute is kept.
                Game.current.recentTimeForGame = (int)AnalogClock.Instance.curMinute;   //store current hour and minute in case player goes outside
                SceneLoader.Instance.LoadIntoScene("Inside Train");
                break;
            // A save stop stays in this scene and replays the arrival on this same train instead
            // of loading the ride scene.
            case TrainTypes.Save:
                Game.current.currentStop = linkedStationController.trainStop;
                //Save all the game data
                SaveLoad.Save();
                yield return new WaitForSeconds(1);     //small delay to be safe that save went through
                Debug.Log("1");
                ScreenFader.Instance.StartCoroutine("FadeToClear");

                while (Camera.main.GetComponentInChildren<ScreenFader>().isFading)
                {
                    yield return new WaitForEndOfFrame();
                }

                StartCoroutine("PlayerArrives");    //come back into arrive, but dont load into a new scene
                break;
            // Any other train type, Death included, only logs here.
            default:
                Debug.Log("Error: Train type not defined when entering");
                break;
        }
        
    }

    //Teleport the player with the train being driven in still
    public IEnumerator PlayerArrives()
    {
        //Put the camera on the train and the player inside it
        CameraFollow.Instance.InstantCenter();
        // The player stays disabled for the whole ride and is turned back on in PlayerGetOut.
        PlayerMovement.Instance.gameObject.SetActive(false);
        StopCoroutine("TrainDepart");
        StartCoroutine("TrainArrive", false);

        yield return new WaitForSeconds(2);     //pretend we're riding the train

        ScreenFader.Instance.StartCoroutine("FadeToBlack");

        while (Camera.main.GetComponentInChildren<ScreenFader>().isFading)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.5f);

        ScreenFader.Instance.StartCoroutine("FadeToClear");
        // PlayerGetOut runs up to its first yield right away, so the train and player are placed
        // in the same frame the fade to clear begins.
        StartCoroutine("PlayerGetOut");
    }

    //Something was messed up with celanups with train arrvie, so this is behond the fade logic
    public IEnumerator PlayerGetOut()
    {
        // Snaps the train so it leaves from the station even if the arrival drive has not
        // finished.
        transform.position = arriveLocation;        //Move the train directly to the arrive loction
        PlayerMovement.Instance.transform.position = linkedStationController.playerArriveLocation;   //move the player to the arrive location
        PlayerMovement.Instance.gameObject.SetActive(true);     //activate the player again
        CameraFollow.Instance.InstantCenter();      //center the camera on the new player

        // True here, so this train is destroyed once it has left.
        StartCoroutine("TrainDepart", true);        //start up depart logic to depart the arrivve train
        yield return null;
    }
}
