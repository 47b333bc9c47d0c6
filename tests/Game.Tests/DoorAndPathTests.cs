/*
 * Overworld tests for warps, doors, level changes and walking NPCs. Each test registers scene
 * builders with Scene, loads one through Enter, and drives the player with held keys and presses,
 * stepping frames until a fade ends or the active scene changes. Every builder reassigns w, so
 * after a scene load w points at the new scene's player, camera, fader and the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DoorAndPathTests : SceneTest
{
    World w;

    /// <summary>
    /// A game is created only if none exists, so a test can set game data first. The builder makes
    /// the overworld before running objects, so objects may use w. After Load, one Step lets the
    /// scene start.
    /// </summary>
    void Enter(string scene, System.Action objects = null, bool clock = false)
    {
        if (Game.current == null)
            World.NewGame();
        Scene(scene, () =>
        {
            w = World.Overworld(Vector3.zero, clock);
            if (objects != null)
                objects();
        });
        Load(scene);
        Step();
    }

    /// <summary>
    /// A 0.5 × 0.5 trigger collider at the given spot for the player to walk into.
    /// </summary>
    static GameObject Trigger(string name, Vector3 position)
    {
        GameObject go = World.Obj(name, position);
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(0.5f, 0.5f);
        return go;
    }

    [Fact]
    public void AWarpFadesMovesThePlayerAndASignpostTakesThemToANewPlace()
    {
        Transform target = null;
        Enter("Forest", () =>
        {
            target = World.Obj("Clearing", new Vector3(10, 4, 0)).transform;
            World.Add<Warp>(Trigger("Warp", new Vector3(1, 0, 0)), p => p.warpTarget = target);
            World.Add<ActionDialogueNewLocation>(World.Interactable("Sign", new Vector3(10.8f, 4, 0)), a =>
            {
                a.dialogueRepoVariable = "SNAKE_GOD_STRANGER_3";
                a.sceneName = "Shrine";
                a.useNewPosition = true;
                a.newPosition = new Vector3(-3, 2, 0);
            });
        });
        Scene("Shrine", () => w = World.Overworld(Vector3.zero));

        // Walking right from the origin reaches the warp at x = 1 and starts a fade.
        Hold(KeyCode.RightArrow, 20);
        Assert.True(w.Fader.isFading);
        StepUntil(() => !w.Fader.isFading);
        Assert.Equal(target.position, w.Player.transform.position);
        Assert.Equal(10f, w.Camera.transform.position.x, 3);
        StepUntil(() => !w.Fader.isFading);

        // Facing right from (10,4) puts the sign at x = 10.8 within reach of the Z interaction.
        w.PlayerAnim.SetFloat("input_x", 1);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "The path starts over there." }, ReadAll(w));
        Assert.True(w.Movement.inCutscene);
        Assert.True(w.Transition.GetFloat("_Cutoff") > 0f);
        // The sign shows its line, locks the player in a cutscene and raises the transition
        // cutoff. It then loads Shrine, puts the player at newPosition and resets the cutoff to 0.
        StepUntil(() => ActiveScene == "Shrine", 200);
        Step(3);
        Assert.Equal(new Vector3(-3, 2, 0), w.Player.transform.position);
        Assert.Equal(0f, w.Transition.GetFloat("_Cutoff"));
    }

    [Fact]
    public void DoorsLeadToTheirRoomAndTheCavernDoorChecksThePuzzles()
    {
        Enter("Cavern", () =>
        {
            World.Add<WarpToNewRoom>(Trigger("Door", new Vector3(1, 0, 0)), d => d.sceneName = "Crystal Flowers Cavern - Entrance");
            World.Add<ActionLevelChange>(World.Interactable("Ladder", new Vector3(-0.8f, 0, 0)), a => a.level = "Forest");
            Trigger("Deep Door", new Vector3(0, -1f, 0)).AddComponent<WarpToNewRoomOrAriadna>();
        });
        Scene("Crystal Flowers Cavern - Entrance", () => w = World.Overworld(Vector3.zero));
        Scene("Forest", () => w = World.Overworld(Vector3.zero));
        Scene("Crystal Flowers Cavern - Floor 1", () => w = World.Overworld(Vector3.zero));
        Scene("Crystal Flowers Cavern - Final Floor", () => w = World.Overworld(Vector3.zero));

        Hold(KeyCode.RightArrow, 20);
        StepUntil(() => ActiveScene == "Crystal Flowers Cavern - Entrance", 120);

        Load("Cavern");
        // The ladder lies 0.8 to the player's left, so facing left and pressing Z reaches it; the
        // level change is asserted without any stepping.
        w.PlayerAnim.SetFloat("input_x", -1);
        Press(KeyCode.Z);
        Assert.Equal("Forest", ActiveScene);

        Load("Cavern");
        Hold(KeyCode.DownArrow, 20);
        StepUntil(() => ActiveScene == "Crystal Flowers Cavern - Floor 1", 120);

        // The deep door below the player leads to Floor 1 until triggerFinishedAllPuzzles is set,
        // and to the Final Floor after that.
        Game.current.triggerFinishedAllPuzzles = true;
        Load("Cavern");
        Hold(KeyCode.DownArrow, 20);
        StepUntil(() => ActiveScene == "Crystal Flowers Cavern - Final Floor", 120);
    }

    [Fact]
    public void AWarpToAPositionMovesOnlyThePlayer()
    {
        GameObject rock = null;
        Enter("Forest", () =>
        {
            rock = World.Obj("Rock", new Vector3(5, 0, 0));
            rock.AddComponent<BoxCollider2D>();
            GameObject warp = Trigger("Stairs", new Vector3(5, 0.5f, 0));
            warp.layer = World.InteractLayer;
            warp.AddComponent<ActionReceiver>();
            World.Add<WarpToPosition>(warp, p =>
            {
                p.warpTarget = new Vector3(0, 20, 0);
                // w is already set here because Enter's builder makes the overworld before calling
                // objects.
                p.player = w.Player;
            });
        });
        // At the origin the player touches no trigger, so nothing fades.
        Step(60);
        Assert.False(w.Fader.isFading);

        // Placing the player inside the stairs trigger warps only them; the rock at the same x has
        // to stay put.
        w.Player.transform.position = new Vector3(5, 0.3f, 0);
        Step();
        StepUntil(() => w.Player.transform.position == new Vector3(0, 20, 0), 120);
        StepUntil(() => !w.Fader.isFading);
        Assert.Equal(new Vector3(5, 0, 0), rock.transform.position);

        // Facing up and pressing Z reaches the same warp by interaction.
        w.Player.transform.position = new Vector3(5, 0, 0);
        w.PlayerAnim.SetFloat("input_y", 1);
        Press(KeyCode.Z);
        StepUntil(() => w.Player.transform.position == new Vector3(0, 20, 0), 120);
    }

    [Fact]
    public void PeopleRestThenWalkAStretchOfTheirPathAndKeepTheirPlace()
    {
        NPCMovement walker = null;
        Enter("Village", () =>
        {
            BezierSpline path = World.Spline("Path", new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0));
            // The spline is local to the path object, so it runs from (0,5) to (3,5). With evenly
            // spaced control points, its point at t is (3t, 5); t = 0.25, for example, gives
            // (0.75, 5, 0).
            path.transform.position = new Vector3(0, 5, 0);
            GameObject npc = World.Obj("Villager", new Vector3(0, 5, 0), w.Locator.transform);
            npc.AddComponent<SerializedObject>();
            npc.AddComponent<Animator>();
            npc.AddComponent<SpriteRenderer>();
            walker = World.Add<NPCMovement>(npc, n =>
            {
                n.path = path;
                n.restingTime = 1f;
                n.maxPathMotion = 0.5f;
                n.moveSpeed = 0.5f;
            });
        });
        Scene("Hut", () => World.Overworld(Vector3.zero));
        Animator anim = walker.GetComponent<Animator>();

        // Still inside the 1 s rest.
        Seconds(0.4f);
        Assert.Equal(new Vector3(0, 5, 0), walker.transform.position);
        StepUntil(() => anim.GetBool("iswalking"), 120);
        StepUntil(() => !anim.GetBool("iswalking"), 120);
        float place = walker.currentPathPosition;
        // Together the two ranges accept any place from 0.125 to 0.875.
        Assert.True(place >= 0.125f && place <= 0.5f || place >= 0.5f && place <= 0.875f);
        Assert.Equal(new Vector3(3 * place, 5, 0), walker.transform.position);

        // Leaving stores the place under the scene and object names, and coming back restores both
        // the place and the position.
        Load("Hut");
        Assert.Equal(place, Game.current.currentSceneStates["Village"].objects["Villager"].npcPathPosition);
        Load("Village");
        Step();
        Assert.Equal(place, walker.currentPathPosition);
        Assert.Equal(new Vector3(3 * place, 5, 0), walker.transform.position);
    }

    [Fact]
    public void NierFollowsHerPathByTheClock()
    {
        // Set before Enter, which keeps an existing game.
        World.NewGame().recentTimeForGame = 360;
        GameObject nier = null;
        Enter("Village", () =>
        {
            BezierSpline path = World.Spline("Path", new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 2, 0), new Vector3(0, 3, 0));
            nier = World.Obj("Nier", new Vector3(9, 9, 0));
            nier.AddComponent<Animator>();
            World.Add<NierPathController>(nier, n => n.path = path);
        }, clock: true);
        Assert.True(nier.GetComponent<Animator>().GetBool("iswalking"));
        // The path runs up the y axis from (0,0) to (0,3) and overrides Nier's placement at (9,9).
        Assert.Equal(0f, nier.transform.position.y, 1);

        // Minute 15*60 puts her halfway at y = 1.5, moving up; minute 24*60 puts her at the path's
        // end.
        w.Clock.curMinute = 15 * 60;
        Step();
        Assert.Equal(1.5f, nier.transform.position.y, 2);
        Assert.True(nier.GetComponent<Animator>().GetFloat("input_y") > 0);

        w.Clock.curMinute = 24 * 60;
        Step();
        Assert.Equal(new Vector3(0, 3, 0), nier.transform.position);
    }
}
