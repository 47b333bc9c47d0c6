/*
 * Plays the Ariadna boss fight by key presses and frame steps: the talk on the final floor, both
 * attack phases, her escapes and heals, and losing. Register must run first in every test. It
 * builds the floor and battle scenes, keeps the objects the asserts read in fields, and loads the
 * floor. DefendAndWatch samples what the phase controllers change during an enemy attack, so one
 * helper checks both phases. Random branches are pinned by finding a seed before the ACT that
 * draws.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AriadnaTests : BattleTest
{
    const string Floor = "Crystal Flowers Cavern - Final Floor";
    const string Battle = "Battle - Ariadna";

    Game game;
    GameObject ariadna, option1;
    AriadnaPhaseControllerPhase1 phase1;
    AriadnaPhaseControllerPhase2 phase2;
    GameObject memoryScreen;
    GameObject[] terrains;
    BezierSpline[] otherLanes;

    /// <summary>
    /// Builds both scenes and fills the fields the tests assert on, then loads the floor and steps
    /// once so its overworld is running. The battle enemy keeps its first default phase and gains a
    /// second phase, each driven by one of the two phase controllers wired in at the end.
    /// </summary>
    void Register()
    {
        game = World.NewGame();
        // Gives the FIGHT menu an attack to pick, which the first test selects with MainMenu(1)
        // and then Z.
        game.shards.Add(new Shard(shardTypes.death));
        Scene(Floor, () =>
        {
            w = World.Overworld(Vector3.zero);
            ariadna = World.Interactable("Ariadna", new Vector3(0.8f, 0, 0), w.Locator.transform);
            ariadna.AddComponent<SerializedObject>();
            option1 = World.OptionBox("Option 1");
            GameObject option2 = World.OptionBox("Option 2");
            World.Add<ActionAriadna>(ariadna, a =>
            {
                a.Option1Box = option1;
                a.Option2Box = option2;
            });
        });
        Scene(Battle, () =>
        {
            b = global::Battle.Build<TurnControllerAriadna>("Ariadna", t =>
            {
                GameObject image = World.Obj("Ariadna Image");
                image.AddComponent<SpriteRenderer>();
                t.EnemyImage = image;
            }, e =>
            {
                e.startingHealth = 30;
                // Phase 2 has one attack, a 7-second "Consume" on the first attack's paths. Its
                // grab bag holds only index 0, so every draw in that phase picks it.
                Attack longer = global::Battle.NewAttack("Consume", e.attackPhases[0].attacks[0].attackArrowPaths, duration: 7);
                e.attackPhases = new[] { e.attackPhases[0], new Phase { attackGrabbag = new[] { 0 }, attacks = new[] { longer } } };
            });
            memoryScreen = World.Obj("Memory Screen");
            memoryScreen.SetActive(false);
            GameObject terrainCamera = World.Obj("Terrain Camera");
            World.Add<SimpleBlit>(terrainCamera, s => s.TransitionMaterial = new Material());
            terrainCamera.SetActive(false);
            terrains = new[] { World.Obj("Terrain A"), World.Obj("Terrain B") };
            foreach (GameObject terrain in terrains)
                terrain.SetActive(false);
            // Placed under World.Prefabs() and named "Layered Arrow". DefendAndWatch checks the
            // arrow prefab by that name to see whether a phase swapped it in.
            GameObject layered = World.Obj("Layered Arrow", default(Vector3), World.Prefabs());
            layered.AddComponent<SpriteRenderer>();
            layered.AddComponent<Arrow>();
            // Four lanes at x = 0..3, each running from y 9 down to y 3 and apart from b.Lanes.
            // Phase 2's "There" attack uses them, so drawing it changes currentArrowPaths. That is
            // the "lanes changed True" seen in phase 2, while phase 1 keeps the same lanes.
            otherLanes = new BezierSpline[4];
            for (int i = 0; i < 4; i++)
                otherLanes[i] = World.Spline("Other Lane " + i, new Vector3(i, 9, 0), new Vector3(i, 7, 0), new Vector3(i, 5, 0), new Vector3(i, 3, 0));
            phase1 = World.Add<AriadnaPhaseControllerPhase1>(b.Turn.gameObject, p =>
            {
                p.memoryScreen = memoryScreen;
                p.terrainCamera = terrainCamera;
                p.terrains = terrains;
                p.dynamicLayeredArrowPrefab = layered;
            });
            phase2 = World.Add<AriadnaPhaseControllerPhase2>(b.Turn.gameObject, p =>
            {
                p.memoryScreen = memoryScreen;
                p.terrainCamera = terrainCamera;
                p.terrains = terrains;
                p.terrainGrabbag = new[] { 0, 1 };
                p.dynamicLayeredArrowPrefab = layered;
                p.attackPathsHolderPhase = new Phase
                {
                    attackGrabbag = new[] { 0, 1 },
                    attacks = new[] { global::Battle.NewAttack("Here", b.Lanes), global::Battle.NewAttack("There", otherLanes) }
                };
            });
            // Phase index 0 gets phase1's controller and index 1 gets phase2's. Swapping these
            // would swap which controller runs with the 7-second attack.
            b.Enemy.attackPhases[0].phaseController = phase1;
            b.Enemy.attackPhases[1].phaseController = phase2;
        });
        Load(Floor);
        Step();
    }

    /// <summary>Plays the enemy's attack, hitting every arrow, and returns what the phase did meanwhile.</summary>
    List<string> DefendAndWatch()
    {
        List<string> seen = new List<string>();
        // Waits up to 600 steps for the attack, then 1.2 seconds into it, so the phase controller
        // has had time to show the memory screen and swap the prefab before they are read.
        StepUntil(() => DDRGeneration.Instance.attacking, 600);
        Seconds(1.2f);
        seen.Add("memory screen " + memoryScreen.activeSelf);
        seen.Add("layered arrows " + (b.Ddr.arrowPrefab.name == "Layered Arrow"));
        // The paths are kept before the attack and compared by reference afterwards, so only a new
        // array counts as changed.
        BezierSpline[] lanes = b.Ddr.currentArrowPaths;
        PlayAttack(Perfect);
        seen.Add("lanes changed " + (lanes != b.Ddr.currentArrowPaths));
        return seen;
    }

    [Fact]
    public void WithFiveEssencesAriadnaFightsInTwoPhasesAndHerDefeatBringsThePlayerBack()
    {
        Register();
        // Five collected memories unlock the fight; the second test shows that four give only a
        // request.
        game.totalMemoriesCollected = 5;
        // Standing at x 0.1 and facing right (input_x 1) puts Ariadna at x 0.8 in reach of Z. The
        // same point must come back as the pre-battle position and, after the win, as the player's
        // position.
        w.Player.transform.position = new Vector3(0.1f, 0, 0);
        w.PlayerAnim.SetFloat("input_x", 1);
        Press(KeyCode.Z);
        Press(KeyCode.Z);
        Assert.Equal("Yes", option1.GetComponentInChildren<Text>().text);
        // With Option 1 showing "Yes", this Z accepts. Two steps later the battle scene is active.
        Press(KeyCode.Z);
        Step(2);
        Assert.Equal(Battle, ActiveScene);
        Assert.Equal("Ariadna", game.enemyName);
        Assert.Equal(Floor, game.enemyLevelOfOrigin);
        Assert.Equal(new Vector3(0.1f, 0, 0), game.playerPreBattlePosition.GetPosition());
        Assert.Equal(30, b.Enemy.startingHealth);

        // Starting at 50 shows that ACT 3, consuming a memory, refills health to 200 rather than
        // adding a fixed amount.
        game.currentHealth = 50;
        List<string> lines = Act(3);
        Assert.Equal("* You consume one of the four memories around you", lines[0]);
        Assert.Equal(200, game.currentHealth);
        Assert.Equal(new List<string> { "memory screen True", "layered arrows True", "lanes changed False" }, DefendAndWatch());
        // Once the attack ends the memory screen closes and the plain "Arrow" prefab is back, so
        // phase 1's changes last only for its attack.
        StepUntil(() => !memoryScreen.activeSelf, 300);
        Assert.Equal("Arrow", b.Ddr.arrowPrefab.name);

        // FIGHT, then Z picks the death shard. All-perfect hits on her 30 HP move her to phase
        // index 1, whose opening line is read next.
        MainMenu(1);
        Press(KeyCode.Z);
        ReadAll(b.Line);
        PlayAttack(Perfect);
        lines = ReadNext(b.Line);
        Assert.Equal(1, b.Enemy.currentAttackPhase);
        Assert.Equal("HAHAHA I'M EXPERIENCING IT ALL. ALL THE LIVES I'VE CONSUMED AND THE LIVES THEY CONSUMED", lines[0]);
        Assert.Equal(new List<string> { "memory screen True", "layered arrows True", "lanes changed True" }, DefendAndWatch());

        // Her defeat line, a return to the floor, and three steps for the player to be put back.
        // initialState false marks Ariadna as done in the floor's saved state.
        Assert.Equal(new List<string> { "* Ariadna grows silent and a soft smile spreads on her lips as she fades away" }, ReadNext(b.Line));
        StepUntil(() => ActiveScene == Floor, 300);
        Step(3);
        Assert.Equal(new Vector3(0.1f, 0, 0), w.Player.transform.position);
        Assert.False(ariadna.GetComponent<SerializedObject>().state.initialState);
    }

    [Fact]
    public void WithoutFiveEssencesAriadnaOnlyAsksForThemAndNoLeavesHerBe()
    {
        Register();
        game.totalMemoriesCollected = 4;
        // A new game already has triggerFinishedAllPuzzles set, so only the memory count gates
        // this talk.
        Assert.True(game.triggerFinishedAllPuzzles);
        w.PlayerAnim.SetFloat("input_x", 1);
        Press(KeyCode.Z);
        List<string> lines = ReadAll(w);
        Assert.Equal(5, lines.Count);
        Assert.Equal("\u300CIf you could collect five of them and bring them here I'd greatly appreciate it!\u300D", lines[4]);

        // Raised to 5 mid-test. Talking again now reaches the options, where RightArrow moves to
        // Option 2 and Z turns her down.
        game.totalMemoriesCollected = 5;
        Press(KeyCode.Z);
        Press(KeyCode.Z);
        Press(KeyCode.RightArrow);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* You have an ominous feeling as you turn to walk away." }, ReadAll(w));
        Assert.Equal(Floor, ActiveScene);
    }

    [Fact]
    public void SheSlipsIntoAnotherMemoryThePlayerFollowsAndMemoriesHealFourTimes()
    {
        Register();
        game.enemyLevelOfOrigin = Floor;
        Load(Battle);
        Step();
        int seed = 0;
        // Tries seeds 0, 1, 2, … until the first Range(0, 8) draw is not 2, then reseeds with it.
        // The game's next Range(0, 8) draw then repeats that value, which here leads to the chase
        // into the player's memories.
        for (Random.InitState(seed); Random.Range(0, 8) == 2; Random.InitState(++seed)) { }
        Random.InitState(seed);
        Assert.Equal("* You chase after Ariadna and enter one of your memories", Act(2)[0]);
        PlayAttack(Perfect);

        StepUntil(() => b.Turn.currentBattleState == BattleState.MainMenu, 300);
        // The opposite search: a seed whose first draw is exactly 2, the value that lets her
        // escape as this ACT's second line says.
        for (Random.InitState(seed); Random.Range(0, 8) != 2; Random.InitState(++seed)) { }
        Random.InitState(seed);
        Assert.Equal("* Ariadna escapes into a memory of the past", Act(1)[1]);
        // Escaping leaves her image at half alpha (0.5).
        Assert.Equal(0.5f, b.Turn.GetComponent<TurnControllerAriadna>().EnemyImage.GetComponent<SpriteRenderer>().color.a);
        PlayAttack(Perfect);
        // While she is escaped, ACT 2 follows her into her own memories instead of the player's.
        Assert.Equal("* You chase after Ariadna and enter one of Ariadna's memories", Act(2)[0]);
        PlayAttack(Perfect);

        // Five rounds of ACT 3 from 10 health each: rounds 0 to 3 refill to 200, and round 4
        // leaves 10, so the memories heal four times.
        for (int heal = 0; heal < 5; heal++)
        {
            game.currentHealth = 10;
            Act(3);
            Assert.Equal(heal < 4 ? 200 : 10, game.currentHealth);
            PlayAttack(Perfect);
        }
    }

    [Fact]
    public void LosingToAriadnaGoesBackToTheLastSave()
    {
        Register();
        TrainStationController station = null;
        // A saved Forest with a station at ForestNorth gives the loss somewhere to send the player
        // back to, instead of the floor the battle came from.
        Scene("Forest", () =>
        {
            w = World.Overworld(new Vector3(5, 5, 0), clock: true);
            station = Stations.Build(TrainStops.ForestNorth, Vector3.zero);
        });
        game.currentSceneName = "Forest";
        game.currentStop = TrainStops.ForestNorth;
        game.totalMemoriesCollected = 5;
        // The save holds Forest, ForestNorth and 5 memories. The asserts after the loss read these
        // back from Game.current.
        SaveLoad.Save();
        game.enemyLevelOfOrigin = Floor;
        Load(Battle);
        Step();
        game.currentHealth = 10;
        Random.InitState(0);
        // Jumps straight to the enemy's attack. With 10 health, missing every arrow loses the
        // fight.
        b.Turn.currentBattleState = BattleState.PrepareEnemyAttack;
        ReadNext(b.Line);
        PlayAttack(Miss);
        Assert.Equal(new List<string> { "* Ariadna grows silent, a solemn expression appears for a moment on her face" }, ReadNext(b.Line));
        // The loss returns to the saved scene, not enemyLevelOfOrigin. There the death train
        // stands at the station and health is back to 200.
        StepUntil(() => ActiveScene == "Forest", 300);
        Step();
        Assert.Equal(TrainTypes.Death, Stations.TrainAt(station).trainType);
        Assert.Equal(200, Game.current.currentHealth);
        Assert.Equal(5, Game.current.totalMemoriesCollected);
        StepUntil(() => w.Player.activeSelf, 400);
    }
}
