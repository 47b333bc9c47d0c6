/*
 * Drives the train system through scenes and checks it against the game clock: the station
 * timetable, boarding, riding, stops skipped because they are locked, save and death trains, and
 * stop discovery. StationScene builds a station at the origin with Stations.Build, and
 * InsideTrainScene builds the train interior with an InsideTrainController on its doors. The
 * builders fill w, station, inside and worldsEnd when their scene loads. Tests advance frames with
 * StepUntil and its frame limits, then check w.Clock.curMinute, the door colliders and the active
 * scene.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TrainTests : SceneTest
{
    World w;
    TrainStationController station;
    InsideTrainController inside;
    WorldsEndCutSceneController worldsEnd;

    /// <summary>
    /// extra runs after the station is built, so it can refer to station; fromLeft chooses the side
    /// the first train arrives from.
    /// </summary>
    void StationScene(string scene, TrainStops stop, Vector3 playerAt, System.Action extra = null, bool fromLeft = false)
    {
        Scene(scene, () =>
        {
            w = World.Overworld(playerAt, clock: true);
            station = Stations.Build(stop, Vector3.zero);
            station.trainStartingArrivalLocationLeft = fromLeft;
            if (extra != null)
                extra();
        });
    }

    void InsideTrainScene()
    {
        Scene("Inside Train", () =>
        {
            w = World.Overworld(Vector3.zero, clock: true);
            GameObject doors = World.Interactable("Doors", new Vector3(0, 0.8f, 0));
            // The door collider starts disabled, and the tests read it being enabled as the doors
            // being open at a stop.
            doors.GetComponent<BoxCollider2D>().enabled = false;
            doors.AddComponent<ActionTrainExit>();
            doors.AddComponent<AudioSource>();
            GameObject view = World.Obj("Train View");
            view.AddComponent<Camera>();
            view.AddComponent<ScreenShake>();
            Animator train = World.Obj("Train").AddComponent<Animator>();
            inside = World.Add<InsideTrainController>(doors, c =>
            {
                c.trainAnimator = train;
                c.camera = view.GetComponent<Camera>();
                c.Dialogue = w.Dialogue;
                c.DialogueBox = w.DialogueBox;
                c.traindoor = new[] { World.Clip() };
            });
        });
    }

    void WorldsEndScene()
    {
        // The player stands at (5, 5) and Soph at 5.8, so facing right with input_x = 1 reaches
        // her.
        StationScene("World's End Station", TrainStops.WorldsEnd, new Vector3(5, 5, 0), () =>
        {
            GameObject soph = World.Interactable("Soph", new Vector3(5.8f, 5, 0));
            soph.AddComponent<ActionSoph>();
            worldsEnd = World.Add<WorldsEndCutSceneController>(World.Obj("Cutscene"), c =>
            {
                c.clock = w.Clock.gameObject;
                c.dialogueBox = w.DialogueBox;
                c.soph = soph;
            });
        });
    }

    BoxCollider2D Door(TrainController train)
    {
        // This takes the first BoxCollider2D in the train's hierarchy, which for trains made by
        // Stations.Train is expected to be the door.
        return train.GetComponentInChildren<BoxCollider2D>();
    }

    string Signboard()
    {
        // The timetable stands 0.8 to the right of the player, so the player faces right before
        // pressing Z.
        w.PlayerAnim.SetFloat("input_x", 1);
        Press(KeyCode.Z);
        return ReadAll(w)[0];
    }

    [Fact]
    public void TrainsComeOnTheTimetableOpenTheirDoorsAndLeaveFiveMinutesLater()
    {
        Game game = World.NewGame();
        game.triggerWorldsEndIntro = true;
        // The game starts at 7:14 (434 minutes), one minute before the 7:15 slot the signboard
        // announces.
        game.recentTimeForGame = 7 * 60 + 14;
        StationScene("Forest", TrainStops.ForestSouth, new Vector3(3, -2, 0), () =>
            World.Add<ActionTrainSignboard>(World.Interactable("Timetable", new Vector3(3.8f, -2, 0)), a => a.tsc = station));
        Load("Forest");
        Assert.Equal("* The next train will arrive at 7:15", Signboard());

        StepUntil(() => Stations.TrainAt(station) != null, 180);
        TrainController first = Stations.TrainAt(station);
        Assert.True(w.Clock.curMinute >= 7 * 60 + 15);
        // fromLeft is false, so the first train appears on the right, starting 20 units from the
        // stop.
        Assert.True(first.transform.position.x > 0);
        Assert.False(Door(first).enabled);

        StepUntil(() => Door(first).enabled, 300);
        Assert.Equal(station.stationStopLocation, first.transform.position);
        Assert.True(first.GetComponentInChildren<Animator>().GetBool("Stopped"));
        // While the 7:15 train is standing at the stop, the signboard already announces the 7:30
        // slot.
        Assert.Equal("* The next train will arrive at 7:30", Signboard());

        StepUntil(() => !Door(first).enabled, 1200);
        // The doors close within 7:20, five minutes after the 7:15 arrival.
        Assert.True(w.Clock.curMinute >= 7 * 60 + 20 && w.Clock.curMinute < 7 * 60 + 21);
        Assert.False(first.GetComponentInChildren<Animator>().GetBool("Stopped"));
        StepUntil(() => first == null, 600);

        StepUntil(() => Stations.TrainAt(station) != null, 1800);
        // The next train appears on the left side.
        Assert.True(Stations.TrainAt(station).transform.position.x < 0);
    }

    [Fact]
    public void NoTrainsComeBeforeSophsIntroductionAndOnlyLaterSlotsAreScheduled()
    {
        // The game starts at 11:59, so the next slot is 12:00. triggerWorldsEndIntro is false,
        // however, and no train appears even once the clock is past noon.
        World.NewGame().recentTimeForGame = 12 * 60 - 1;
        StationScene("Forest", TrainStops.ForestSouth, Vector3.zero);
        Load("Forest");
        Assert.Equal(12, station.nextTrainHour);
        Assert.Equal(0, station.nextTrainMinute);

        Seconds(6);
        Assert.True(w.Clock.curMinute > 12 * 60);
        Assert.Null(Stations.TrainAt(station));
    }

    [Fact]
    public void AtMidnightTheClockEndsTheWorld()
    {
        // At 23:59 the scene is still Forest after 1.9 seconds and is End Of World after 2.1, so
        // midnight falls between those two times.
        World.NewGame().recentTimeForGame = 24 * 60 - 1;
        StationScene("Forest", TrainStops.ForestSouth, Vector3.zero);
        Load("Forest");
        Seconds(1.9f);
        Assert.Equal("Forest", ActiveScene);
        Seconds(0.2f);
        Assert.Equal("End Of World", ActiveScene);
        Assert.Equal("End Of World", Game.current.currentSceneName);
    }

    [Fact]
    public void BoardingATrainRidesPastTheNextStopAndGetsOffAtTheOneAfter()
    {
        Game game = World.NewGame();
        game.triggerWorldsEndIntro = true;
        game.recentTimeForGame = 7 * 60 + 15;
        TrainStationController north = null;
        // The player at (0, -1.3) is 0.8 below the door, which sits at -0.5 under a train stopped
        // at the origin, so facing up and pressing Z boards the train.
        StationScene("Forest", TrainStops.ForestSouth, new Vector3(0, -1.3f, 0), () =>
            north = Stations.Build(TrainStops.ForestNorth, new Vector3(30, 0, 0)), fromLeft: true);
        InsideTrainScene();
        Load("Forest");
        StepUntil(() => Stations.TrainAt(station) != null && Door(Stations.TrainAt(station)).enabled, 400);

        w.PlayerAnim.SetFloat("input_y", 1);
        Press(KeyCode.Z);
        StepUntil(() => !w.Player.activeSelf, 120);
        StepUntil(() => ActiveScene == "Inside Train", 600);
        Step();
        // Boarding at ForestSouth while going right makes CrystalCaverns the next stop (5 minutes
        // later) and ForestNorth the one after (10 minutes).
        Assert.Equal(TrainStops.ForestSouth, Game.current.currentStop);
        Assert.Equal(TrainDirection.GoingRightOnEnumList, Game.current.currentTrainDirection);
        int boarded = Game.current.recentTimeForGame;
        Assert.Equal(boarded, (int)w.Clock.curMinute);

        StepUntil(() => inside.currentStop == TrainStops.CrystalCaverns, 800);
        Assert.Equal(boarded + 5, (int)w.Clock.curMinute);
        StepUntil(() => w.Line.text == "* You've arrived at the CrystalCaverns Train Stop", 120);
        Assert.False(w.Dialogue.showingText);
        Assert.True(inside.GetComponent<BoxCollider2D>().enabled);
        Assert.False(inside.camera.GetComponent<ScreenShake>().enabled);
        StepUntil(() => !inside.GetComponent<BoxCollider2D>().enabled, 400);

        // The next leg is 5 minutes too, and its stop keeps the doors open as long.
        StepUntil(() => inside.currentStop == TrainStops.ForestNorth, 800);
        Assert.Equal(boarded + 10, (int)w.Clock.curMinute);
        // Half a second before stopTime runs out, the doors must still be open, so getting off
        // here is still possible.
        Seconds(InsideTrainController.stopTime - 0.5f);
        Assert.True(inside.GetComponent<BoxCollider2D>().enabled);
        w.PlayerAnim.SetFloat("input_y", 1);
        Press(KeyCode.Z);
        Step(2);
        Assert.Equal("Forest", ActiveScene);
        Assert.True(w.Player.activeSelf);
        // Getting off puts the player at the north station's arrive location, (30, -1, 0).
        Assert.Equal(north.playerArriveLocation, w.Player.transform.position);
        TrainController arrival = Stations.TrainAt(north);
        StepUntil(() => arrival == null, 1200);
    }

    [Fact]
    public void TheRideWalksPastLockedStopsAndBouncesAtTheEndOfTheLine()
    {
        Game game = World.NewGame();
        game.unlockedStops.Remove(TrainStops.CrystalCaverns);
        game.currentStop = TrainStops.ForestSouth;
        game.currentTrainDirection = TrainDirection.GoingRightOnEnumList;
        game.recentTimeForGame = 8 * 60;
        InsideTrainScene();
        Load("Inside Train");
        // Each change of currentStop is recorded with the minutes since 8:00 at which it happened,
        // until four stops are recorded. With CrystalCaverns locked, the first stop recorded is
        // ForestNorth at 10.
        List<(TrainStops, int)> stops = new List<(TrainStops, int)>();
        TrainStops at = inside.currentStop;
        while (stops.Count < 4)
        {
            Step();
            if (inside.currentStop != at)
            {
                at = inside.currentStop;
                stops.Add((at, (int)w.Clock.curMinute - 8 * 60));
            }
        }
        Assert.Equal(new List<(TrainStops, int)>
        {
            (TrainStops.ForestNorth, 10), (TrainStops.SnowVillage, 15), (TrainStops.ForestNorth, 25), (TrainStops.ForestSouth, 35)
        }, stops);
    }

    [Fact]
    public void ASaveTrainOrderedAtTheBoothSavesAtItsStationAndBringsThePlayerBack()
    {
        Game game = World.NewGame();
        game.triggerWorldsEndIntro = true;
        // At 7:16 the 7:15 train has already been; the booth stands 0.8 to the right of the
        // player.
        game.recentTimeForGame = 7 * 60 + 16;
        GameObject option1 = null;
        StationScene("Forest", TrainStops.ForestNorth, new Vector3(0, -1.3f, 0), () =>
        {
            option1 = World.OptionBox("Option 1");
            GameObject option2 = World.OptionBox("Option 2");
            World.Add<ActionSaveStation>(World.Interactable("Ticket Booth", new Vector3(0.8f, -1.3f, 0)), a =>
            {
                a.tsc = station;
                a.Option1Box = option1;
                a.Option2Box = option2;
            });
        });
        Load("Forest");
        w.PlayerAnim.SetFloat("input_x", 1);
        Press(KeyCode.Z);
        // Two Z presses bring up the choice, and the label is read before the third Z confirms
        // Save Train.
        Press(KeyCode.Z);
        Assert.Equal("Save Train", option1.GetComponentInChildren<Text>().text);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* A ticket with a small heart pops out of the machine.\n * A Save Train will arrive soon" }, ReadAll(w));
        Assert.Equal(TrainTypes.Save, station.nextTrainType);

        StepUntil(() => Stations.TrainAt(station) != null && Door(Stations.TrainAt(station)).enabled, 2400);
        TrainController train = Stations.TrainAt(station);
        Assert.Equal(TrainTypes.Save, train.trainType);
        // The player has to come back only after a minute later than three minutes past the
        // arrival minute.
        int departure = (int)w.Clock.curMinute + 3;
        w.PlayerAnim.SetFloat("input_x", 0);
        w.PlayerAnim.SetFloat("input_y", 1);
        Press(KeyCode.Z);
        StepUntil(() => !w.Player.activeSelf, 120);
        // Boarding a save train writes savedGames.hymn under dataPath.
        StepUntil(() => File.Exists(dataPath + "/savedGames.hymn"), 600);
        Assert.Equal(TrainStops.ForestNorth, Game.current.currentStop);

        StepUntil(() => w.Player.activeSelf, 1800);
        Assert.True(w.Clock.curMinute > departure);
        Assert.Equal(station.playerArriveLocation, w.Player.transform.position);
        Assert.Equal("Forest", ActiveScene);
    }

    [Fact]
    public void TheIntroEndsInDeathAndTheDeathTrainBringsThePlayerToWorldsEnd()
    {
        // The name passed to NewGame is shown as the speaker in the intro.
        Game game = World.NewGame("Aria");
        game.recentTimeForGame = 7 * 60 + 5;
        World intro = null;
        Scene("Intro", () =>
        {
            World.EnsureLoader();
            intro = new World().MakeDialogueBox();
            World.Obj("Intro").AddComponent<IntroDialogue>();
        });
        Scene("Player Death", () => World.Obj("Death").AddComponent<PlayerDeathController>());
        WorldsEndScene();
        InsideTrainScene();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Intro");
        Step(2);

        Assert.Equal("Aria", intro.Speaker.text);
        List<string> lines = ReadAll(intro);
        Assert.Equal(6, lines.Count);
        Assert.Equal("\u300CI knew nothing, even at the end of it all.\u300D", lines[5]);
        Assert.Equal(shardTypes.death, Assert.Single(game.shards).type);
        // After the intro's six lines, a death shard is recorded and World's End Station loads
        // with a death train at the stop and the player hidden.
        Step(3);
        Assert.Equal("World's End Station", ActiveScene);
        TrainController deathTrain = Stations.TrainAt(station);
        Assert.Equal(TrainTypes.Death, deathTrain.trainType);
        Assert.False(w.Player.activeSelf);

        StepUntil(() => w.Player.activeSelf, 300);
        StepUntil(() => w.Dialogue.showingText, 300);
        Assert.True(w.Movement.inCutscene);
        Assert.Same(worldsEnd.soph.transform, CameraFollow.Instance.target);
        // The clock image is transparent while the intro cutscene shows and becomes opaque once it
        // ends.
        Assert.Equal(0f, w.Clock.GetComponent<Image>().color.a);
        Assert.Equal(2, ReadAll(w).Count);
        Assert.False(w.Movement.inCutscene);
        Assert.True(game.triggerWorldsEndIntroCutscene);
        Assert.Equal(1f, w.Clock.GetComponent<Image>().color.a);

        w.Player.transform.position = new Vector3(5, 5, 0);
        w.PlayerAnim.SetFloat("input_x", 1);
        Press(KeyCode.Z);
        lines = ReadAll(w);
        Assert.Equal(8, lines.Count);
        Assert.Equal("Soph", w.Speaker.text == "" ? "Soph" : w.Speaker.text);
        Assert.True(game.triggerWorldsEndIntro);
        Assert.True(File.Exists(dataPath + "/savedGames.hymn"));

        StepUntil(() => deathTrain == null, 600);
        // Once the death train has gone, the next train may take up to 3600 frames and is a
        // default train.
        StepUntil(() => Stations.TrainAt(station) != null, 60 * 60);
        Assert.Equal(TrainTypes.Default, Stations.TrainAt(station).trainType);
    }

    [Fact]
    public void EnteringAnUnknownStopDiscoversItOnce()
    {
        Game game = World.NewGame();
        // SnowVillage is removed so that walking into the station trigger discovers it.
        game.unlockedStops.Remove(TrainStops.SnowVillage);
        StationScene("Snow Village", TrainStops.SnowVillage, new Vector3(-4, 0, 0), () =>
            World.Add<TrainDiscover>(w.Player, d =>
            {
                d.Dialogue = w.Dialogue;
                d.DialogueBox = w.DialogueBox;
            }));
        Load("Snow Village");
        Hold(KeyCode.RightArrow, 60);
        Assert.Equal(new List<string> { "* You've discovered the SnowVillage Train Stop" }, ReadAll(w));
        Assert.Contains(TrainStops.SnowVillage, game.unlockedStops);

        Hold(KeyCode.LeftArrow, 60);
        Hold(KeyCode.RightArrow, 60);
        Assert.False(w.Dialogue.showingText);
        // Leaving and entering again shows no text, and the count stays at 5, so the stop was
        // added only once.
        Assert.Equal(5, game.unlockedStops.Count);
    }
}
