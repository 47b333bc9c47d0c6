/*
 * Drives the Feral Wolf battle and its overworld by simulated key presses and frame steps,
 * checking scene changes, saved game fields and battle state. Start builds the Forest overworld
 * and the wolf's battle scene and loads the Forest. Most tests then reach a battle state with
 * Encounter, MainMenu, Act and PlayAttack from the base class. Others set
 * b.Turn.currentBattleState directly, place arrows with ArrowInLane, and call Arrow and
 * CharacterManager methods. Random outcomes are pinned by finding a seed whose first draw gives
 * the wanted value and reseeding with it.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class BattleTests : BattleTest
{
    const string Wolf = "Battle - Feral Wolf";

    /// <summary>
    /// Returns the new game so tests can change it before the battle. The memory count given here
    /// is set before the scene loads; several fights pass 5.
    /// </summary>
    Game Start(int memories = 0)
    {
        Game game = World.NewGame();
        game.totalMemoriesCollected = memories;
        game.shards.Add(new Shard(shardTypes.death));
        Overworld("Forest", "Feral Wolf 1", Wolf, EnemyTypes.FeralWolf);
        BattleScene<TurnControllerWolf>(Wolf, "Feral Wolf");
        Load("Forest");
        Step();
        return game;
    }

    [Fact]
    public void ZOnAnEnemyStoresWhereAndWhoAndLoadsItsBattle()
    {
        // The wolf stands at x 0.8. Facing right from x 0.1, Z reaches it, and that x 0.1 is what
        // must be stored as the pre-battle position.
        Game game = Start();
        w.Player.transform.position = new Vector3(0.1f, 0, 0);
        w.PlayerAnim.SetFloat("input_x", 1);
        Press(KeyCode.Z);
        Assert.True(w.Movement.inCutscene);
        // The first encounter adds the wolf to the bestiary at once, before the scene changes.
        Assert.Equal(new List<EnemyTypes> { EnemyTypes.FeralWolf }, game.bestiaryInfo);
        Step(30);
        // Thirty steps in, the transition's _Cutoff has passed 0.25; in the battle scene it reads
        // 0 again.
        Assert.True(w.Transition.GetFloat("_Cutoff") > 0.25f);
        StepUntil(() => ActiveScene == Wolf, 120);

        Assert.Equal(0f, w.Transition.GetFloat("_Cutoff"));
        Assert.Equal("Feral Wolf 1", game.enemyName);
        Assert.Equal("Forest", game.enemyLevelOfOrigin);
        Assert.Equal(new Vector3(0.1f, 0, 0), game.playerPreBattlePosition.GetPosition());
        // The wolf is still in its initial state after the encounter starts; only winning or
        // fleeing changes that, as later tests show.
        Assert.True(game.currentSceneStates["Forest"].objects["Feral Wolf 1"].initialState);
    }

    [Fact]
    public void TouchingAnEnemyStartsTheBattleAndTheBestiaryGetsOneEntry()
    {
        Game game = Start();
        // Pre-filling the bestiary checks that meeting the wolf again adds no second entry.
        game.bestiaryInfo.Add(EnemyTypes.FeralWolf);
        // The wolf's collider is a trigger, so walking right for 20 frames starts the battle
        // without any Z.
        Hold(KeyCode.RightArrow, 20);
        Assert.True(w.Movement.inCutscene);
        StepUntil(() => ActiveScene == Wolf, 200);
        Assert.Equal(new List<EnemyTypes> { EnemyTypes.FeralWolf }, game.bestiaryInfo);
    }

    [Fact]
    public void TheTutorialMachineStartsItsOwnBattle()
    {
        Game game = World.NewGame();
        Scene("World's End Station", () =>
        {
            w = World.Overworld(Vector3.zero);
            World.Add<ActionTutorial>(World.Interactable("Training Bot", new Vector3(0.8f, 0, 0)), a => a.battleTransMat = w.Transition);
        });
        Load("World's End Station");
        w.PlayerAnim.SetFloat("input_x", 1);
        Press(KeyCode.Z);
        StepUntil(() => ActiveScene == "Battle - Tutorial Machine", 200);
        Assert.Equal("Training Bot", game.enemyName);
        Assert.Equal("World's End Station", game.enemyLevelOfOrigin);
        // The tutorial battle stores its name and origin like an enemy but adds nothing to the
        // bestiary.
        Assert.Empty(game.bestiaryInfo);
    }

    [Fact]
    public void FightSendsArrowsOnTheMusicsBeatsAndTheirKeysHitTheEnemy()
    {
        Start(memories: 5);
        Encounter(Wolf);
        // The asserted 160 HP is the Feral Wolf's starting health with Start(memories: 5).
        Assert.Equal(160, b.Enemy.startingHealth);
        RhythmTool rhythm = b.Ddr.GetComponent<RhythmTool>();
        Assert.True(b.Ddr.initialized);
        Assert.Equal(1800, rhythm.TotalFrames);
        List<int> onsets = new List<int>();
        for (int f = 0; f < rhythm.TotalFrames; f++)
            if (rhythm.Low.Frames[f].onset > 0.3f)
                onsets.Add(f);
        // 119 onsets over 1800 frames, one every 15 frames. Onset i lies at frame 15(i+1)−1 or
        // 15(i+1): the first at 14 or 15, the last (i = 118) at 1784 or 1785.
        Assert.Equal(119, onsets.Count);
        for (int i = 0; i < onsets.Count; i++)
            Assert.InRange(onsets[i], 15 * (i + 1) - 1, 15 * (i + 1));
        Assert.Empty(System.Array.FindAll(rhythm.Mid.Frames, f => f.onset > 1000));

        MainMenu(1);
        Assert.Equal(BattleState.Fight, b.Turn.currentBattleState);
        Assert.Equal("Shard of Death", b.Turn.PlayerAttacks[0].GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(new Shard(shardTypes.death).GetDescription(), b.Line.text);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* The Feral Wolf leaps towards you!" }, ReadAll(b.Line));

        StepUntil(() => b.Arrows().Count > 0, 200);
        Arrow first = b.Arrows()[0];
        AudioSource music = b.Ddr.GetComponent<AudioSource>();
        Step(10);
        // While moving, an arrow's local position is exactly its path's point at its progress.
        Assert.Equal(first.arrowPath.GetPoint(first.progress), first.transform.localPosition);
        StepUntil(() => first.finishedMoving, 120);
        // Doubling the music time counts half-second beats. The arrow must reach its field within
        // 0.15 of a whole beat.
        float beat = music.time * 2f;
        Assert.InRange(beat - Mathf.Round(beat), -0.15f, 0.15f);

        // Arrow 0 and arrows 4 onward are perfect. Arrow 1 presses the next lane's key, arrow 2
        // waits one frame and arrow 3 four frames. The counts below expect one Close, one Off and
        // two Misses from these.
        int arrows = PlayAttack(arrow => arrow == 1 ? (1, 0) : arrow == 2 ? (0, 1) : arrow == 3 ? (0, 4) : Perfect(arrow));
        Assert.InRange(arrows, 6, 9);
        Assert.Equal(arrows - 3, b.Count(HitTypes.Perfect));
        Assert.Equal(1, b.Count(HitTypes.Close));
        Assert.Equal(1, b.Count(HitTypes.Off));
        Assert.Equal(2, b.Count(HitTypes.Miss));
        Step();
        // Worked: with 6 arrows, 3 perfects at 10, one Close at 5 and one Off at 2 leave 160 − 30
        // − 5 − 2 = 123.
        Assert.Equal("* " + (160 - 10 * (arrows - 3) - 5 - 2) + "/160 HP", "* " + b.EnemyHP.text);
        Assert.Empty(b.Arrows());
        // The player's own attack leaves the player's 200 health alone and hands the turn to the
        // enemy.
        Assert.Equal(200, Game.current.currentHealth);
        Assert.Equal(BattleState.EnemyAttack, b.Turn.currentBattleState);
    }

    [Fact]
    public void TheEnemyAttacksNextAndMissedArrowsCostHealthUntilTheMenuReturns()
    {
        Start(memories: 5);
        Encounter(Wolf);
        MainMenu(2);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* A feral wolf that hunts those that intrude on it's hunting grounds\n* Origin: Ferocity", "* The Feral Wolf leaps towards you!" }, ReadAll(b.Line));

        // Every even-numbered arrow is let pass and every odd one hit perfectly. With 7 arrows, 0,
        // 2, 4 and 6 are missed, so (7 + 1) / 2 = 4 arrows' damage is lost and 7 / 2 = 3 perfects
        // are counted.
        int arrows = PlayAttack(arrow => arrow % 2 == 0 ? null : Perfect(arrow));
        int damage = b.Ddr.currentAttacksIndividualArrowDamage;
        Assert.Equal(b.Enemy.attackPhases[0].attacks[b.Ddr.currentAttackIndex].attacksIndividualArrowDamage, damage);
        Assert.Equal(200 - damage * ((arrows + 1) / 2), Game.current.currentHealth);
        Assert.Equal(arrows / 2, b.Count(HitTypes.Perfect));

        // The menu must return within 10 steps of the attack. Its idle line then prints fully with
        // no dialogue box showing.
        StepUntil(() => b.Turn.currentBattleState == BattleState.MainMenu, 10);
        StepUntil(() => !b.Dialogue.printingText, 200);
        Assert.Equal("* From the shadows of the Forest, a Feral Wolf watches you", b.Line.text);
        Assert.False(b.Dialogue.showingText);
    }

    [Fact]
    public void APotionInBattleHealsAndTheEnemyAttacksNext()
    {
        Game game = Start();
        game.currentHealth = 100;
        game.consumables.Clear();
        // Eight weak potions then one potion put the potion ninth, eight DownArrow presses below
        // the first entry.
        for (int i = 0; i < 8; i++)
            game.consumables.Add(new Consumable(consumableTypes.weakPotion));
        game.consumables.Add(new Consumable(consumableTypes.potion));
        Encounter(Wolf);

        MainMenu(3);
        Step();
        Assert.True(b.ItemCanvas.activeSelf);
        Assert.Equal("Restores a small amount of health", b.Line.text);
        for (int i = 0; i < 8; i++)
            Press(KeyCode.DownArrow);
        Assert.Equal("Restores some health", b.Line.text);
        // X leaves the item menu without using anything and goes back to the main menu.
        Press(KeyCode.X);
        Assert.False(b.ItemCanvas.activeSelf);
        Assert.Equal(BattleState.MainMenu, b.Turn.currentBattleState);

        MainMenu(3);
        Step();
        for (int i = 0; i < 8; i++)
            Press(KeyCode.DownArrow);
        Press(KeyCode.Z);
        // Using the potion removes it and brings health from 100 to 200. The enemy attacks next.
        Assert.Equal(200, game.currentHealth);
        Assert.Equal(8, game.consumables.Count);
        Assert.All(game.consumables, c => Assert.Equal(consumableTypes.weakPotion, c.type));
        Assert.False(b.ItemCanvas.activeSelf);
        Assert.Equal(new List<string> { "* Used potion to restore some health", "* The Feral Wolf leaps towards you!" }, ReadAll(b.Line));
        Step();
        Assert.Equal(BattleState.EnemyAttack, b.Turn.currentBattleState);

        // The list was scrolled to the potion; the eight left fit and show from the top row.
        PlayAttack(Miss);
        MainMenu(3);
        Step();
        ItemMenuListBlocksController items = ItemMenuListBlocksController.menuListBlocksController;
        // Reopening the item menu shows the grid at y 0 with no up arrow.
        Assert.Equal(0f, items.grid.GetComponent<RectTransform>().localPosition.y);
        Assert.False(items.upArrow.activeSelf);
    }

    [Fact]
    public void FleeingWhenItWorksBringsThePlayerBackAndTheEnemyIsSpared()
    {
        Game game = Start();
        Encounter(Wolf);
        int seed = 0;
        // Range(1, 3) gives 1 or 2. This finds the first seed that draws 2, the value on which
        // fleeing works.
        for (Random.InitState(seed); Random.Range(1, 3) != 2; Random.InitState(++seed)) { }
        Random.InitState(seed);
        MainMenu(4);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* The wolf is distracted for a moment allowing you to flee" }, ReadAll(b.Line));
        StepUntil(() => ActiveScene == "Forest", 200);
        Step(3);
        // Start never moved the player, so fleeing puts them back at the overworld's start,
        // Vector3.zero.
        Assert.Equal(Vector3.zero, w.Player.transform.position);
        // A spared wolf has secondaryState set and initialState cleared. Talking to it again shows
        // a line and lets it move, with no new battle.
        Assert.True(foe.GetComponent<SerializedObject>().state.secondaryState);
        Assert.False(foe.GetComponent<SerializedObject>().state.initialState);

        w.PlayerAnim.SetFloat("input_x", 1);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "One piece returned." }, ReadAll(w));
        Assert.True(foe.GetComponent<NPCMovement>().canMove);
        Assert.Equal("Forest", ActiveScene);
    }

    [Fact]
    public void FleeOddsFollowTheRandomNumbers()
    {
        Start();
        Encounter(Wolf);
        int seed = 0;
        // The opposite search: the first seed that draws 1, so fleeing fails and the enemy
        // attacks.
        for (Random.InitState(seed); Random.Range(1, 3) == 2; Random.InitState(++seed)) { }
        Random.InitState(seed);
        MainMenu(4);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* You fail to flee the fight", "* The Feral Wolf leaps towards you!" }, ReadAll(b.Line));
        Step();
        Assert.Equal(BattleState.EnemyAttack, b.Turn.currentBattleState);
    }

    [Fact]
    public void BeatingTheEnemyMarksItDefeatedAndBringsThePlayerBack()
    {
        Game game = Start();
        // A start at x 0.2 shows that winning returns the player to where they stood, not to the
        // overworld start.
        w.Player.transform.position = new Vector3(0.2f, 0, 0);
        Encounter(Wolf);
        MainMenu(1);
        Press(KeyCode.Z);
        ReadAll(b.Line);
        // All perfect hits in one attack bring the 160-HP wolf to EnemyDead.
        PlayAttack(Perfect);
        Assert.Equal(BattleState.EnemyDead, b.Turn.currentBattleState);
        Assert.Equal(new List<string> { "* The wolf tries to limp away but you strike it down" }, ReadNext(b.Line));
        StepUntil(() => ActiveScene == "Forest", 200);
        Step(3);
        Assert.Equal(new Vector3(0.2f, 0, 0), w.Player.transform.position);
        // A defeated wolf has both states cleared, its collider off and its dead sprite shown,
        // unlike the spared wolf above.
        Assert.False(foe.GetComponent<SerializedObject>().state.initialState);
        Assert.False(foe.GetComponent<SerializedObject>().state.secondaryState);
        Assert.False(foe.GetComponent<BoxCollider2D>().enabled);
        Assert.Same(foe.GetComponent<NPCMovement>().deadSprite, foe.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void LosingRefillsHealthCountsTheDeathAndTheDeathTrainComes()
    {
        Game game = Start();
        // With 15 health, letting the whole enemy attack pass is enough to lose.
        game.currentHealth = 15;
        Scene("Player Death", () => World.Obj("Death").AddComponent<PlayerDeathController>());
        TrainStationController station = null;
        Scene("World's End Station", () =>
        {
            w = World.Overworld(new Vector3(5, 5, 0), clock: true);
            station = Stations.Build(TrainStops.WorldsEnd, Vector3.zero);
            World.Add<WorldsEndCutSceneController>(World.Obj("Cutscene"), c => c.clock = w.Clock.gameObject);
        });
        Encounter(Wolf);
        MainMenu(2);
        Press(KeyCode.Z);
        // Two reads: the first takes the ACT lines, the second what follows them, before the
        // attack starts.
        ReadAll(b.Line);
        ReadAll(b.Line);
        PlayAttack(Miss);
        Assert.Equal(BattleState.PlayerDead, b.Turn.currentBattleState);
        Assert.Equal(0, game.currentHealth);
        Assert.Equal(new List<string> { "* In a moment of weakness the wolf grabs you and tears your flesh apart" }, ReadNext(b.Line));
        // No save exists here, so the loss leads to World's End Station. Health is back to 200
        // there and the death train arrives.
        StepUntil(() => ActiveScene == "World's End Station", 200);
        Assert.Equal(200, game.currentHealth);
        Assert.Equal(2, game.deathCount);
        Step();
        Assert.Equal(TrainTypes.Death, Stations.TrainAt(station).trainType);
        StepUntil(() => w.Player.activeSelf, 400);
    }

    [Fact]
    public void SongAnalysesAreWrittenToDiskAndReadBack()
    {
        Start();
        Encounter(Wolf);
        RhythmTool rhythm = b.Ddr.GetComponent<RhythmTool>();
        SongData song = new SongData(new List<Analysis> { rhythm.Low, rhythm.Mid, rhythm.High }, rhythm.Low, rhythm.Mid, rhythm.High, rhythm.Low,
            "clicks", rhythm.TotalFrames, new List<int> { 15, 30 }, new Dictionary<int, Beat> { { 15, new Beat() } });
        // Serialize writes <name>.rthm under dataPath; Deserialize takes the same name and reads
        // the file back.
        song.Serialize();
        Assert.True(File.Exists(Path.Combine(dataPath, "clicks.rthm")));

        SongData read = SongData.Deserialize("clicks");
        Assert.Equal("clicks", read.name);
        Assert.Equal(1800, read.length);
        // Frames are compared element by element, and beat indices and beat keys must survive the
        // trip.
        Assert.Equal(rhythm.Low.Frames, read.low.Frames);
        Assert.Equal(rhythm.High.Frames, read.analyses[2].Frames);
        Assert.Equal(new List<int> { 15, 30 }, read.beatIndices);
        Assert.Contains(15, read.beats.Keys);
    }

    /// <summary>An arrow held still (not moving by itself) at a point of its flight.</summary>
    Arrow ArrowInLane(int lane, float remaining, float sinceFinish = -1)
    {
        Arrow arrow = World.Obj("Test Arrow", default(Vector3), b.ArrowsParent.transform).AddComponent<Arrow>();
        arrow.enabled = false;
        arrow.arrowType = (ArrowTypes)lane;
        arrow.arrowPath = b.Lanes[lane];
        arrow.arrowPathTimeInSeconds = 1f;
        arrow.progress = 1f - remaining;
        arrow.finishedMoving = sinceFinish >= 0;
        arrow.timeSinceFinish = sinceFinish;
        // Registering it with ArrowChecker makes it the lane's arrow for hit and miss handling, as
        // a spawned arrow would be.
        ArrowChecker.Instance.arrows[lane].Add(arrow.gameObject);
        return arrow;
    }

    [Fact]
    public void HitsAreGradedByHowCloseToTheFieldTheKeyComesAndDamageTheEnemyByGrade()
    {
        Start(memories: 5);
        Encounter(Wolf);
        b.Turn.currentBattleState = BattleState.PlayerAttack;
        b.Ddr.currentAttacksIndividualArrowDamage = 20;

        Arrow early = ArrowInLane(0, 0.2f);
        // With 0.2 of the flight left, the arrow is out of hit range; it is destroyed so it does
        // not count.
        Assert.False(early.WithinHitRange());
        early.DestroyArrow();
        // Three hits in lane 1 before arrival and three in lane 2 after it, timed by seconds since
        // finishing. The counts below expect two of each grade from these six.
        foreach (float remaining in new[] { 0.04f, 0.08f, 0.16f })
            ArrowInLane(1, remaining).HitArrow();
        foreach (float late in new[] { 0.03f, 0.07f, 0.15f })
            ArrowInLane(2, 0, late).HitArrow();

        Assert.Equal(2, b.Count(HitTypes.Perfect));
        Assert.Equal(2, b.Count(HitTypes.Close));
        Assert.Equal(2, b.Count(HitTypes.Off));
        Assert.Empty(ArrowChecker.Instance.arrows[1]);
        Step();
        // At 20 per arrow the six hits take 70 (two each at 20, 10 and 5), so 160 − 70 = 90.
        Assert.Equal("90/160 HP", b.EnemyHP.text);
        Assert.Empty(b.Arrows());

        // Damage beyond the remaining health ends the fight, and the HP text stops at 0 rather
        // than going negative.
        CharacterManager.Instance.DamageEnemy(500);
        Assert.Equal(BattleState.EnemyDead, b.Turn.currentBattleState);
        Step();
        Assert.Equal("0/160 HP", b.EnemyHP.text);
    }

    [Fact]
    public void InTheEnemysAttackAPerfectCostsNothingAndWorseGradesCostMore()
    {
        Game game = Start();
        Encounter(Wolf);
        b.Turn.currentBattleState = BattleState.EnemyAttack;
        b.Ddr.currentAttacksIndividualArrowDamage = 20;
        int[] costs = new int[4];
        // Indexed by grade number. The −1 slot is never read, because that grade goes through
        // CauseMissEffect instead of an arrow.
        float[] remaining = { -1, 0.16f, 0.08f, 0.02f };
        for (int grade = 0; grade < 4; grade++)
        {
            int before = game.currentHealth;
            if (grade == (int)HitTypes.Miss)
                ArrowChecker.Instance.CauseMissEffect(ArrowTypes.West);
            else
                ArrowInLane(3, remaining[grade]).HitArrow();
            costs[grade] = before - game.currentHealth;
        }
        // Costs from a miss to the closest hit (0.02 left): 20, 15, 10 and 0 at an arrow damage of
        // 20.
        Assert.Equal(new[] { 20, 15, 10, 0 }, costs);

        // Overkill on the player also clamps health at 0 and ends the fight as PlayerDead.
        CharacterManager.Instance.DamagePlayer(500);
        Assert.Equal(0, game.currentHealth);
        Assert.Equal(BattleState.PlayerDead, b.Turn.currentBattleState);
        Step();
        Assert.Equal("0/200 HP", b.PlayerHP.text);
    }

    [Fact]
    public void TheGrabBagDrawsEveryAttackBeforeRepeatingOne()
    {
        Phase phase = new Phase { attackGrabbag = new[] { 0, 1, 2, 3 } };
        // Each round of four draws must return 0..3 once each. Three rounds check that the bag
        // refills after it empties.
        for (int round = 0; round < 3; round++)
        {
            List<int> drawn = new List<int>();
            for (int i = 0; i < 4; i++)
                drawn.Add(phase.GetGrabbagAttackIndex());
            drawn.Sort();
            Assert.Equal(new List<int> { 0, 1, 2, 3 }, drawn);
        }
    }
}
