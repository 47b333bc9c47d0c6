/*
 * Tests that a room's SerializedObject states are stored under the scene's name when the player
 * leaves, and applied again when the player returns. It also checks where the player is placed
 * after the camera-viewer trip and after an entrance load. Each test calls RegisterRooms first.
 * Its build lambdas run again on every load and reassign room and crate, so assertions after a
 * Load see the newly built objects.
 */
using UnityEngine;
using Xunit;

public class RoomTests : SceneTest
{
    /// <summary>
    /// Holds whichever world was built last; after loading Attic it is the Attic's world.
    /// </summary>
    World room;
    GameObject crate;

    void RegisterRooms()
    {
        World.NewGame();
        Scene("Cellar", () =>
        {
            room = World.Overworld(Vector3.zero);
            GameObject shelf = World.Obj("Shelf", default(Vector3), room.Locator.transform);
            // The record is keyed by this object's name, "Crate". A first visit expects the world
            // position (2,0,0).
            crate = World.Obj("Crate", new Vector3(2, 0, 0), shelf.transform);
            crate.AddComponent<SerializedObject>();
        });
        // Builds no SerializedObject, so Attic's recorded object map stays empty.
        Scene("Attic", () => room = World.Overworld(new Vector3(5, 5, 0)));
        Scene("Camera", () => World.EnsureLoader());
    }

    [Fact]
    public void ARoomRecordsItsObjectsWhenLeftAndRestoresThemOnReturn()
    {
        RegisterRooms();
        Load("Cellar");
        crate.transform.position = new Vector3(3, 1, 0);
        // Changing both position and initialState lets the return prove that the record was
        // applied, not just rebuilt.
        crate.GetComponent<SerializedObject>().state.initialState = false;

        Load("Attic");
        Assert.Equal("Attic", ActiveScene);
        Assert.Equal(new Vector3(3, 1, 0), Game.current.currentSceneStates["Cellar"].objects["Crate"].GetPosition());

        // The build puts the crate back at (2,0,0); the stored record must override it.
        Load("Cellar");
        Assert.Equal(new Vector3(3, 1, 0), crate.transform.position);
        Assert.False(crate.GetComponent<SerializedObject>().state.initialState);
    }

    [Fact]
    public void ASceneWithNoStoredStateKeepsItsOwnLayoutAndARoomWithoutObjectsRecordsNothing()
    {
        RegisterRooms();
        Load("Attic");
        Assert.Empty(Game.current.currentSceneStates["Attic"].objects);

        Load("Cellar");
        Assert.Equal(new Vector3(2, 0, 0), crate.transform.position);
        Assert.True(crate.GetComponent<SerializedObject>().state.initialState);

        Load("Attic");
        Load("Camera");
        Assert.Empty(Game.current.currentSceneStates["Attic"].objects);
    }

    [Fact]
    public void ThePlayerIsPlacedWhereTheCameraViewerOrAnEntranceSays()
    {
        RegisterRooms();
        Load("Cellar");
        // Set before leaving so the return from the fight can be checked against it.
        room.Player.transform.position = new Vector3(-4, 2, 0);
        SceneLoader.Instance.LoadIntoCameraViewer();
        Step();
        Assert.Equal("Camera", ActiveScene);
        Assert.Equal("Cellar", Game.current.enemyLevelOfOrigin);

        SceneLoader.Instance.StartCoroutine("LoadSceneReturnFromFight");
        Step(3);
        Assert.Equal("Cellar", ActiveScene);
        Assert.Equal(new Vector3(-4, 2, 0), room.Player.transform.position);
        // The camera is expected at the player's x and y with z of -10.
        Assert.Equal(new Vector3(-4, 2, -10), room.Camera.transform.position);

        SceneLoader.Instance.StartCoroutine(SceneLoader.Instance.LoadIntoSceneAtPosition("Attic", new Vector3(7, -1, 0)));
        Step(3);
        Assert.Equal("Attic", ActiveScene);
        Assert.Equal(new Vector3(7, -1, 0), room.Player.transform.position);
    }
}
