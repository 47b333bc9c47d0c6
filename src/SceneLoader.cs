/*
 * Switches Unity scenes while carrying each scene's saved object state in Game.current, then
 * places the player or spawns an arriving train once the new scene is active. All public load
 * methods go through LoadIntoScene, which snapshots the outgoing scene's SerializedObject
 * components, swaps the working SceneState and scene name to the target, and only then asks
 * SceneManager to load. The coroutine variants call it, poll each end of frame until the active
 * scene name matches the target, and then act on objects in the new scene. The instance survives
 * scene loads and is reached through the static Instance field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awoken loader is the one callers reach.
    /// </summary>
    public static SceneLoader Instance;

    /// <summary>
    /// Set by LoadSceneWhenPlayerGetOutAtStationHelper, because that coroutine is started by name
    /// with no arguments and reads its target scene and stop from these fields.
    /// </summary>
    private string sceneName;
    private TrainStops stationStop;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
    }

    public void LoadIntoCameraViewer()
    {
        // Records the spot and the scene being left so LoadSceneReturnFromFight can put the player
        // back there after the Camera scene.
        Game.current.playerPreBattlePosition.SetPosition(PlayerMovement.Instance.transform.position);
        Game.current.enemyLevelOfOrigin = GetCurrentSceneName();

        LoadIntoScene("Camera");
    }

    public void LoadIntoScene(string newSceneName)
    {
        // The order matters: RecordSceneState files the snapshot under currentSceneName, which
        // must still name the outgoing scene, and LoadSceneState then overwrites that name with
        // the target.
        RecordSceneState();
        LoadSceneState(newSceneName);
        SceneManager.LoadScene(newSceneName);
    }

    public IEnumerator LoadIntoSceneAtPosition(string newSceneName, Vector3 newPosition)
    {
        LoadIntoScene(newSceneName);

        // The new scene is not active until a later frame, so this waits until the active scene's
        // name equals the target.
        while (!SceneManager.GetActiveScene().name.Equals(newSceneName))
        {
            yield return new WaitForEndOfFrame();
        }

        // Waits one more frame after the switch before moving the player and recentring the
        // camera.
        yield return new WaitForEndOfFrame();
        PlayerMovement.Instance.transform.position = newPosition;
        Debug.Log("setting player to: " + newPosition);
        CameraFollow.Instance.InstantCenter();
    }

    public IEnumerator LoadIntoLastSave(TrainTypes trainType)
    {
        LoadIntoScene(Game.current.currentSceneName);

        while (!SceneManager.GetActiveScene().name.Equals(Game.current.currentSceneName))
        {
            yield return new WaitForEndOfFrame();
        }

        // Only the first controller whose trainStop equals the saved stop spawns a train; if none
        // match, no train arrives.
        TrainStationController[] stationControllers = FindObjectsOfType<TrainStationController>();

        foreach (TrainStationController controller in stationControllers)
        {
            if (controller.trainStop == Game.current.currentStop)
            {
                controller.nextTrainType = trainType;
                GameObject arrivedTrain = controller.CreateArrivalTrain();
                arrivedTrain.GetComponent<TrainController>().StartCoroutine("PlayerArrives");
                break;
            }
        }
    }

    public IEnumerator LoadInFromDeath()
    {
        LoadIntoScene("World's End Station");

        while (!SceneManager.GetActiveScene().name.Equals("World's End Station"))
        {
            yield return new WaitForEndOfFrame();
        }

        TrainStationController[] stationControllers = FindObjectsOfType<TrainStationController>();

        // Because of the unconditional break, only the first controller found spawns the Death
        // train, with no stop check.
        foreach (TrainStationController controller in stationControllers)
        {
            controller.nextTrainType = TrainTypes.Death;
            GameObject arrivedTrain = controller.CreateArrivalTrain();
            arrivedTrain.GetComponent<TrainController>().StartCoroutine("PlayerArrives");
            break;
        }
    }

    public void LoadSceneWhenPlayerGetOutAtStationHelper(string sceneName, TrainStops stationStop)
    {
        this.sceneName = sceneName;
        this.stationStop = stationStop;
        StartCoroutine("LoadSceneWhenPlayerGetOutAtStation");
    }

    private IEnumerator LoadSceneWhenPlayerGetOutAtStation()
    {
        //Load & Wait for the scene to load
        LoadIntoScene(sceneName);

        while (!SceneManager.GetActiveScene().name.Equals(sceneName))
        {
            yield return new WaitForEndOfFrame();
        }

        Debug.Log("Changed");

        //Tell the DECENDING train to get out - setting up a few things similar to player arrives
        TrainStationController[] stationControllers = FindObjectsOfType<TrainStationController>();

        foreach (TrainStationController controller in stationControllers)
        {
            if (controller.trainStop == stationStop)
            {
                controller.nextTrainType = TrainTypes.Default;
                GameObject arrivedTrain = controller.CreateArrivalTrain();
                // Starts PlayerGetOut rather than PlayerArrives, so the player is set down at once
                // without the riding delay and fade.
                arrivedTrain.GetComponent<TrainController>().StartCoroutine("PlayerGetOut");
                break;
            }
        }
    }

    public IEnumerator LoadSceneReturnFromFight()
    {
        // Returns to the scene stored by LoadIntoCameraViewer and restores the position saved
        // there.
        LoadIntoScene(Game.current.enemyLevelOfOrigin);

        while (!SceneManager.GetActiveScene().name.Equals(Game.current.enemyLevelOfOrigin))
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();
        PlayerMovement.Instance.transform.position = Game.current.playerPreBattlePosition.GetPosition();
        Debug.Log("setting player to: " + Game.current.playerPreBattlePosition.GetPosition());
        CameraFollow.Instance.InstantCenter();
    }

    public void LoadIntoEndOfWorld()
    {
        LoadIntoScene("End Of World");
    }

    public void RecordSceneState()
    {    
        // With no locator, or a locator with no children, nothing is recorded and the stored state
        // for this scene stays as it was.
        if (ParentObjectLocator.Instance != null && ParentObjectLocator.Instance.transform.childCount > 0)
        {
            Debug.Log(ParentObjectLocator.Instance.transform.childCount);
            Debug.Log("Recording state");
            RecurrsiveObjectSerializer(ParentObjectLocator.Instance.transform);

            // Files the working state under the outgoing scene's name before LoadSceneState
            // switches to another entry.
            Game.current.currentSceneStates[Game.current.currentSceneName] = Game.current.currentSceneState;
            Game.current.currentSceneState.PrintSceneStateObjects();
            Debug.Log("BREAK");
            Game.current.currentSceneStates[Game.current.currentSceneName].PrintSceneStateObjects();
        }
        

        
    }

    /// <summary>
    /// Both branches recurse into every child, so serialized objects nested under other serialized
    /// objects are recorded too; each entry is keyed by the GameObject's name.
    /// </summary>
    private void RecurrsiveObjectSerializer(Transform obj)
    {
        //we have found a serializable object
        if(obj.GetComponent<SerializedObject>())
        {
            Game.current.currentSceneState.SetObjectState(obj.name, obj.GetComponent<SerializedObject>().GetState());

            //and then recurrsively go deeper into children checkers... to see if there are any other serialized objects under that one
            foreach(Transform child in obj)
            {
                RecurrsiveObjectSerializer(child);
            }

        }
        else
        {
            foreach (Transform child in obj)
            {
                RecurrsiveObjectSerializer(child);
            }
        }

        
    }

    //Sets our working with scene state in the save file for the game we are loading into
    public void LoadSceneState(string sceneName)
    {
        //Load the state if it exists
        SceneState state;
        // A scene seen before gets its stored state back; a scene never seen gets an empty
        // SceneState, which is registered in the dictionary before it becomes current.
        if(Game.current.currentSceneStates.TryGetValue(sceneName, out state))
        {
            Game.current.currentSceneState = state;
        }
        //Create a new one for this scene if we have no past data to manage it with
        else
        {
            Game.current.currentSceneStates[sceneName] = new SceneState();
            Game.current.currentSceneState = Game.current.currentSceneStates[sceneName];
            Debug.Log("New scene state with name: " + sceneName);
        }

        //Set up the current scene name to work with
        Game.current.currentSceneName = sceneName;

    }

    /// <summary>
    /// Can differ from Game.current.currentSceneName while a load is pending, because
    /// LoadSceneState changes that name before the scene actually switches.
    /// </summary>
    public string GetCurrentSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }
}
