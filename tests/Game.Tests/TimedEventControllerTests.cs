/*
 * Checks TimedEventController with one timetable. CreateEvent takes an hour and a minute, while
 * RemoveEvent and CheckEvents take minutes since midnight, so 7:15 is 435.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TimedEventControllerTests : SceneTest
{
    [Fact]
    public void EventsFireOnceInTimeOrderAndRemovedOnesDoNot()
    {
        TimedEventController timetable = new GameObject("Timetable").AddComponent<TimedEventController>();
        List<string> fired = new List<string>();
        // The delegate is held in a variable so that the same instance can be passed to
        // RemoveEvent at 9 * 60 = 540, which leaves the other 9:00 event in place.
        EventDelegate cancelled = () => fired.Add("cancelled");
        timetable.CreateEvent(8, 30, () => fired.Add("8:30"));
        timetable.CreateEvent(7, 15, () => fired.Add("7:15 a"));
        timetable.CreateEvent(7, 15, () => fired.Add("7:15 b"));
        timetable.CreateEvent(9, 0, cancelled);
        timetable.CreateEvent(9, 0, () => fired.Add("9:00"));
        timetable.RemoveEvent(9 * 60, cancelled);

        // 434.5 is still before 435, so nothing is due yet.
        timetable.CheckEvents(7 * 60 + 14.5f);
        Assert.Empty(fired);

        timetable.CheckEvents(7 * 60 + 15);
        // Both 7:15 events fire in the order they were created at 435, and the check at 460 fires
        // nothing new, so each event fires only once.
        timetable.CheckEvents(7 * 60 + 40);
        Assert.Equal(new[] { "7:15 a", "7:15 b" }, fired);

        // 545 covers 8:30 (510) and 9:00 (540), and the removed event stays silent.
        timetable.CheckEvents(9 * 60 + 5);
        timetable.CheckEvents(23 * 60);
        Assert.Equal(new[] { "7:15 a", "7:15 b", "8:30", "9:00" }, fired);

        // Events created after the pointer has passed their place or reached the end still fire.
        timetable.CreateEvent(23, 50, () => fired.Add("23:50"));
        // 1390 is before 23:50 (1430), so nothing fires. The 23:20 event added next falls at 1400,
        // fires at the check at 1410, and 23:50 fires at 1435.
        timetable.CheckEvents(23 * 60 + 10);
        timetable.CreateEvent(23, 20, () => fired.Add("23:20"));
        timetable.CheckEvents(23 * 60 + 30);
        timetable.CheckEvents(23 * 60 + 55);
        Assert.Equal(new[] { "7:15 a", "7:15 b", "8:30", "9:00", "23:20", "23:50" }, fired);
    }
}
