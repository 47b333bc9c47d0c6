using UnityEngine;

// https://www.geeksforgeeks.org/data-structures/linked-list/
// A super simple linked list node
[System.Serializable]
public class TimedEventListNode
{
    /// <summary>
    /// Sorted singly linked list of timed callbacks; each node holds every delegate due at its
    /// minute.
    /// </summary>
    public int eventTimeInMinutes { get; private set; } //Should only ever  get set in the constructor
    public TimedEventListNode next { get; private set; } //Should only get set here, in CreateEvent and in CheckEvents
    EventDelegate timedEvents;

    public TimedEventListNode()
    {
        eventTimeInMinutes = 0;
        next = null;
    }

    public TimedEventListNode(int eventTimeHours, int eventTimeMinutes, EventDelegate timedEvents, TimedEventListNode next)
    {
        // Hours and minutes fold into total minutes, so 13:05 becomes 785.
        this.eventTimeInMinutes = eventTimeHours * 60 + eventTimeMinutes;
        this.timedEvents += timedEvents;
        this.next = next;
    }

    public void AssignNextNode(TimedEventListNode next)
    {
        this.next = next;
    }

    public void AddToEventDelegate(EventDelegate functionsToAdd)
    {
        timedEvents += functionsToAdd;
    }

    public void RemoveFromEventDelegate(EventDelegate functionsToRemove)
    {
        Debug.Log("Removing events from node: " + eventTimeInMinutes);
        timedEvents -= functionsToRemove;
    }

    public void CallTimedEvents()
    {
        if (timedEvents != null)
        {
            timedEvents();
        }
    }
}

//Mimics a linked list: head -> [t, f1] -> [t, f2] -> ...
//Head has a time of -1, before any event
//t is the time of the event, where the total time is in minutes
//Each node is given a list of events to call
//When a node is called, run through the list of events (in order of insertion)
public class TimedEventController : MonoBehaviour
{
    public static TimedEventController Instance;

    public static readonly int worldEndTimeHour = 24;
    public static readonly int worldEndTimeMinute = 00;

    public TimedEventListNode timedEventNodeHead;
    TimedEventListNode currentEventNode;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
        // The head has time -1, so it is always due on the first check and no real event ever
        // matches it.
        timedEventNodeHead = new TimedEventListNode(0, -1, null, null);
        currentEventNode = timedEventNodeHead;
    }

    public void CheckEvents(float curMinute)
    {
        bool next = true;
        // Runs every node whose time has passed, so a large clock jump fires several nodes in one
        // call; each node fires once, since a fired node leaves the list and the pointer only
        // moves forward.
        while (next)
        {
            next = false;
            if (currentEventNode != null)
            {
                // Process head first
                if (currentEventNode.eventTimeInMinutes <= curMinute)
                {
                    currentEventNode.CallTimedEvents();
                    timedEventNodeHead.AssignNextNode(currentEventNode.next);
                    currentEventNode = currentEventNode.next;
                    next = true;
                }
            }
        }
    }

    public void CreateEvent(int newEventTimeHours, int newEventTimeMinutes, EventDelegate functionsToAdd)
    {
        int newEventTimeTotalMinutes = newEventTimeHours * 60 + newEventTimeMinutes;
        TimedEventListNode assumedLocation = FindAssumedLocationOfNode(newEventTimeTotalMinutes);
        // A matching minute merges into the existing node instead of adding a duplicate.
        if (assumedLocation.eventTimeInMinutes == newEventTimeTotalMinutes)
        {
            Debug.Log("Adding to existing node at time(m): " + assumedLocation.eventTimeInMinutes);
            //If this node exists, add the functions to the existing node
            assumedLocation.AddToEventDelegate(functionsToAdd);
        }
        else
        {
            TimedEventListNode newNode = new TimedEventListNode(newEventTimeHours, newEventTimeMinutes, functionsToAdd, assumedLocation.next);
            assumedLocation.AssignNextNode(newNode);
            // Once the head has fired, the pointer is the head's next node, so a node linked in
            // front of it becomes the next one due.
            if (assumedLocation == timedEventNodeHead && currentEventNode != timedEventNodeHead)
            {
                currentEventNode = newNode;
            }
        }
    }

    public void RemoveEvent(int eventTime, EventDelegate functionsToRemove)
    {
        // eventTime is total minutes here, unlike the hour and minute pair CreateEvent takes.
        TimedEventListNode assignedLocation = FindAssumedLocationOfNode(eventTime);
        if (assignedLocation.eventTimeInMinutes == eventTime)
        {
            assignedLocation.RemoveFromEventDelegate(functionsToRemove);
        }
    }

    /// <summary>
    /// Returns the node at that exact minute, or the last node before it, which is where a new node
    /// gets linked in.
    /// </summary>
    TimedEventListNode FindAssumedLocationOfNode(int eventTimeTotalMinutes)
    {
        TimedEventListNode n = timedEventNodeHead;
        while (n.next != null)
        {
            if (n.next.eventTimeInMinutes == eventTimeTotalMinutes)
            {
                return n.next;
            }
            // If no closer node exists in next direction, then just return this node. If there exists a closer node, wait for that node to have next be null.
            else if (n.next.eventTimeInMinutes > eventTimeTotalMinutes)
            {
                return n;
            }
            n = n.next;
        }
        return n;
    }
}
