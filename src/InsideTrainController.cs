/*
 * Runs the train ride on a timetable. On start it walks forward from the saved stop and direction
 * and adds up each leg's minutes. It books one arrival event for each unlocked stop it reaches,
 * until the world end time. Each event repeats the same walk on the live stop and direction
 * fields, then announces the stop and opens the doors for stopTime seconds. The two walks must
 * step the same way, because arrival times come from the first walk and stop names from the
 * second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InsideTrainController : MonoBehaviour {
    public static InsideTrainController Instance;

    public static float stopTime = 5f;

    public TrainStops currentStop;
    public TrainDirection currentTrainDirection;

    public int initialMinute;

    public Animator trainAnimator;
    public Camera camera;
    public DialogueText Dialogue;
    public GameObject DialogueBox;

    AudioSource audio;

    public AudioClip[] traindoor;

    // Use this for initialization
    void Awake () {
        // Awake copies the saved stop, direction and minute before any Start runs, so the schedule
        // built in Start begins from the saved position.
        Instance = this;
        currentStop = Game.current.currentStop;
        currentTrainDirection = Game.current.currentTrainDirection;
        initialMinute = Game.current.recentTimeForGame;
    }

    void Start()
    {
        audio = GetComponent<AudioSource>();
        int timeHours = initialMinute / 60;
        int timeMinutes = initialMinute % 60;

        // Create events for when train will arrive in a train stop
        TrainStops stopPointer = currentStop;
        TrainDirection trainDirectionPointer = currentTrainDirection;
        // The end check runs before each leg is added, so the last arrival booked can fall at or
        // past worldEndTimeHour*60 + worldEndTimeMinute.
        while (timeHours * 60 + timeMinutes < TimedEventController.worldEndTimeHour * 60 + TimedEventController.worldEndTimeMinute)
        {
            int waitOutTime = 0;
            // The walk steps one stop at a time and ends only when it lands on an unlocked stop;
            // locked stops are passed through but still add their minutes.
            while (true)
            {
                if (trainDirectionPointer == TrainDirection.GoingLeftOnEnumList)
                {
                    if (Game.current.unlockedStops.Contains(stopPointer - 1))
                    {
                        Debug.Log((stopPointer - 1) + " was valid");
                        // The minutes added are those of the stop being left, so TrainStopsTimes
                        // needs an entry for every stop value the walk reaches, the markers
                        // included.
                        waitOutTime += TrainStationController.TrainStopsTimes[(int)stopPointer];
                        stopPointer -= 1;
                        break;
                    }else
                    {
                        waitOutTime += TrainStationController.TrainStopsTimes[(int)stopPointer];
                        // FirstStopMarker is the left turnaround: the direction flips and the walk
                        // steps back right without stopping there.
                        if (stopPointer == TrainStops.FirstStopMarker)
                        {
                            trainDirectionPointer = TrainDirection.GoingRightOnEnumList;
                            stopPointer+=1;
                        }else
                        {
                            stopPointer-=1;
                        }
                    }
                }
                else
                {
                    if (Game.current.unlockedStops.Contains(stopPointer + 1))
                    {
                        Debug.Log((stopPointer + 1) + " was valid");
                        waitOutTime += TrainStationController.TrainStopsTimes[(int)stopPointer];
                        stopPointer += 1;
                        break;
                    }
                    else
                    {
                        waitOutTime += TrainStationController.TrainStopsTimes[(int)stopPointer];
                        // FinalStopMarker is the mirror case and flips the walk to the left.
                        if (stopPointer == TrainStops.FinalStopMarker)
                        {
                            trainDirectionPointer = TrainDirection.GoingLeftOnEnumList;
                            stopPointer -= 1;
                        }else
                        {
                            stopPointer += 1;
                        }
                    }
                }
            }
            Debug.Log("Made at: " + stopPointer + ", " + trainDirectionPointer + ", " + waitOutTime);
            // Example: at 10:05 with a 70-minute leg, minutes become 75, then hours 11 and minutes
            // 15, so the event is booked at 11:15.
            timeMinutes += waitOutTime;
            timeHours += Mathf.FloorToInt(timeMinutes / 60);
            timeMinutes = timeMinutes % 60;
            TimedEventController.Instance.CreateEvent(timeHours, timeMinutes, ArriveAtNextTrainStopHelper);
        }
    }

    public void ArriveAtNextTrainStopHelper()
    {
        StartCoroutine("ArriveAtNextTrainStop");
    }

    IEnumerator ArriveAtNextTrainStop()
    {
        // This is the same walk as in Start but on the live fields, so each fired event moves
        // currentStop and currentTrainDirection by exactly one leg; changing one walk without the
        // other makes a booked time announce a different stop.
        while(true)
        {
            if (currentTrainDirection == TrainDirection.GoingLeftOnEnumList)
            {
                if (Game.current.unlockedStops.Contains(currentStop - 1))
                {
                    currentStop -= 1;
                    break;
                }
                else
                {
                    if (currentStop == TrainStops.FirstStopMarker)
                    {
                        currentTrainDirection = TrainDirection.GoingRightOnEnumList;
                        currentStop += 1;
                    }else
                    {
                        currentStop -= 1;
                    }
                }
            }
            else
            {
                if (Game.current.unlockedStops.Contains(currentStop + 1))
                {
                    currentStop += 1;
                    break;
                }else
                {
                    if (currentStop == TrainStops.FinalStopMarker)
                    {
                        currentTrainDirection = TrainDirection.GoingLeftOnEnumList;
                        currentStop -= 1;
                    }else
                    {
                        currentStop += 1;
                    }
                }
            }
        }
        
        Dialogue.DisplayInsideTrainText("* You've arrived at the " + currentStop +" Train Stop", DialogueBox);
        // The camera shake is off while the train is stopped and comes back on after the doors
        // close.
        camera.GetComponent<ScreenShake>().enabled = false;
        OpenDoors();
        yield return new WaitForSeconds(stopTime);
        CloseDoors();
        camera.GetComponent<ScreenShake>().enabled = true;
    }

    void OpenDoors()
    {
        // Every BoxCollider2D on this object is turned on here, and CloseDoors turns the same set
        // off, so their enabled state tracks whether the doors are open.
        foreach(BoxCollider2D box in GetComponents<BoxCollider2D>())
        {
            box.enabled = true;
        }

        // Random.Range with int bounds excludes the maximum, so any clip in traindoor can play;
        // the array must not be empty.
        audio.clip = traindoor[Random.Range(0, traindoor.Length)];
        audio.volume = 1;
        audio.Play();
        trainAnimator.SetBool("Stopped", true);
    }

    void CloseDoors()
    {
        foreach (BoxCollider2D box in GetComponents<BoxCollider2D>())
        {
            box.enabled = false;
        }
        audio.clip = traindoor[Random.Range(0, traindoor.Length)];
        audio.volume = 1;
        audio.Play();
        trainAnimator.SetBool("Stopped", false);
    }
}
