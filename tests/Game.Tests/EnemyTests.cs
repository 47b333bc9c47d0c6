/*
 * Battle tests for each enemy's spare, flee and tutorial rules. Each test starts a battle from a
 * game whose enemy came from a registered return scene. It then picks ACT options or main-menu
 * entries, defends enemy attacks with Perfect or Miss input, and checks the dialogue lines. A
 * spared enemy sends the game back to the Forest with the foe's saved object state switched from
 * initial to secondary, while enemies that can't be spared leave the battle scene unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EnemyTests : BattleTest
{
    Game game;

    /// <summary>Starts a battle against an enemy that stood in the Forest, with short attacks.</summary>
    void EnterBattle<T>(string battleScene, string enemyName) where T : TurnController
    {
        game = World.NewGame();
        game.shards.Add(new Shard(shardTypes.death));
        game.enemyLevelOfOrigin = "Forest";
        game.enemyName = "Foe";
        game.currentSceneStates["Forest"] = new SceneState();
        game.currentSceneStates["Forest"].SetObjectState("Foe", new ObjectState());
        Scene("Forest", () => w = World.Overworld(Vector3.zero));
        BattleScene<T>(battleScene, enemyName, null, e =>
        {
            foreach (Attack attack in e.attackPhases[0].attacks)
                attack.attackDuration = 1;
        });
        Load(battleScene);
        Step();
    }

    /// <summary>An ACT option, and the enemy's attack after it if the battle goes on.</summary>
    List<string> ActAndDefend(int option)
    {
        // The battle goes on only when the last line is the enemy-attack line, and then that
        // attack is defended perfectly. Otherwise the option ended the battle and nothing is
        // played.
        List<string> lines = Act(option);
        if (lines[lines.Count - 1] == b.Turn.enemyAttackDialogue)
            PlayAttack(Perfect);
        return lines;
    }

    void AssertSpared(string mercyText, List<string> lines)
    {
        // The mercy text must be the option's final line. After it the scene returns to Forest and
        // the foe's state flips.
        Assert.Equal(mercyText, lines[lines.Count - 1]);
        StepUntil(() => ActiveScene == "Forest", 200);
        Assert.True(game.currentSceneStates["Forest"].objects["Foe"].secondaryState);
        Assert.False(game.currentSceneStates["Forest"].objects["Foe"].initialState);
    }

    [Fact]
    public void TheWolfIsSparedAfterTheLastApproach()
    {
        EnterBattle<TurnControllerWolf>("Battle - Feral Wolf", "Feral Wolf");
        // Taunting with option 3 changes its text over three uses, then repeats the last line, and
        // it never ends the battle.
        Assert.Equal("* You perform an obscene taunting gesture at the wolf but the wolf doesn't understand", ActAndDefend(3)[0]);
        Assert.Equal("* Stop that, its rude!", ActAndDefend(3)[0]);
        Assert.Equal("* Please stop?", ActAndDefend(3)[0]);
        Assert.Equal("* Please stop?", ActAndDefend(3)[0]);
        // Three approaches with option 2 are each followed by an attack, which shows as the second
        // line; the fourth approach spares the wolf.
        for (int i = 0; i < 3; i++)
            Assert.Equal(b.Turn.enemyAttackDialogue, ActAndDefend(2)[1]);
        List<string> last = ActAndDefend(2);
        Assert.Equal("* The Feral Wolf grows timid as you can no longer get any closer", last[0]);
        AssertSpared("* You pet the wolf on its head and it becomes docile", last);
    }

    [Fact]
    public void TheWispIsSparedAfterTheLastGameOrTheLastStepIntoTheForest()
    {
        EnterBattle<TurnControllerWisp>("Battle - Wisp", "Wisp");
        // Five games with option 3 spare the wisp. In a fresh battle, four steps into the forest
        // with option 4 do the same.
        for (int i = 0; i < 4; i++)
            Assert.Equal(b.Turn.enemyAttackDialogue, ActAndDefend(3)[1]);
        AssertSpared("* The Wisp, having had enough fun, decides to leave you alone", ActAndDefend(3));

        Engine.Reset();
        EnterBattle<TurnControllerWisp>("Battle - Wisp", "Wisp");
        for (int i = 0; i < 3; i++)
            ActAndDefend(4);
        List<string> last = ActAndDefend(4);
        Assert.Equal("* The Wisp stops going in deeper\n* It seems to be lost now too", last[0]);
        AssertSpared("* The Wisp, having had enough fun, decides to leave you alone", last);
    }

    [Fact]
    public void TheSpiderFleesOnlyFromABurningWebLitByAFire()
    {
        EnterBattle<TurnControllerSpider>("Battle - Cave Spider", "Cave Spider");
        // Fleeing with option 4 fails until the web burns. The rock (2) does nothing, and igniting
        // wood (3) scares the spider but still leaves flee blocked. Only tossing the torch (2)
        // after that lets flee spare it.
        Assert.Equal("* The Spider's web is too dense to move through\n * You must fight it", ActAndDefend(4)[0]);
        Assert.Equal("* You pick up a rock and throw it at the spider yet it is caught in the web", ActAndDefend(2)[0]);
        Assert.Equal("* You ignite a piece of wood\n* The Cave Spider is fearful", ActAndDefend(3)[0]);
        Assert.Equal("* The Spider's web is too dense to move through\n * You must fight it", ActAndDefend(4)[0]);
        Assert.Equal("* You toss the torch at the spider and its web ignites!", ActAndDefend(2)[0]);
        AssertSpared("* Scared of the cinders, the spider refuses to follow after you", ActAndDefend(4));
    }

    [Fact]
    public void TheSnakeAcolyteIsSparedWhenShownAFragmentOfItsGod()
    {
        EnterBattle<TurnControllerSnakeAcolyte>("Battle - Snake Acolyte", "Snake Acolyte");
        Assert.Equal("* You have nothing to offer the lost acolyte", ActAndDefend(2)[0]);
        // The offer works only once the game holds a SnakeFragment quest item.
        game.questItems.Add(new QuestItem(questItemTypes.SnakeFragment));
        List<string> lines = ActAndDefend(2);
        Assert.Equal("* You present a fragment of the Mad God\n * The Snake Acolyte reacts sadly to it", lines[0]);
        AssertSpared("* The Acolyte leaves dejected at the loss of its god", lines);
    }

    [Fact]
    public void AshenEyesAreSparedBySingingTheMelodyOnceItIsRemembered()
    {
        EnterBattle<TurnControllerAshenEyes>("Battle - Ashen Eyes", "Ashen Eyes");
        Assert.Equal("* You attempt to echo the melody of the Ashen Eyes but cannot remember it correctly", ActAndDefend(2)[0]);
        Assert.Equal("* You attempt to echo the melody of the Ashen Eyes but cannot remember it correctly", ActAndDefend(2)[0]);
        // Singing with option 2 fails until the melody is remembered with option 3.
        Assert.Equal("* You take time to remember the melody the Ashen Eyes screams", ActAndDefend(3)[0]);
        List<string> lines = ActAndDefend(2);
        Assert.Equal("* You sing the melody to the Ashen Eyes and it grows docile", lines[0]);
        AssertSpared("* Tired of everything the Ashen Eyes flees from the encounter", lines);
    }

    [Fact]
    public void TheForestValkyrieIsSparedAfterTheThirdCharge()
    {
        EnterBattle<TurnControllerValkyrie>("Battle - Unborn Valkyrie", "Unborn Valkyrie");
        // Running with option 2 fails; the third charge with option 3 spares her.
        Assert.Equal("* You attempt to run away yet the Valkyrie catches you", ActAndDefend(2)[0]);
        ActAndDefend(3);
        ActAndDefend(3);
        List<string> lines = ActAndDefend(3);
        Assert.Equal("* Once more you charge into battle\n* The Unborn Valkyrie is excited by your fervor!", lines[0]);
        AssertSpared("* Impressed with your tenacity to live, the Unborn Valkyrie ends her assault", lines);
    }

    [Fact]
    public void TheSnowAndGrandValkyriesCannotBeSparedOrFledFrom()
    {
        foreach (bool grand in new[] { false, true })
        {
            Engine.Reset();
            if (grand)
                EnterBattle<TurnControllerGrandValkyrie>("Battle - Grand Valkyrie", "Grand Valkyrie");
            else
                EnterBattle<TurnControllerValkyrieSnow>("Battle - Unborn Valkyrie Snow", "Unborn Valkyrie");
            // No ACT option ends these battles, since each one is followed by an attack.
            for (int option = 1; option <= 4; option++)
                Assert.Equal(b.Turn.enemyAttackDialogue, ActAndDefend(option)[1]);
            for (int seed = 0; seed < 2; seed++)
            {
                // Fleeing is tried with two fixed UnityEngine.Random seeds and fails with both,
                // and an attack follows each try.
                Random.InitState(seed);
                MainMenu(4);
                Press(KeyCode.Z);
                List<string> lines = ReadAll(b.Line);
                Assert.Equal(grand ? "* You fail to flee the fight" : "* While the girl follows you, you cannot flee the fight", lines[0]);
                PlayAttack(Perfect);
            }
            Assert.Equal(grand ? "Battle - Grand Valkyrie" : "Battle - Unborn Valkyrie Snow", ActiveScene);
        }
    }

    [Fact]
    public void TheTutorialLeadsThroughItsStepsAndGivesTheItemsBack()
    {
        game = World.NewGame();
        game.shards.Add(new Shard(shardTypes.death));
        // Health, consumables and the equipped shard count from before the tutorial, compared
        // after it to check they are restored.
        int equipped = game.totalShardsEquipped;
        game.currentHealth = 120;
        List<Consumable> ownItems = new List<Consumable>(game.consumables);
        game.enemyLevelOfOrigin = "World's End Station";
        Scene("World's End Station", () => w = World.Overworld(Vector3.zero));
        UnityEngine.UI.Text hint = null;
        BattleScene<TurnControllerTutorialMachine>("Battle - Tutorial Machine", "Hymn-Bot", t =>
        {
            hint = World.TextChild(t.gameObject, "Hint");
            t.tutorialText = hint;
        }, e =>
        {
            // Phase 0 attacks hit for 30 per arrow. The added phase 1 has a single 5-damage
            // attack, and the test later expects the enemy to be in phase 1.
            e.startingHealth = 30;
            foreach (Attack attack in e.attackPhases[0].attacks)
                attack.attacksIndividualArrowDamage = 30;
            Attack gentle = Battle.NewAttack("Gentle", e.attackPhases[0].attacks[0].attackArrowPaths, damage: 5);
            e.attackPhases = new[] { e.attackPhases[0], new Phase { attackGrabbag = new[] { 0 }, attacks = new[] { gentle } } };
        });
        Load("Battle - Tutorial Machine");
        Step();
        // Entering the tutorial replaces the player's state with 200 health, one strong potion and
        // one death shard.
        Assert.Equal(200, game.currentHealth);
        Assert.Equal(consumableTypes.strongPotion, Assert.Single(game.consumables).type);
        Assert.Equal(shardTypes.death, Assert.Single(game.shards).type);

        Assert.StartsWith("To activate the machine", hint.text);
        // FIGHT is refused at first, so the state stays MainMenu. ACT opens, its first option is
        // refused, and the option to its right switches the machine on.
        MainMenu(1);
        Assert.Equal(BattleState.MainMenu, b.Turn.currentBattleState);
        MainMenu(2);
        Assert.Equal(BattleState.Act, b.Turn.currentBattleState);
        Press(KeyCode.Z);
        Assert.Equal(BattleState.Act, b.Turn.currentBattleState);
        Press(KeyCode.RightArrow);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* The machine flickers to life as you switch it on", "* The game lights up and arrows descend across the screen" }, ReadAll(b.Line));

        Assert.StartsWith("Defend from the game's attacks", hint.text);
        // Missing arrows worth 30 each costs more than 50 of the 200 health and moves the enemy to
        // phase 1.
        PlayAttack(Miss);
        Assert.True(game.currentHealth < 150);
        Assert.Equal(1, b.Enemy.currentAttackPhase);
        Assert.StartsWith("The game is a LITTLE too difficult", hint.text);

        Assert.Equal("* You turn down the machine's difficulty settings knob", Act(3)[0]);
        PlayAttack(Perfect);
        StepUntil(() => hint.text.StartsWith("Your health is rather low"), 300);

        // ITEM, then Z, uses the strong potion and brings health back to 200.
        MainMenu(3);
        Step();
        Press(KeyCode.Z);
        Assert.Equal(200, game.currentHealth);
        ReadAll(b.Line);
        PlayAttack(Perfect);
        StepUntil(() => hint.text.StartsWith("Finish off the game"), 300);

        // FIGHT now opens its attacks. Z picks the first, and a perfect play beats the machine and
        // leads back to the station.
        MainMenu(1);
        Assert.StartsWith("Different attacks", hint.text);
        Press(KeyCode.Z);
        ReadAll(b.Line);
        PlayAttack(Perfect);
        Assert.Equal(new List<string> { "* You beat the machine so badly, it shuts off again" }, ReadNext(b.Line));
        StepUntil(() => ActiveScene == "World's End Station", 200);
        Step(2);

        // Leaving restores the saved health, items, shard and equipped count.
        Assert.Equal(120, game.currentHealth);
        Assert.Equal(ownItems, game.consumables);
        Assert.Equal(shardTypes.death, Assert.Single(game.shards).type);
        Assert.Equal(equipped, game.totalShardsEquipped);
    }
}
