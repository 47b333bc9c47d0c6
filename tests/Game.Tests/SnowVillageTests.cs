/*
 * Tests the snow village quest, from its first trigger through the Grand Valkyrie battle to the
 * Shard of Despair, and its rebuild from saved flags. Register builds the village with six
 * numbered triggers, the ghost girl, six hidden valkyries, two carts and a snow particle system.
 * It also registers a bare battle scene. The play test fires the triggers in order with Trigger,
 * reading lines with PlayThrough. The restore test sets flags, reloads and checks the layout each
 * stage leaves behind.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SnowVillageTests : SceneTest
{
    World w;
    SnowVillageCutSceneController snow;
    GameObject ghost, valkyrie;
    GameObject[] triggers, enemies;
    ParticleSystem flakes;
    Transform cart1, cart2;

    void Register(Game game)
    {
        Scene("Snow Village", () =>
        {
            // The player starts at (0,-10), away from every trigger at y 30, so no scene fires
            // until the test moves the player.
            w = World.Overworld(new Vector3(0, -10, 0), clock: true);
            DynamicLoader loader = World.Obj("Loader").AddComponent<DynamicLoader>();
            World.Obj("Lamp Post", new Vector3(0, -9, 0), World.Obj("Street", default(Vector3), loader.transform).transform);

            ghost = World.Obj("Ghost Girl", new Vector3(-5, 0, 0));
            ghost.AddComponent<Animator>();
            ghost.AddComponent<SpriteRenderer>();
            ghost.AddComponent<GhostGirlController>();
            GameObject shard = World.Obj("Memory Shard");
            shard.AddComponent<SpriteRenderer>();

            enemies = new GameObject[6];
            NPCMovement[] walkers = new NPCMovement[6];
            for (int i = 0; i < 6; i++)
            {
                BezierSpline path = World.StraightSpline("Valkyrie Path " + i, new Vector3(10 + i, 0, 0), new Vector3(10 + i, 2, 0));
                enemies[i] = World.Obj("Valkyrie " + i, new Vector3(20, i, 0), w.Locator.transform);
                enemies[i].AddComponent<SerializedObject>();
                enemies[i].AddComponent<Animator>();
                // Built with hidden sprites; the first scene is expected to show them.
                enemies[i].AddComponent<SpriteRenderer>().enabled = false;
                walkers[i] = World.Add<NPCMovement>(enemies[i], n =>
                {
                    n.path = path;
                    // Built unable to move; the restore test expects canMove set true once scenes
                    // 1 and 2 are done.
                    n.canMove = false;
                });
            }

            valkyrie = World.Interactable("Grand Valkyrie", new Vector3(0, -14, 0), w.Locator.transform);
            // Inactive at build time; the completed state expects it active.
            valkyrie.SetActive(false);
            valkyrie.GetComponent<BoxCollider2D>().isTrigger = true;
            valkyrie.AddComponent<SerializedObject>();
            valkyrie.AddComponent<Animator>();
            valkyrie.AddComponent<SpriteRenderer>();
            BezierSpline valkyriePath = World.StraightSpline("Grand Path", new Vector3(0, -14, 0), new Vector3(1, -14, 0));
            World.Add<NPCMovement>(valkyrie, n => n.path = valkyriePath);
            // Meeting it loads "Battle - Grand Valkyrie", the stub scene registered below.
            World.Add<ActionEnemyEncounter>(valkyrie, a =>
            {
                a.level = "Battle - Grand Valkyrie";
                a.enemyType = EnemyTypes.GrandValkyrie;
                a.battleTransMat = w.Transition;
            });

            triggers = new GameObject[6];
            for (int i = 0; i < 6; i++)
            {
                // Trigger i+1 sits at x 30+5i, from (30,30) up to (55,30), so triggers never
                // overlap each other.
                triggers[i] = World.Obj("Trigger " + (i + 1), new Vector3(30 + 5 * i, 30, 0));
                triggers[i].AddComponent<BoxCollider2D>().isTrigger = true;
                int scene = i + 1;
                World.Add<SnowVillageCutSceneTrigger>(triggers[i], t => t.sceneNum = scene);
                // Triggers 4 to 6 start inactive; scene 3 is expected to activate them.
                if (i >= 3)
                    triggers[i].SetActive(false);
            }
            flakes = World.Obj("Snow").AddComponent<ParticleSystem>();
            cart1 = World.Obj("Cart 1", new Vector3(3, 3, 0)).transform;
            cart2 = World.Obj("Cart 2", new Vector3(-3, 3, 0)).transform;
            Transform panTarget = World.Obj("Pan Target").transform;

            snow = World.Add<SnowVillageCutSceneController>(World.Obj("Snow Cutscenes"), c =>
            {
                c.clock = w.Clock.gameObject;
                c.dialogueBox = w.DialogueBox;
                c.ghostGirl = ghost;
                c.memoryShard = shard;
                c.enemies = enemies;
                c.enemyNPCMovements = walkers;
                c.grandValkyrie = valkyrie;
                c.toggledTriggers = new[] { triggers[3], triggers[4], triggers[5] };
                c.allTriggers = triggers;
                c.snow = new[] { flakes };
                c.ghostGirlPath1 = World.StraightSpline("Girl Path 1", new Vector3(0, 5, 0), new Vector3(0, 1, 0));
                c.ghostGirlPath2 = World.StraightSpline("Girl Path 2", new Vector3(2, 0, 0), new Vector3(6, 0, 0));
                c.ghostGirlPath3 = World.StraightSpline("Girl Path 3", new Vector3(6, 0, 0), new Vector3(6, 4, 0));
                c.ghostGirlPath7 = World.StraightSpline("Girl Path 7", new Vector3(0, -15, 0), new Vector3(0, -12, 0));
                c.cameraPanPath = World.StraightSpline("Pan", new Vector3(0, 0, 0), new Vector3(10, 0, 0));
                c.cameraPanPathTarget = panTarget;
                c.scene1StandingPoint = new Vector3(0, 0, 0);
                c.scene2StandingPoint = new Vector3(2, -1, 0);
                c.scene3StandingPoint = new Vector3(6, -1, 0);
                c.scene6StandingPoint = new Vector3(0, -12, 0);
                c.grandValkyrieDialoguePoint = new Vector3(0, -13, 0);
                c.cart1 = cart1;
                c.cart2 = cart2;
                // Cart 1 goes to (3,8) in scene 1 and to (3,12) in scene 3; cart 2 goes to (-3,8)
                // in scene 2.
                c.cart1TargetPosition = new Vector3(3, 8, 0);
                c.cart1TargetPosition2 = new Vector3(3, 12, 0);
                c.cart2TargetPosition = new Vector3(-3, 8, 0);
                c.pathMoveSpeed = 1f;
            });
        });
        // The battle scene only needs a loader so the return coroutine can run from it.
        Scene("Battle - Grand Valkyrie", () => World.EnsureLoader());
    }

    List<string> Trigger(int scene, System.Func<bool> done)
    {
        // Scene numbers are 1-based, so scene 1 uses triggers[0].
        w.Player.transform.position = triggers[scene - 1].transform.position;
        Step(2);
        // After two frames the cutscene must have started and the trigger's collider must already
        // be off.
        Assert.True(w.Movement.inCutscene);
        Assert.False(triggers[scene - 1].GetComponent<BoxCollider2D>().enabled);
        return PlayThrough(w.Line, done);
    }

    [Fact]
    public void TheGhostGirlsStoryRunsFromTheFirstTriggerToTheShardOfDespair()
    {
        // The name given here appears in the closing line "Thank you, Aria."
        Game game = World.NewGame("Aria");
        Register(game);
        Load("Snow Village");
        Step();

        List<string> lines = Trigger(1, () => game.snowVillageFinishedScene1 && !w.Movement.inCutscene);
        Assert.Equal(new List<string> { "\u300CIs someone there?\u300D", "\u300CI think I got lost in the snow.\u300D", "\u300CCould you walk with me for a while?\u300D", "\u300CI will follow you.\u300D" }, lines);
        Assert.True(game.snowVillageStarted);
        // The ghost girl follows by being parented to the player.
        Assert.Same(w.Player.transform, ghost.transform.parent);
        Assert.Equal(new Vector3(3, 8, 0), cart1.position);
        Assert.All(enemies, e => Assert.True(e.GetComponent<SpriteRenderer>().enabled));
        Assert.Same(w.Player.transform, CameraFollow.Instance.target);
        // Five frames of left input should set the ghost girl walking with input_x -1.
        Hold(KeyCode.LeftArrow, 5);
        Assert.True(ghost.GetComponent<GhostGirlController>().anim.GetBool("iswalking"));
        Assert.Equal(-1f, ghost.GetComponent<Animator>().GetFloat("input_x"));

        Assert.Equal(4, Trigger(2, () => game.snowVillageFinishedScene2 && !w.Movement.inCutscene).Count);
        // Snow emission goes to 40 in scene 2, 90 in scene 4 and 180 in scene 5.
        Assert.Equal(40f, flakes.emission.rate.constant);
        Assert.Equal(new Vector3(-3, 8, 0), cart2.position);

        // Index 6 is the seventh line of scene 3.
        Assert.Equal("* A letter lies half buried in the snow.", Trigger(3, () => !w.Movement.inCutscene)[6]);
        Assert.All(enemies, e => Assert.False(e.activeSelf));
        Assert.True(triggers[3].activeSelf);
        Assert.Equal(new Vector3(3, 12, 0), cart1.position);
        Assert.True(game.snowVillageFinishedScene3);

        Assert.Equal(new List<string> { "* Fierce gusts of wind kick up even more snow" }, Trigger(4, () => !w.Movement.inCutscene));
        Assert.Equal(90f, flakes.emission.rate.constant);
        Assert.Equal(new List<string> { "* The blizzard rages even stronger" }, Trigger(5, () => !w.Movement.inCutscene));
        Assert.Equal(180f, flakes.emission.rate.constant);

        // Done when the battle scene is active; scene 6 ends by starting the encounter.
        lines = Trigger(6, () => ActiveScene == "Battle - Grand Valkyrie");
        Assert.Equal(new List<string> { "  .  .  .", "\u300CHER SOUL BELONGS TO US!!!\u300D" }, lines);
        Assert.True(game.snowVillageFinishedScene6);
        Assert.Equal("Grand Valkyrie", game.enemyName);
        Assert.Contains(EnemyTypes.GrandValkyrie, game.bestiaryInfo);

        // Sets the stored Grand Valkyrie record's initialState to false before the return. The
        // return then opens straight into the closing cutscene.
        game.currentSceneStates["Snow Village"].objects["Grand Valkyrie"].initialState = false;
        SceneLoader.Instance.StartCoroutine("LoadSceneReturnFromFight");
        Step(2);
        Assert.Equal("Snow Village", ActiveScene);
        Assert.True(w.Movement.inCutscene);
        lines = PlayThrough(w.Line, () => game.snowVillageCompleted && !w.Movement.inCutscene);
        Assert.Equal("\u300CThank you, Aria.\u300D", lines[0]);
        Assert.Equal("* You've obtained the Shard of Despair", lines[lines.Count - 1]);
        Assert.Equal(1, game.totalMemoriesCollected);
        Assert.Equal(questItemTypes.EssenceOfDespair, Assert.Single(game.questItems).type);
        Assert.Equal(shardTypes.despair, Assert.Single(game.shards).type);
        Assert.True(ghost == null);
        Assert.True(valkyrie.activeSelf);
        // Completion deactivates every trigger and removes the ghost girl.
        Assert.All(triggers, t => Assert.False(t.activeSelf));
    }

    [Fact]
    public void StartRebuildsTheVillageFromTheSavedFlags()
    {
        Game game = World.NewGame();
        // Flags through scene 2: the ghost girl is attached, triggers 1 and 2 are off, and trigger
        // 3 still listens.
        game.snowVillageStarted = true;
        game.snowVillageFinishedScene1 = true;
        game.snowVillageFinishedScene2 = true;
        Register(game);
        Load("Snow Village");
        Step();
        Assert.Same(w.Player.transform, ghost.transform.parent);
        Assert.False(triggers[0].GetComponent<BoxCollider2D>().enabled);
        Assert.False(triggers[1].GetComponent<BoxCollider2D>().enabled);
        Assert.True(triggers[2].GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(new Vector3(3, 8, 0), cart1.position);
        Assert.Equal(new Vector3(-3, 8, 0), cart2.position);
        Assert.Equal(40f, flakes.emission.rate.constant);
        Assert.All(enemies, e => Assert.True(e.GetComponent<NPCMovement>().canMove));
        Assert.False(w.Movement.inCutscene);

        game.snowVillageFinishedScene3 = true;
        Load("Snow Village");
        Step();
        Assert.False(triggers[2].GetComponent<BoxCollider2D>().enabled);
        Assert.True(triggers[3].activeSelf);
        Assert.All(enemies, e => Assert.False(e.activeSelf));
        Assert.Equal(new Vector3(3, 12, 0), cart1.position);
        // The rebuild after scene 3 sets the emission to 70, not the 90 that scene 4 sets in play.
        Assert.Equal(70f, flakes.emission.rate.constant);

        game.snowVillageStarted = false;
        // Completed with started cleared: enemies and triggers are off, the valkyrie is shown and
        // cart 1 is at (3,8).
        game.snowVillageCompleted = true;
        Load("Snow Village");
        Step();
        Assert.All(enemies, e => Assert.False(e.activeSelf));
        Assert.All(triggers, t => Assert.False(t.activeSelf));
        Assert.True(valkyrie.activeSelf);
        Assert.Equal(new Vector3(3, 8, 0), cart1.position);
    }
}
