/*
 * Schedules trains for one station across the in-game day and spawns them. Start walks from the
 * starting time in steps of trainMinuteDelay up to midnight. It registers each slot the shared
 * clock has not yet passed with TimedEventController, alternating CreateLeftTrain and
 * CreateRightTrain. Each spawn picks a prefab from nextTrainType, gives the TrainController its
 * station, stop and exit points, then resets the type to Default and recomputes the next train
 * time. CreateArrivalTrain builds a train the same way and returns it to its caller.
 */
using UnityEngine;

/// <summary>
///  This manages the spawns of trains depending on what the arrivals should be
/// </summary>
public class TrainStationController : MonoBehaviour
{
    #region Train Routes & Stops & Levels
    public static int[] TrainStopsTimes = new int[] {0, 15, 5, 5, 5, 5, 0};
    #endregion

    #region Train Prefabs
    // Assign each train type to a tarin prefab in the inspector
    public GameObject defaultTrainPrefab;
    public GameObject saveTrainPrefab;
    public GameObject deathTrainPrefab;
    #endregion

    #region Next Train
    /// <summary>
    /// Chooses the prefab for the next spawn and is passed on to that train. Every spawn sets it
    /// back to Default, so a Save or Death value lasts for one train only.
    /// </summary>
    public TrainTypes nextTrainType = TrainTypes.Default;
    /// <summary>
    /// Start treats 0:00 as not yet set and fills it with the first slot it registers. Each timed
    /// spawn rewrites it.
    /// </summary>
    public int nextTrainHour;
    public int nextTrainMinute;
    #endregion

    #region Train Movement
    #region Trains Leaving Location
    public Vector3 playerArriveLocation;
    public Vector3 stationStopLocation;
    #region Left Train Location and Parameters
    public Vector3 stationLeftStartLocation;
    public TrainDirection stationsLeftDirection;
    #endregion
    #region Right Train Location and Parameters
    public Vector3 stationRightStartLocation;
    public TrainDirection stationsRightDirection;
    #endregion
    #endregion
    #endregion

    #region Train Clock
    public int trainStartingHour = 7;
    public int trainStartingMinute = 15;
    public int trainMinuteDelay = 15;
    /// <summary>
    /// When false, the slot at the starting time comes from the right, and the sides then alternate
    /// for every slot.
    /// </summary>
    public bool trainStartingArrivalLocationLeft = false;
    public TrainStops trainStop;
    #endregion

    // Start is called before the first frame update
    void Start()
    {
        int curHour = trainStartingHour;
        int curMinute = trainStartingMinute;
        bool curArrivalSideIsLeft = trainStartingArrivalLocationLeft;

        //1440 == 24 * 60 
        while (curHour * 60 + curMinute < 1440) {
            // Slots earlier than the clock's current minute are skipped but still flip the side,
            // so the left/right pattern is fixed by the starting time, not by when the scene
            // loads. The loop only ends once a slot reaches minute 1440, so trainMinuteDelay must
            // be positive.
            if (curHour * 60 + curMinute >= Mathf.FloorToInt(AnalogClock.Instance.curMinute)) {
                if (curArrivalSideIsLeft) TimedEventController.Instance.CreateEvent(curHour, curMinute, CreateLeftTrain);
                else TimedEventController.Instance.CreateEvent(curHour, curMinute, CreateRightTrain);

                if (nextTrainHour == 0 && nextTrainMinute == 0) {
                    nextTrainHour = curHour;
                    nextTrainMinute = curMinute;
                }
            }
            // Carries minutes into hours: at 7:45 with a 15 minute delay, curMinute becomes 60,
            // curHour becomes 8 and curMinute becomes 0.
            curMinute += trainMinuteDelay;
            curHour += Mathf.FloorToInt(curMinute / 60);
            curMinute %= 60;

            // Inverts the arrival train location
            curArrivalSideIsLeft = !curArrivalSideIsLeft;
        }
    }

    /// <summary>
    /// Timed callback for a slot whose train enters from the left. The train is sent out toward the
    /// right start location in the right direction.
    /// </summary>
    public void CreateLeftTrain() {
        // Don't let the levels start till the trains have started and the intro has played
        if (!Game.current.triggerWorldsEndIntro) {
            // Before the intro flag is set, the slot passes with nothing spawned and the
            // next-train fields stay as they were.
            return;
        }
        GameObject train;
        // Apply the proper prefab for the train type
        switch (nextTrainType) {
            case TrainTypes.Default:
                train = Instantiate(defaultTrainPrefab, stationLeftStartLocation, Quaternion.identity);
                break;
            case TrainTypes.Save:
                train = Instantiate(saveTrainPrefab, stationLeftStartLocation, Quaternion.identity);
                break;
            case TrainTypes.Death:
                train = Instantiate(deathTrainPrefab, stationLeftStartLocation, Quaternion.identity);
                break;
            default:
                train = Instantiate(defaultTrainPrefab, stationLeftStartLocation, Quaternion.identity);
                break;
        }

        train.transform.SetParent(transform);

        train.GetComponent<TrainController>().linkedStationController = this;
        train.GetComponent<TrainController>().arriveLocation = stationStopLocation;
        train.GetComponent<TrainController>().trainType = nextTrainType;
        nextTrainType = TrainTypes.Default;
        // Next time is the clock's current minute plus the delay, wrapped to one day. At minute
        // 1435 (23:55) with a delay of 15 that gives 1450, so the hour is 24 % 24 = 0 and the
        // minute is 10.
        nextTrainHour = ((int)AnalogClock.Instance.curMinute + trainMinuteDelay) / 60 % 24;
        nextTrainMinute = ((int)AnalogClock.Instance.curMinute + trainMinuteDelay) % 60;

        train.GetComponent<TrainController>().departLocation = stationRightStartLocation;
        train.GetComponent<TrainController>().trainDirection = stationsRightDirection;

        train.GetComponent<TrainController>().TrainArriveHelper();

    }

    /// <summary>
    /// Mirror of CreateLeftTrain: the train enters at the right start location and leaves by the
    /// left start location and direction.
    /// </summary>
    public void CreateRightTrain() {
        // Don't let the levels start till the trains have started and the intro has played
        if (!Game.current.triggerWorldsEndIntro) {
            return;
        }
        GameObject train;
        // Apply the propre prefab for the train type
        switch (nextTrainType) {
            case TrainTypes.Default:
                train = Instantiate(defaultTrainPrefab, stationRightStartLocation, Quaternion.identity);
                break;
            case TrainTypes.Save:
                train = Instantiate(saveTrainPrefab, stationRightStartLocation, Quaternion.identity);
                break;
            case TrainTypes.Death:
                train = Instantiate(deathTrainPrefab, stationRightStartLocation, Quaternion.identity);
                break;
            default:
                train = Instantiate(defaultTrainPrefab, stationRightStartLocation, Quaternion.identity);
                break;
        }
        train.transform.SetParent(transform);

        train.GetComponent<TrainController>().linkedStationController = this;
        train.GetComponent<TrainController>().arriveLocation = stationStopLocation;
        train.GetComponent<TrainController>().trainType = nextTrainType;
        nextTrainType = TrainTypes.Default;
        nextTrainHour = ((int)AnalogClock.Instance.curMinute + trainMinuteDelay) / 60 % 24;
        nextTrainMinute = ((int)AnalogClock.Instance.curMinute + trainMinuteDelay) % 60;

        train.GetComponent<TrainController>().departLocation = stationLeftStartLocation;
        train.GetComponent<TrainController>().trainDirection = stationsLeftDirection;

        train.GetComponent<TrainController>().TrainArriveHelper();

    }
    /// <summary>
    /// Create the arrival train in the station when the player completes a level
    /// </summary>
    /// <returns></returns>
    public GameObject CreateArrivalTrain() {
        // Starts at the right start location whatever the intro flag. It sets no direction, leaves
        // the next-train time alone and starts no movement, handing the object to the caller.
        GameObject train;
        // Apply the proper prefab for the train type
        switch (nextTrainType)
        {
            case TrainTypes.Default:
                train = Instantiate(defaultTrainPrefab, stationRightStartLocation, Quaternion.identity);
                break;
            case TrainTypes.Save:
                train = Instantiate(saveTrainPrefab, stationRightStartLocation, Quaternion.identity);
                break;
            case TrainTypes.Death:
                train = Instantiate(deathTrainPrefab, stationRightStartLocation, Quaternion.identity);
                break;
            default:
                train = Instantiate(defaultTrainPrefab, stationRightStartLocation, Quaternion.identity);
                break;
        }
        train.transform.SetParent(transform);

        train.GetComponent<TrainController>().linkedStationController = this;
        train.GetComponent<TrainController>().arriveLocation = stationStopLocation;
        train.GetComponent<TrainController>().trainType = nextTrainType;
        // The type is consumed here as well, so a pending Save or Death type goes to this arrival
        // train rather than to the next timed one.
        nextTrainType = TrainTypes.Default;

        train.GetComponent<TrainController>().departLocation = stationLeftStartLocation;
        return train;

    }
}
