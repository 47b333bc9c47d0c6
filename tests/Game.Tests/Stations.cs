/*
 * Builds a station for tests: a GameObject at the given origin, tagged TrainStop and carrying a 4
 * by 4 trigger collider, with a TrainStationController that receives the stop, three train prefabs
 * and locations offset from the origin. Each prefab is a train object with an AudioSource, a
 * TrainController and a child door whose collider starts disabled. TrainAt then finds whichever
 * train the controller has placed under the station.
 */
using UnityEngine;

/// <summary>
/// A train station as the station scenes hold it: the TrainStationController with its three train
/// prefabs (a train with door colliders the player can board by), and a trigger tagged TrainStop.
/// </summary>
public static class Stations
{
    public static TrainStationController Build(TrainStops stop, Vector3 origin)
    {
        // The trains are made under this Prefabs transform rather than under the station, so
        // TrainAt returns null until the controller puts a train at the stop.
        Transform prefabs = World.Prefabs();
        GameObject station = World.Obj("Station " + stop, origin);
        station.tag = "TrainStop";
        BoxCollider2D zone = station.AddComponent<BoxCollider2D>();
        zone.isTrigger = true;
        zone.size = new Vector2(4, 4);
        return World.Add<TrainStationController>(station, s =>
        {
            s.trainStop = stop;
            s.defaultTrainPrefab = Train("Default Train", prefabs);
            s.saveTrainPrefab = Train("Save Train", prefabs);
            s.deathTrainPrefab = Train("Death Train", prefabs);
            // The player is placed one unit below the stop on arrival; TrainTests compares the
            // player's position to this value.
            s.playerArriveLocation = origin + new Vector3(0, -1, 0);
            s.stationStopLocation = origin;
            // Trains start 20 units to the left or right of the stop, so TrainTests can tell which
            // side a train came from by the sign of its x position.
            s.stationLeftStartLocation = origin + new Vector3(-20, 0, 0);
            s.stationRightStartLocation = origin + new Vector3(20, 0, 0);
            s.stationsLeftDirection = TrainDirection.GoingLeftOnEnumList;
            s.stationsRightDirection = TrainDirection.GoingRightOnEnumList;
        });
    }

    static GameObject Train(string name, Transform prefabs)
    {
        GameObject train = World.Obj(name, default(Vector3), prefabs);
        train.AddComponent<AudioSource>();
        World.Add<TrainController>(train, t => t.traindoor = new[] { World.Clip() });
        GameObject door = World.Interactable("Door", new Vector3(0, -0.5f, 0), train.transform);
        // The door collider starts disabled; TrainTests treats it being enabled as the sign that
        // the doors are open.
        door.GetComponent<BoxCollider2D>().enabled = false;
        door.AddComponent<ActionTrainEnter>();
        door.AddComponent<Animator>();
        return train;
    }

    public static TrainController TrainAt(TrainStationController station)
    {
        // This returns null while no TrainController is in the station's hierarchy, and TrainTests
        // polls it that way.
        return station.GetComponentInChildren<TrainController>();
    }
}
