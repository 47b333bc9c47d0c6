/*
 * Tests the main menu's new-game, save and continue flows against files under dataPath.
 * RegisterMainMenu builds the menu's screens, name field and a SceneLoader inside a builder for
 * the "Main Menu" scene, then loads that scene and steps once. The tests then drive the menu
 * through the MainMenu fields the builder sets. Restart clears the engine, the static game list
 * and the current game but leaves the disk alone, so a test can save, restart and check what a
 * later run reads back. Photos are expected in the game's photo folder until a save moves them to
 * the same folder name with S appended.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuAndSaveTests : SceneTest
{
    /// <summary>
    /// Assigned by the scene builder when Main Menu loads, so it is null until RegisterMainMenu has
    /// run.
    /// </summary>
    MainMenu menu;

    void RegisterMainMenu()
    {
        Scene("Main Menu", () =>
        {
            menu = new GameObject("Main Menu").AddComponent<MainMenu>();
            menu.MainMenuScreen = new GameObject("MainMenuScreen");
            menu.NameScreen = new GameObject("NameScreen");
            menu.nameField = World.Obj("NameField", default(Vector3), menu.NameScreen.transform).AddComponent<InputField>();
            // Only the main screen starts active; the tests check activeSelf to see which screen
            // Name, Continue and Cancel switch to.
            menu.NameScreen.SetActive(false);
            menu.ContinueScreen = new GameObject("ContinueScreen");
            menu.ContinueScreen.SetActive(false);
            new GameObject("SceneLoader").AddComponent<SceneLoader>();
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main Menu");
        // One step lets the loaded scene run before the test drives the menu.
        Step();
    }

    /// <summary>A new run of the program: nothing in memory, only what is on disk.</summary>
    void Restart()
    {
        Engine.Reset();
        SaveLoad.savedGames = new System.Collections.Generic.List<Game>();
        Game.current = null;
    }

    [Fact]
    public void NewGameWithANameStartsTheIntro()
    {
        RegisterMainMenu();
        menu.Name();
        Assert.True(menu.NameScreen.activeSelf);
        Assert.False(menu.MainMenuScreen.activeSelf);

        // With the name field still empty, NewGame makes no game and the Main Menu scene stays
        // loaded.
        menu.NewGame();
        Step();
        Assert.Null(Game.current);
        Assert.Equal("Main Menu", ActiveScene);

        menu.nameField.text = "Aria";
        menu.NewGame();
        Step();

        Assert.Equal("Aria", Game.current.name);
        // The new game becomes Game.current and is appended as the last saved entry.
        Assert.Same(Game.current, SaveLoad.savedGames[SaveLoad.savedGames.Count - 1]);
        Assert.True(Directory.Exists(dataPath + "/" + Game.current.photoDirectoryName));
        // Both the working photo folder and its S sibling exist right after a new game.
        Assert.True(Directory.Exists(dataPath + "/" + Game.current.photoDirectoryName + "S"));
        Assert.Equal("Intro", ActiveScene);
    }

    [Fact]
    public void SaveWritesTheGamesAndMovesNewPhotosAndANewRunReadsThemBack()
    {
        Game game = World.NewGame("Aria");
        game.level = 3;
        game.currentStop = TrainStops.SnowVillage;
        game.currentSceneName = "Snow Village";
        game.questItems.Add(new QuestItem(questItemTypes.YoukaiCamera));
        game.currentSceneStates["Forest"] = new SceneState();
        game.currentSceneStates["Forest"].SetObjectState("Chest", new ObjectState(new Vector3(1, 2, 0), false, true));
        string photos = dataPath + "/" + game.photoDirectoryName;
        File.WriteAllText(photos + "/1_Forest.png", "photo");

        // Save writes savedGames.hymn and moves each photo from the working folder into the S
        // folder, as the next asserts show.
        SaveLoad.Save();

        Assert.True(File.Exists(dataPath + "/savedGames.hymn"));
        Assert.False(File.Exists(photos + "/1_Forest.png"));
        Assert.True(File.Exists(photos + "S/1_Forest.png"));

        Restart();
        // Restart left the list empty, so loading Main Menu again is what brings the saved games
        // back from disk.
        RegisterMainMenu();

        Game loaded = Assert.Single(SaveLoad.savedGames);
        Assert.Equal("Aria", loaded.name);
        Assert.Equal(3, loaded.level);
        Assert.Equal(TrainStops.SnowVillage, loaded.currentStop);
        Assert.Equal(questItemTypes.YoukaiCamera, Assert.Single(loaded.questItems).type);
        ObjectState chest = loaded.currentSceneStates["Forest"].objects["Chest"];
        Assert.Equal(new Vector3(1, 2, 0), chest.GetPosition());
        // The chest's position and its third constructor argument, read back as secondaryState,
        // survive the round trip.
        Assert.True(chest.secondaryState);
    }

    [Fact]
    public void WithoutASaveFileTheContinueScreenListsNothing()
    {
        RegisterMainMenu();
        menu.Continue();
        Step();
        Assert.True(menu.ContinueScreen.activeSelf);
        Assert.Empty(GUILayout.Buttons);
        menu.Cancel();
        Assert.True(menu.MainMenuScreen.activeSelf);
    }

    [Fact]
    public void ContinueBringsThePlayerInOnASaveTrainAtTheSavedStop()
    {
        Game game = World.NewGame("Aria");
        game.currentSceneName = "Forest";
        game.currentStop = TrainStops.ForestNorth;
        game.recentTimeForGame = 600;
        SaveLoad.Save();
        // The photo is placed only in the S folder, so the later assert shows Continue brings it
        // back into the working folder.
        File.WriteAllText(dataPath + "/" + game.photoDirectoryName + "S/1_Forest.png", "photo");

        Restart();
        World forest = null;
        TrainStationController south = null, north = null;
        Scene("Forest", () =>
        {
            forest = World.Overworld(new Vector3(0, 5, 0), clock: true);
            south = Stations.Build(TrainStops.ForestSouth, new Vector3(0, -10, 0));
            north = Stations.Build(TrainStops.ForestNorth, new Vector3(0, 10, 0));
        });
        RegisterMainMenu();
        menu.Continue();
        Step();
        // Each saved game gets one button labelled with its name and level; a new game is level 1.
        Assert.Equal(new[] { "Aria - Level: 1" }, GUILayout.Buttons);

        GUILayout.Click("Aria - Level: 1");
        Step(2);

        Assert.Equal("Aria", Game.current.name);
        Assert.True(File.Exists(dataPath + "/" + Game.current.photoDirectoryName + "/1_Forest.png"));
        Assert.Equal("Forest", ActiveScene);
        // The player arrives at the saved stop, ForestNorth, on a save train, and no train stands
        // at the south station.
        Assert.Null(Stations.TrainAt(south));
        TrainController train = Stations.TrainAt(north);
        Assert.Equal(TrainTypes.Save, train.trainType);
        Assert.False(forest.Player.activeSelf);

        // The player stays hidden until the train arrives and then appears at the station's
        // arrival point; after that the train leaves.
        StepUntil(() => forest.Player.activeSelf);
        Assert.Equal(north.playerArriveLocation, forest.Player.transform.position);
        StepUntil(() => Stations.TrainAt(north) == null);
    }
}
