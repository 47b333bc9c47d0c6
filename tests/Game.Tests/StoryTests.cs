/*
 * Plays story scenes through with key presses and checks the dialogue lines and Game flags each
 * step produces. Every test registers scene builders first, through Scene or Enter, and only then
 * loads a scene. The builder callbacks fill the fields w, computer and diary, so those fields are
 * valid only after the scene has loaded. ZAt walks the player up to an object, presses Z and
 * collects the lines until a done condition holds; most checks compare these line lists or their
 * counts.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryTests : SceneTest
{
    /// <summary>
    /// This is reassigned by each Enter builder when its scene loads, so it always refers to the
    /// most recently loaded scene.
    /// </summary>
    World w;

    /// <summary>
    /// World.Overworld runs before objects, so the objects callback can use w. One Step after Load
    /// lets the scene run once before the test acts on it.
    /// </summary>
    void Enter(string scene, System.Action objects, bool clock = true)
    {
        Scene(scene, () =>
        {
            w = World.Overworld(Vector3.zero, clock);
            objects();
        });
        Load(scene);
        Step();
    }

    /// <summary>Stands below the object facing it, presses Z and plays the lines that follow.</summary>
    List<string> ZAt(GameObject target, System.Func<bool> done = null)
    {
        w.Player.transform.position = target.transform.position - new Vector3(0, 0.8f, 0);
        w.PlayerAnim.SetFloat("input_x", 0);
        w.PlayerAnim.SetFloat("input_y", 1);
        Press(KeyCode.Z);
        // By default, collection stops only when no text is showing and the player is out of
        // cutscene, so the lines of any cutscene that follows are included.
        return PlayThrough(w.Line, done ?? (() => !DialogueText.Instance.showingText && !w.Movement.inCutscene));
    }

    static GameObject[] Options()
    {
        // The first box is the option selected by default. The candle test reaches the second box
        // with Right and returns to the first with Left.
        return new[] { World.OptionBox("Option 1"), World.OptionBox("Option 2") };
    }

    [Fact]
    public void TheTheatreQuestRunsFromTenmasPleaToTheEndOfTheWorldConcert()
    {
        Game game = World.NewGame();
        GameObject tenma = null, keeper = null;
        GameObject[] candles = new GameObject[2];
        // This one sprite instance is shared by both candles, so Assert.Same can prove that the
        // extinguished candle switched to it.
        Sprite snuffed = new Sprite();
        Enter("Untended Theatre", () =>
        {
            tenma = World.Interactable("Tenma", new Vector3(0, 3, 0));
            World.Add<ActionCrowSinger>(tenma, a => a.battleTransMat = w.Transition);
            keeper = World.Interactable("Bell Keeper", new Vector3(6, 3, 0));
            keeper.AddComponent<AudioSource>();
            World.Add<ActionBellRinger>(keeper, a => a.bell = new[] { World.Clip() });
            GameObject[] options = Options();
            for (int i = 0; i < 2; i++)
            {
                candles[i] = World.Interactable("Candle " + i, new Vector3(3 * i - 3, 6, 0));
                candles[i].AddComponent<Animator>();
                candles[i].AddComponent<SpriteRenderer>();
                World.Add<ActionCandle>(candles[i], c =>
                {
                    c.Option1Box = options[0];
                    c.Option2Box = options[1];
                    c.extiguishedCandle = snuffed;
                });
            }
            World.Add<UntendedTheatreCutSceneController>(World.Obj("Theatre Cutscenes"), c =>
            {
                c.clock = w.Clock.gameObject;
                c.dialogueBox = w.DialogueBox;
                c.crowsinger = tenma;
                c.prisonStandingPoint = new Vector3(20, 20, 0);
                // This matches the two candles built above, so snuffing the second reports 0
                // remaining and moves the player to prisonStandingPoint (20, 20).
                c.candlesToExtinguish = 2;
            });
        });
        // The final talk with Tenma loads this scene, so a builder for it has to be registered
        // before that talk.
        Scene("End Of World", () => World.EnsureLoader());

        // The intro cutscene plays on entry and yields two lines before
        // triggerUntendedTheatreIntroCutscene is set.
        Assert.Equal(2, PlayThrough(w.Line, () => game.triggerUntendedTheatreIntroCutscene && !w.Movement.inCutscene).Count);
        Assert.Equal(4, ZAt(tenma).Count);
        Assert.True(game.triggerUntendedTheatreIntro);
        Assert.Equal(new List<string> { "\u300CEhhh what's the point in continuing to ring the bell...\u300D" }, ZAt(keeper));

        // The two Z presses bring up the choice, Right moves to the second option and Z confirms
        // it, so the candle stays lit. The next round uses Left to pick the first option, which
        // snuffs it.
        w.Player.transform.position = candles[0].transform.position - new Vector3(0, 0.8f, 0);
        Press(KeyCode.Z);
        Press(KeyCode.Z);
        Press(KeyCode.RightArrow);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* You decide to not to do anything." }, ReadAll(w));
        Press(KeyCode.Z);
        Press(KeyCode.Z);
        Press(KeyCode.LeftArrow);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* You extinguish the candle's flame\n* 1 candles remain" }, ReadAll(w));
        Assert.Same(snuffed, candles[0].GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(new List<string> { "* The candle has been extinguished already" }, ZAt(candles[0]));

        w.Player.transform.position = candles[1].transform.position - new Vector3(0, 0.8f, 0);
        Press(KeyCode.Z);
        Press(KeyCode.Z);
        // No arrow key is pressed here, so the first option is confirmed. The three lines are the
        // snuffing line followed by the prison cutscene's two lines.
        Press(KeyCode.Z);
        List<string> lines = PlayThrough(w.Line, () => game.triggerUntendedTheatrePrison && !w.Movement.inCutscene);
        Assert.Equal("* You extinguish the candle's flame\n* 0 candles remain", lines[0]);
        Assert.Equal(3, lines.Count);
        Assert.Equal(new Vector3(20, 20, 0), w.Player.transform.position);

        Assert.Equal(5, ZAt(tenma).Count);
        Assert.True(game.triggerUntendedTheatreApology);
        Assert.Equal(3, ZAt(keeper).Count);
        Assert.True(game.triggerUntendedTheatreBellTower);
        Assert.True(keeper.GetComponent<AudioSource>().isPlaying);
        Assert.True(keeper.GetComponent<AudioSource>().loop);

        lines = ZAt(tenma, () => ActiveScene == "End Of World");
        Assert.Equal(new List<string> { "* You've obtained the Essence of Longing", "* You've obtained the Shard of Longing" }, lines.GetRange(3, 2));
        Assert.True(game.triggerUntendedTheatreCompleted);
        Assert.Equal(1, game.totalMemoriesCollected);
        Assert.Equal(shardTypes.longing, Assert.Single(game.shards).type);
        Assert.Equal(2, game.deathCount);
    }

    /// <summary>
    /// These are set by the Apartment builder and are read by ZAt and Print.
    /// </summary>
    GameObject computer, diary;

    void Apartment(Game game)
    {
        // The Camera scene is registered with a viewer whose photoName Text is what Print and
        // CameraViewerControllerText read.
        Scene("Camera", () =>
        {
            World.EnsureLoader();
            GameObject viewer = World.Obj("Viewer");
            Text photo = World.TextChild(viewer, "Photo");
            World.Add<CameraViewerController>(viewer, v => v.photoName = photo);
        });
        Enter("Naraka - Apartment Complex", () =>
        {
            computer = World.Interactable("Computer", new Vector3(0, 3, 0));
            computer.AddComponent<ActionPrintPhotos>();
            diary = World.Interactable("Diary", new Vector3(4, 3, 0));
            diary.AddComponent<ActionDiary>();
        });
    }

    void Photo(Game game, string name, bool saved = false)
    {
        // Saved photos go in a directory named like the photo directory plus "S". Only the file
        // name matters here, because the viewer shows names and not contents.
        File.WriteAllText(dataPath + "/" + game.photoDirectoryName + (saved ? "S/" : "/") + name, "photo");
    }

    /// <summary>At the computer: the viewer lists the photos; Right moves on, Z prints, X goes back.</summary>
    List<string> Print(int rightPresses)
    {
        // Interacting with the computer loads the Camera scene, so collection stops as soon as
        // that scene is active.
        ZAt(computer, () => ActiveScene == "Camera");
        Step();
        // The text is read once before any Right press and again after each press, so Print(1)
        // returns two names.
        Text shown = CameraViewerControllerText();
        List<string> seen = new List<string> { shown.text };
        for (int i = 0; i < rightPresses; i++)
        {
            Press(KeyCode.RightArrow);
            seen.Add(shown.text);
        }
        Press(KeyCode.Z);
        Press(KeyCode.X);
        // Z prints the shown photo and X leaves. Three steps give the apartment scene time to load
        // again before the assertion.
        Step(3);
        Assert.Equal("Naraka - Apartment Complex", ActiveScene);
        return seen;
    }

    static Text CameraViewerControllerText()
    {
        // This takes the first viewer found and relies on the Camera scene holding only one.
        return Object.FindObjectsOfType<CameraViewerController>()[0].photoName;
    }

    [Fact]
    public void PrintedPhotosFillTheDiaryUntilItGivesTheShardOfLoneliness()
    {
        Game game = World.NewGame();
        Apartment(game);
        // triggerCameraObtained is still false here, so the computer refuses to start.
        Assert.Equal(new List<string> { "* You try to boot up the computer but it requires the Youkai Camera to function" }, ZAt(computer));

        Assert.Equal(6, ZAt(diary).Count);
        Assert.True(game.triggerFirstDiary);
        // A second read gives the same six lines and does not set triggerSecondDiary, because no
        // photo has been printed yet.
        Assert.Equal(6, ZAt(diary).Count);
        Assert.False(game.triggerSecondDiary);

        game.triggerCameraObtained = true;
        Photo(game, "1_Audience of Statues.png", saved: true);
        Photo(game, "2_Saigyou Ayakashi.png");
        Photo(game, "3_Naraka - Former Snake God.png");
        // After printing, the player ends at (0, 2.2, 0), which is 0.8 below the computer at (0,
        // 3), wherever the player stood before.
        w.Player.transform.position = new Vector3(-2, -2, 0);
        Assert.Equal(new List<string> { "1_Audience of Statues.png" }, Print(0));
        Assert.Equal("Audience of Statues", game.printedImageSceneName);
        Assert.True(game.selectedPrint);
        Assert.False(game.usingComputer);
        Assert.Equal(new Vector3(0, 2.2f, 0), w.Player.transform.position);
        Assert.Equal(8, ZAt(diary).Count);
        Assert.True(game.triggerSecondDiary);

        // One Right press moves to the second photo, which becomes the print, and the diary then
        // has 10 lines.
        Assert.Equal(new List<string> { "1_Audience of Statues.png", "2_Saigyou Ayakashi.png" }, Print(1));
        Assert.Equal(10, ZAt(diary).Count);
        // Two Right presses reach the third photo, and the diary read after that ends with the
        // shard line.
        Print(2);
        List<string> lines = ZAt(diary);
        Assert.Equal("* You've obtained the Shard of Loneliness", lines[lines.Count - 1]);
        Assert.True(game.triggerCompletedDiary);
        Assert.False(game.triggerUntendedTheatreCompleted);
        Assert.Equal(1, game.totalMemoriesCollected);
        Assert.Equal(questItemTypes.EssenceOfLoneliness, Assert.Single(game.questItems).type);
        // Once the diary is complete, each read gives this single line.
        Assert.Equal(new List<string> { "* A dusty diary lies on the table, its been filled with memories" }, ZAt(diary));
    }

    [Fact]
    public void TheViewerPrintsOnlyAtTheComputer()
    {
        Game game = World.NewGame();
        game.questItems.Add(new QuestItem(questItemTypes.YoukaiCamera));
        // With usingComputer false and the viewer opened through LoadIntoCameraViewer, Z must not
        // record a print, while X must still lead back to the apartment.
        game.usingComputer = false;
        Apartment(game);
        Photo(game, "1_Saigyou Ayakashi.png");
        SceneLoader.Instance.LoadIntoCameraViewer();
        Step(2);
        Assert.Equal("1_Saigyou Ayakashi.png", CameraViewerControllerText().text);
        Press(KeyCode.Z);
        Assert.Null(game.printedImageSceneName);
        Assert.False(game.selectedPrint);
        Press(KeyCode.X);
        Step(3);
        Assert.Equal("Naraka - Apartment Complex", ActiveScene);
    }

    [Fact]
    public void AMovablePillarTradesItsGlassAndAFixedOneOnlyTellsOfIt()
    {
        Game game = World.NewGame();
        GameObject movable = null, fixedPillar = null;
        GameObject[] options = null;
        Enter("Crystal Flowers Cavern - Floor 1", () =>
        {
            options = Options();
            movable = World.Interactable("Pillar", new Vector3(0, 3, 0));
            movable.AddComponent<SpriteRenderer>();
            World.Add<MirrorController>(movable, m => m.mirrorInSlot = true);
            World.Add<ActionMirror>(movable, a =>
            {
                a.Option1Box = options[0];
                a.Option2Box = options[1];
            });
            fixedPillar = World.Interactable("Fixed Pillar", new Vector3(4, 3, 0));
            World.Add<MirrorController>(fixedPillar, m => m.mirrorInSlot = true);
            World.Add<ActionMirror>(fixedPillar, a => a.isStaticMirror = true);
        }, clock: false);
        Assert.Equal(new List<string> { "* This mirror is stuck in the pillar." }, ZAt(fixedPillar));

        // Two Z presses bring up the choice. The label of the first option is read before Z
        // confirms it, and the result pairs that label with the first line of the outcome.
        string Choose(GameObject pillar)
        {
            w.Player.transform.position = pillar.transform.position - new Vector3(0, 0.8f, 0);
            Press(KeyCode.Z);
            Press(KeyCode.Z);
            string label = options[0].GetComponentInChildren<Text>().text;
            Press(KeyCode.Z);
            return label + ": " + ReadAll(w)[0];
        }
        // The first option's label follows mirrorInSlot: it reads Remove Glass while the glass is
        // in and Place Glass once it is out.
        Assert.Equal("Remove Glass: * You remove a piece of glass from the pylon.", Choose(movable));
        Assert.False(movable.GetComponent<MirrorController>().mirrorInSlot);
        Assert.False(movable.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(questItemTypes.Glass, Assert.Single(game.questItems).type);

        Assert.Equal("Place Glass: * You place a piece of glass in the pylon.", Choose(movable));
        Assert.True(movable.GetComponent<MirrorController>().mirrorInSlot);
        Assert.True(movable.GetComponent<SpriteRenderer>().enabled);
        Assert.Empty(game.questItems);

        // With the slot forced empty and no Glass among the quest items, placing fails and the
        // slot stays empty.
        movable.GetComponent<MirrorController>().mirrorInSlot = false;
        Assert.Equal("Place Glass: * You have nothing to place in the pylon.", Choose(movable));
        Assert.False(movable.GetComponent<MirrorController>().mirrorInSlot);
    }

    [Fact]
    public void OnTheOutroTrainSophSpeaksTheDoorsOpenAndGettingOffRollsTheCredits()
    {
        Game game = World.NewGame();
        GameObject soph = null, view = null, exit = null;
        Animator train = null;
        Enter("Outro", () =>
        {
            view = World.Obj("Train View");
            view.AddComponent<ScreenShake>();
            train = World.Obj("Train").AddComponent<Animator>();
            soph = World.Interactable("Soph", new Vector3(0, 3, 0));
            soph.AddComponent<AudioSource>();
            // This collider starts disabled. Assert.All later requires every BoxCollider2D on
            // Soph, this one included, to be enabled after the talk.
            BoxCollider2D door = soph.AddComponent<BoxCollider2D>();
            door.enabled = false;
            World.Add<ActionSophOutro>(soph, a =>
            {
                a.camera = view;
                a.traindoor = new[] { World.Clip() };
                a.trainAnimator = train;
            });
            exit = World.Interactable("Exit", new Vector3(-4, 3, 0));
            exit.AddComponent<ActionTrainExit>();
        });
        // ActionTrainExit is expected to load Credits, so that scene needs a builder too.
        Scene("Credits", () => World.EnsureLoader());

        List<string> lines = ZAt(soph);
        Assert.Equal(5, lines.Count);
        Assert.True(game.triggerOutro);
        Assert.False(view.GetComponent<ScreenShake>().enabled);
        Assert.True(train.GetBool("Stopped"));
        Assert.All(soph.GetComponents<BoxCollider2D>(), c => Assert.True(c.enabled));
        // Once triggerOutro is set, talking to Soph again gives only the arrival line.
        Assert.Equal(new List<string> { "\u300CWe've arrived at your final destination, traveler. I hope you enjoyed your stay in our world.\u300D" }, ZAt(soph));

        ZAt(exit, () => ActiveScene == "Credits");
        Assert.Equal("Credits", ActiveScene);
    }
}
