using UnityEngine;

/// <summary>
/// The clock on screen: minutes since midnight, advancing while the scene runs. Each frame it lets
/// the timetable fire what is due, and at midnight it ends the world.
/// </summary>
public class AnalogClock : MonoBehaviour
{
    public static AnalogClock Instance;

    public float curMinute;

    // Game minutes that pass in one real second.
    private const float minutesPerSecond = 0.5f;
    private bool worldEnded;

    void Awake()
    {
        Instance = this;
        curMinute = Game.current.recentTimeForGame;
    }

    void Update()
    {
        float endOfWorld = TimedEventController.worldEndTimeHour * 60 + TimedEventController.worldEndTimeMinute;
        curMinute = Mathf.Min(curMinute + Time.deltaTime * minutesPerSecond, endOfWorld);

        if (TimedEventController.Instance != null)
        {
            TimedEventController.Instance.CheckEvents(curMinute);
        }

        if (curMinute >= endOfWorld && !worldEnded)
        {
            worldEnded = true;
            SceneLoader.Instance.LoadIntoEndOfWorld();
        }
    }
}
