/*
 * Tests two quests whose scenes are built in code: the cherry blossom hide-and-seek in "Forest"
 * and the snake god's bones in "Naraka - Former Snake God". Each Register method builds the scene,
 * loads it and steps one more frame, so a test must set its Game flags before calling it. The
 * restore tests check the layout right after that call. Play tests move the player onto a trigger
 * or face an object and press Z. They collect lines with PlayThrough, then check flags, rewards
 * and which objects were destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ShrineQuestTests : SceneTest
{
    /// <summary>
    /// Reassigned each time either scene is built; both quests share it.
    /// </summary>
    World w;
    CherryBlossomCutSceneController blossom;
    GameObject[] wisps, possessed;
    GameObject questStart, largeWisp;

    void RegisterCherryBlossom()
    {
        Scene("Forest", () =>
        {
            // The player starts at y -8, below the quest start at y -5, so the trigger fires only
            // once the test moves the player.
            w = World.Overworld(new Vector3(0, -8, 0), clock: true);
            // The points start and end at (1,0,0) and loop is set, so the wisps circle the origin
            // before the quest; the first test expects them to move within 10 frames.
            BezierSpline campfire = World.Spline("Campfire", new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(-1, 1, 0), new Vector3(-1, 0, 0),
                new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(1, 0, 0));
            campfire.loop = true;
            GameObject group = World.Obj("Wisps");
            wisps = new GameObject[5];
            possessed = new GameObject[5];
            BezierSpline[] runaway = new BezierSpline[5];
            SpriteRenderer[] sprites = new SpriteRenderer[5];
            for (int i = 0; i < 5; i++)
            {
                wisps[i] = World.Obj("Wisp " + i, default(Vector3), group.transform);
                wisps[i].AddComponent<Animator>();
                wisps[i].AddComponent<SpriteRenderer>();
                // Runaway i ends at Possessed i, at (2i-4,4,0). For example, i=0 gives (-4,4,0)
                // and i=4 gives (4,4,0). The first test expects each wisp to finish exactly at its
                // object.
                runaway[i] = World.StraightSpline("Runaway " + i, Vector3.zero, new Vector3(2 * i - 4, 4, 0));
                possessed[i] = World.Obj("Possessed " + i, new Vector3(2 * i - 4, 4, 0));
                // The interact layer and a small collider let a Z press from just below reach the
                // object.
                possessed[i].layer = World.InteractLayer;
                possessed[i].AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
                sprites[i] = possessed[i].AddComponent<SpriteRenderer>();
            }
            largeWisp = World.Obj("Large Wisp");
            largeWisp.AddComponent<Animator>();
            largeWisp.AddComponent<SpriteRenderer>();
            questStart = World.Obj("Quest Start", new Vector3(0, -5, 0));
            // The trigger collider fires CherryBlossomCutSceneTrigger when the player is moved
            // onto it.
            questStart.AddComponent<BoxCollider2D>().isTrigger = true;
            CherryBlossomCutSceneTrigger trigger = questStart.AddComponent<CherryBlossomCutSceneTrigger>();
            blossom = World.Add<CherryBlossomCutSceneController>(World.Obj("Blossom Cutscenes"), c =>
            {
                c.clock = w.Clock.gameObject;
                c.dialogueBox = w.DialogueBox;
                c.wisps = wisps;
                c.largeWisp = largeWisp;
                c.campfirePath = campfire;
                c.runawayPaths = runaway;
                c.possessedObjectsSprites = sprites;
                // The first test expects the possessed sprites' alpha to drop below 1 within 30
                // frames after the intro.
                c.pulseSpeed = 1f;
                c.treeStandingPoint = new Vector3(0, -2, 0);
                c.questStart = trigger;
            });
        });
        Load("Forest");
        // One more frame after the load before any assertion reads the restored layout.
        Step();
    }

    [Fact]
    public void TheWispsHideInFiveObjectsAndFindingAllGivesTheShardOfBoredom()
    {
        Game game = World.NewGame();
        RegisterCherryBlossom();
        Vector3 danced = wisps[0].transform.position;
        Step(10);
        Assert.NotEqual(danced, wisps[0].transform.position);
        Assert.True(wisps[0].GetComponent<Animator>().GetBool("iswalking"));

        // Two frames for the trigger to fire and start the cutscene.
        w.Player.transform.position = questStart.transform.position;
        Step(2);
        // Done only when the start flag is set and movement has left the cutscene, so the wisps
        // have finished hiding.
        List<string> lines = PlayThrough(w.Line, () => game.cherryBlossomStarted && !w.Movement.inCutscene);
        Assert.Equal(new List<string> { "\u300CA visitor!\u300D", "\u300CLet's play hide and seek.\u300D", "\u300CCome and find us!\u300D" }, lines);
        for (int i = 0; i < 5; i++)
        {
            // Each hidden wisp sits on its object, is fully transparent, and the object carries a
            // touch action.
            Assert.Equal(possessed[i].transform.position, wisps[i].transform.position);
            Assert.Equal(0f, wisps[i].GetComponent<SpriteRenderer>().color.a);
            Assert.NotNull(possessed[i].GetComponent<ActionPossessedObjectTouch>());
        }
        Step(30);
        Assert.True(possessed[0].GetComponent<SpriteRenderer>().color.a < 1f);

        for (int i = 0; i < 5; i++)
        {
            // Standing 0.8 below and facing up (input_y 1) points the Z press at the object above.
            w.Player.transform.position = possessed[i].transform.position - new Vector3(0, 0.8f, 0);
            w.PlayerAnim.SetFloat("input_x", 0);
            w.PlayerAnim.SetFloat("input_y", 1);
            Press(KeyCode.Z);
            int found = i + 1;
            // For finds 1 to 4 it waits on cherryBlossomWispsFound[i]; the fifth find waits on
            // cherryBlossomCompleted instead. For example, i=4 gives found=5, so it waits on
            // completion.
            lines = PlayThrough(w.Line, () => (found < 5 ? game.cherryBlossomWispsFound[i] : game.cherryBlossomCompleted) && !w.Movement.inCutscene);
            // The ordinal list has four entries and is indexed only while found is below 5.
            Assert.Equal(found == 5 ? "\u300CYou found all of us!\u300D" : "\u300CYou found me " + new[] { "first", "second", "third", "fourth" }[i] + ".\u300D", lines[0]);
            Assert.Null(possessed[i].GetComponent<ActionPossessedObjectTouch>());
        }
        Assert.Equal("* You've obtained the Shard of Boredom", lines[lines.Count - 1]);
        Assert.Equal(1, game.totalMemoriesCollected);
        Assert.Equal(questItemTypes.EssenceOfBoredom, Assert.Single(game.questItems).type);
        Assert.Equal(shardTypes.boredom, Assert.Single(game.shards).type);
        // Uses == because Unity's overloaded equality treats destroyed objects as null.
        Assert.True(wisps[0] == null && largeWisp == null);
    }

    [Fact]
    public void TheForestIsRestoredFromTheCherryBlossomFlags()
    {
        Game game = World.NewGame();
        // Flags are set before the scene is built, so the controller restores from them at start.
        game.cherryBlossomStarted = true;
        game.cherryBlossomWispsFound[1] = true;
        RegisterCherryBlossom();
        // Once the quest has started, the quest-start object is gone.
        Assert.True(questStart == null);
        // The found wisp's object loses its touch action; an unfound one keeps it with its wisp
        // parked on it.
        Assert.Null(possessed[1].GetComponent<ActionPossessedObjectTouch>());
        Assert.NotNull(possessed[2].GetComponent<ActionPossessedObjectTouch>());
        Assert.Equal(possessed[2].transform.position, wisps[2].transform.position);

        game.cherryBlossomCompleted = true;
        // Reloading with the quest completed removes the wisps.
        Load("Forest");
        Step();
        Assert.True(wisps[0] == null);
    }

    SnakeGodCutsceneController snake;
    GameObject[] guards, blockages, bones;
    GameObject head, stranger, trail;

    void RegisterSnakeGod()
    {
        Scene("Naraka - Former Snake God", () =>
        {
            w = World.Overworld(new Vector3(0, -8, 0), clock: true);
            guards = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                // Each guard walks from (10,i,0) to (12,i,0), away from the quest objects.
                BezierSpline path = World.StraightSpline("Guard Path " + i, new Vector3(10, i, 0), new Vector3(12, i, 0));
                guards[i] = World.Obj("Guard " + i, new Vector3(10, i, 0), w.Locator.transform);
                guards[i].AddComponent<SerializedObject>();
                guards[i].AddComponent<Animator>();
                guards[i].AddComponent<SpriteRenderer>();
                World.Add<NPCMovement>(guards[i], n => n.path = path);
            }
            blockages = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                // Blockages sit at y 2.8, bones at y 5.8 and the head at y 8.8, each reachable
                // with ZAt from 0.8 below.
                blockages[i] = World.Interactable("Blockage " + i, new Vector3(3 * i, 2.8f, 0));
                World.Obj("Rubble", default(Vector3), blockages[i].transform).AddComponent<SpriteRenderer>();
                // The number is 1-based: Blockage 0 pairs with triggerBlockage1 and Blockage 1
                // with triggerBlockage2, as the tests expect.
                int number = i + 1;
                World.Add<ActionMoveBlockage>(blockages[i], a => a.blockageNumber = number);
            }
            bones = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                bones[i] = World.Interactable("Bone " + i, new Vector3(3 * i, 5.8f, 0));
                bones[i].AddComponent<Animation>();
                int number = i + 1;
                World.Add<ActionSnakePiecePush>(bones[i], a => a.boneNumber = number);
            }
            head = World.Interactable("Snake Head", new Vector3(0, 8.8f, 0));
            head.AddComponent<ActionSnakeGod>();
            stranger = World.Obj("Stranger", new Vector3(0, -4, 0));
            trail = World.Obj("Trail Start", new Vector3(0, 1, 0));
            // Moving the player to (0,-6,0) lands on this trigger and starts the stranger's scene.
            GameObject trigger = World.Obj("Stranger Trigger", new Vector3(0, -6, 0));
            trigger.AddComponent<BoxCollider2D>().isTrigger = true;
            World.Add<SnakeGodCutsceneTrigger>(trigger, t => t.sceneNum = 1);
            snake = World.Add<SnakeGodCutsceneController>(World.Obj("Snake Cutscenes"), c =>
            {
                c.enemies = guards;
                c.blockages = blockages;
                c.bones = bones;
                c.snakeHead = head;
                c.stranger = stranger.transform;
                c.pathStart = trail.transform;
            });
        });
        Load("Naraka - Former Snake God");
        Step();
    }

    /// <summary>
    /// Places the player under the target facing up, presses Z, and returns the lines shown until
    /// done holds.
    /// </summary>
    List<string> ZAt(GameObject target, System.Func<bool> done)
    {
        w.Player.transform.position = target.transform.position - new Vector3(0, 0.8f, 0);
        w.PlayerAnim.SetFloat("input_x", 0);
        w.PlayerAnim.SetFloat("input_y", 1);
        Press(KeyCode.Z);
        // PlayThrough fails the test if done is not reached in time.
        return PlayThrough(w.Line, done);
    }

    [Fact]
    public void TheSnakeGodIsMadeWholeBoneByBoneAndGivesTheShardOfDenial()
    {
        Game game = World.NewGame();
        RegisterSnakeGod();
        // Before the stranger has spoken, the blockage shows nothing and its flag stays unset.
        Assert.Empty(ZAt(blockages[0], () => !w.Movement.inCutscene));
        Assert.False(game.triggerBlockage1);

        w.Player.transform.position = new Vector3(0, -6, 0);
        Step(2);
        List<string> lines = PlayThrough(w.Line, () => game.triggerSnakeGodStarted && !w.Movement.inCutscene);
        Assert.Equal(new List<string> { "\u300CYou there, traveler.\u300D", "\u300CThe remains of the snake god lie scattered on this path.\u300D", "\u300CThe path starts over there.\u300D" }, lines);
        // The stranger is destroyed once the intro ends.
        Assert.True(stranger == null);

        // Clearing a blockage destroys it after one line.
        Assert.Equal(new List<string> { "* The way is clear now." }, ZAt(blockages[0], () => blockages[0] == null && !w.Movement.inCutscene));
        Assert.True(game.triggerBlockage1);

        lines = ZAt(bones[0], () => game.triggerBone1 && !w.Movement.inCutscene);
        Assert.Equal(new List<string> { "* You find a piece of the snake god's remains.", "\u300COne piece returned.\u300D", "* The guards seem more restless." }, lines);
        Assert.True(bones[0] == null);
        // After the first bone the guards speed up to 0.2 and rest 8 seconds; after all three
        // bones the speed is 0.3.
        Assert.Equal(0.2f, guards[0].GetComponent<NPCMovement>().moveSpeed, 3);
        Assert.Equal(8f, guards[1].GetComponent<NPCMovement>().restingTime);
        // Control of the camera returns to the player after the bone cutscene.
        Assert.Same(w.Player.transform, CameraFollow.Instance.target);

        ZAt(bones[1], () => game.triggerBone2 && !w.Movement.inCutscene);
        ZAt(bones[2], () => game.triggerBone3 && !w.Movement.inCutscene);
        Assert.Equal(0.3f, guards[0].GetComponent<NPCMovement>().moveSpeed, 3);

        lines = ZAt(head, () => game.triggerSnakeGodFinished && !w.Movement.inCutscene);
        Assert.Equal(new List<string> { "* You find the snake god's skull.", "\u300CI am whole again.\u300D", "* You've obtained the Essence of Denial", "* You've obtained the Shard of Denial" }, lines);
        Assert.Equal(1, game.totalMemoriesCollected);
        Assert.Equal(questItemTypes.EssenceOfDenial, Assert.Single(game.questItems).type);
        Assert.Equal(shardTypes.denial, Assert.Single(game.shards).type);
        // Once finished, the head gives no further lines.
        Assert.Empty(ZAt(head, () => !w.Movement.inCutscene));
    }

    [Fact]
    public void TheShrineIsRestoredFromTheSnakeGodFlags()
    {
        Game game = World.NewGame();
        game.triggerSnakeGodStarted = true;
        game.triggerBlockage2 = true;
        game.triggerBone1 = true;
        RegisterSnakeGod();
        // Only the objects named by the set flags are gone; the others remain.
        Assert.True(stranger == null && blockages[1] == null && bones[0] == null);
        Assert.False(blockages[0] == null || bones[1] == null || bones[2] == null);
        Assert.Equal(0.2f, guards[0].GetComponent<NPCMovement>().moveSpeed, 3);

        game.triggerSnakeGodFinished = true;
        Load("Naraka - Former Snake God");
        Step();
        Assert.True(blockages[0] == null && bones[2] == null && stranger == null);
        Assert.Equal(0.3f, guards[1].GetComponent<NPCMovement>().moveSpeed, 3);
        Assert.Equal(6f, guards[1].GetComponent<NPCMovement>().restingTime);
        // After completion the head has no ActionReceiver left to interact with.
        Assert.Null(head.GetComponent<ActionReceiver>());
    }
}
