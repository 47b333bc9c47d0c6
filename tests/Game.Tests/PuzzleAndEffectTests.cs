/*
 * Tests the cavern puzzle parts and the scene effects by placing objects in a freshly built
 * overworld and stepping frames. Enter always starts a new game, puts the player at x -0.45 with a
 * slow speed of 0.5, and runs the optional objects action inside the scene builder. Tile makes a
 * worn-ground tile on the Wornground layer with an ActivatableObject that the tests expect to be
 * on while a block rests there. Block makes a 0.5-unit pushable box, matching the 0.5 tile spacing
 * the tests use. Later tests check activation links, light, screen shake, ground tiling, draw
 * order, static, footprints and distance-based loading.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PuzzleAndEffectTests : SceneTest
{
    World w;

    void Enter(string scene, System.Action objects = null)
    {
        World.NewGame();
        Scene(scene, () =>
        {
            w = World.Overworld(new Vector3(-0.45f, 0, 0));
            w.Movement.speed = 0.5f;
            if (objects != null)
                objects();
        });
        Load(scene);
        Step();
    }

    static WorngroundController Tile(string name, Vector3 position, WornGroundType type, bool plate = false)
    {
        GameObject tile = World.Obj(name, position);
        tile.layer = LayerMask.NameToLayer("Wornground");
        tile.AddComponent<ActivatableObject>();
        return World.Add<WorngroundController>(tile, t =>
        {
            t.type = type;
            t.isPressurePlate = plate;
        });
    }

    static PushController Block(Vector3 position)
    {
        GameObject block = World.Obj("Block", position);
        block.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        return block.AddComponent<PushController>();
    }

    [Fact]
    public void KeepingOnPushingSlidesABlockOneTileAlongTheWornGround()
    {
        WorngroundController from = null, to = null;
        PushController block = null;
        Enter("Cavern", () =>
        {
            from = Tile("Tile A", Vector3.zero, WornGroundType.Both);
            to = Tile("Tile B", new Vector3(0.5f, 0, 0), WornGroundType.Both);
            block = Block(Vector3.zero);
        });
        // Once the scene loads, Tile B, 0.5 to the east, is linked as Tile A's east neighbour, and
        // Tile A starts with the block on it.
        Assert.Same(to, from.eastGroundController);
        Assert.True(from.isObjectOn);

        // At walking speed, held all along: the player stays at the block's face, which stops it
        // once the block has no tile left to slide to.
        w.Movement.speed = 2f;
        Input.SetKey(KeyCode.RightArrow, true);
        for (int frame = 1; frame <= 120; frame++)
        {
            Step();
            // Every frame, the player's right edge at x + 0.25 must stay left of the block's left
            // edge at x - 0.25, with 1e-4 of slack; the message names the failing frame.
            Assert.True(w.Player.transform.position.x + 0.25f <= block.transform.position.x - 0.25f + 1e-4f, "player inside the block at frame " + frame);
            // By frame 27 of steady pushing, the block is sliding.
            if (frame == 27)
                Assert.True(block.pushing);
        }
        Input.SetKey(KeyCode.RightArrow, false);
        Step(30);

        // The block ends one tile over at 0.5, and the player stops at 0, where its right edge
        // meets the block's left edge: 0 + 0.25 = 0.5 - 0.25.
        Assert.Equal(new Vector3(0.5f, 0, 0), block.transform.position);
        Assert.Equal(0f, w.Player.transform.position.x, 3);
        Assert.False(block.pushing);
        Assert.False(from.isObjectOn);
        Assert.True(to.isObjectOn);
        // Activity follows the block: the tile it left switches off and the tile it reached
        // switches on.
        Assert.False(from.GetComponent<ActivatableObject>().isActive);
        Assert.True(to.GetComponent<ActivatableObject>().isActive);
    }

    [Fact]
    public void ABlockStaysWhenThePushIsShortAcrossTheGrainOrIntoAnOccupiedTile()
    {
        WorngroundController start = null;
        PushController block = null, other = null;
        Enter("Cavern", () =>
        {
            // Tile A lets blocks slide only left or right, Tile B to its east is taken by the
            // second block, and Tile C lies above it.
            start = Tile("Tile A", Vector3.zero, WornGroundType.LeftRight);
            Tile("Tile B", new Vector3(0.5f, 0, 0), WornGroundType.Both);
            Tile("Tile C", new Vector3(0, 0.5f, 0), WornGroundType.Both);
            block = Block(Vector3.zero);
            other = Block(new Vector3(0.5f, 0, 0));
        });

        // Ten frames at speed 0.5 is too short a push, so the block stays put.
        Hold(KeyCode.RightArrow, 10);
        Step(40);
        Assert.Equal(Vector3.zero, block.transform.position);

        w.Player.transform.position = new Vector3(-0.45f, 0, 0);
        // A longer push to the right still leaves the block in place, because Tile B holds the
        // other block.
        Hold(KeyCode.RightArrow, 27);
        Step(60);
        Assert.Equal(Vector3.zero, block.transform.position);
        Assert.False(block.pushing);

        w.Player.transform.position = new Vector3(0, -0.45f, 0);
        // Pushing up from below aims at Tile C, across Tile A's left-right grain, so the block
        // stays and Tile A still counts it.
        Hold(KeyCode.UpArrow, 27);
        Step(60);
        Assert.Equal(Vector3.zero, block.transform.position);
        Assert.True(start.isObjectOn);
    }

    [Fact]
    public void APressurePlateOpensItsWarpWhileThePlayerStandsOnIt()
    {
        WorngroundController plate = null;
        BoxCollider2D warp = null;
        Enter("Cavern", () =>
        {
            // The warp gate is its own ActivatableObject linked from the plate, and its collider
            // starts disabled while the gate is off.
            GameObject warper = World.Obj("Warper", new Vector3(5, 5, 0));
            warp = warper.AddComponent<BoxCollider2D>();
            warper.AddComponent<WarperController>();
            ActivatableObject gate = warper.AddComponent<ActivatableObject>();
            plate = Tile("Plate", new Vector3(3, 0, 0), WornGroundType.Both, plate: true);
            plate.GetComponent<ActivatableObject>().linkedActiveObjects = new[] { gate };
        });
        Assert.False(warp.enabled);

        // Putting the player on the plate and stepping twice switches the plate on and enables the
        // warp; moving the player off disables it again.
        w.Player.transform.position = new Vector3(3, 0, 0);
        Step(2);
        Assert.True(plate.isPlayerOn);
        Assert.True(warp.enabled);

        w.Player.transform.position = new Vector3(0, 0, 0);
        Step(2);
        Assert.False(warp.enabled);
    }

    [Fact]
    public void AnObjectActivatesOnlyWithItsPrerequisitesAndSwitchesItsLinkedObjects()
    {
        Enter("Cavern");
        ActivatableObject lever = World.Obj("Lever").AddComponent<ActivatableObject>();
        GameObject lampObject = World.Obj("Lamp");
        lampObject.AddComponent<Animator>();
        ActivatableObject lamp = lampObject.AddComponent<ActivatableObject>();
        ActivatableObject door = World.Obj("Door").AddComponent<ActivatableObject>();
        // The door lists the lever as a prerequisite, and the lever lists the lamp as linked.
        door.prereqActiveObjects.Add(lever);
        lever.linkedActiveObjects = new[] { lamp };
        Step();

        // While the lever is off, TryActivate on the door does nothing.
        door.TryActivate();
        Assert.False(door.isActive);

        // Activating the lever turns the lamp on, along with its Active animator flag, and meets
        // the door's prerequisite.
        lever.TryActivate();
        Assert.True(lamp.isActive);
        Assert.True(lamp.GetComponent<Animator>().GetBool("Active"));
        door.TryActivate();
        Assert.True(door.isActive);

        // Deactivating the lever turns the lamp back off.
        lever.TryDeactivate();
        Assert.False(lamp.isActive);
        Assert.False(lamp.GetComponent<Animator>().GetBool("Active"));
    }

    [Fact]
    public void ALightLightsWhatLiesBelowIt()
    {
        ActivatableObject lamp = null, crystal = null, statue = null;
        Enter("Cavern", () =>
        {
            GameObject light = World.Obj("Light", new Vector3(4, 4, 0));
            light.AddComponent<LightController>();
            lamp = light.AddComponent<ActivatableObject>();
            // The crystal is 0.8 straight below the light at (4, 4), and the statue at (6, 3.2) is
            // off to the side; both have colliders and activateOnLight set.
            GameObject below = World.Obj("Crystal", new Vector3(4, 3.2f, 0));
            below.AddComponent<BoxCollider2D>();
            crystal = World.Add<ActivatableObject>(below, a => a.activateOnLight = true);
            GameObject aside = World.Obj("Statue", new Vector3(6, 3.2f, 0));
            aside.AddComponent<BoxCollider2D>();
            statue = World.Add<ActivatableObject>(aside, a => a.activateOnLight = true);
        });
        Assert.False(crystal.isActive);

        lamp.TryActivate();
        // One step after each switch, the crystal follows the light and the statue stays off.
        Step();
        Assert.True(crystal.isActive);
        Assert.False(statue.isActive);

        lamp.TryDeactivate();
        Step();
        Assert.False(crystal.isActive);
    }

    [Fact]
    public void EffectsRunByThemselves()
    {
        GameObject shaker = null, tiles = null, low = null, high = null;
        StaticEvents glitch = null;
        Enter("Forest", () =>
        {
            shaker = World.Obj("Shaky Camera", new Vector3(1, 1, 0));
            shaker.AddComponent<ScreenShake>();
            glitch = World.Obj("Static").AddComponent<StaticEvents>();

            tiles = World.Obj("Ground", new Vector3(10, 10, 0));
            tiles.transform.localScale = new Vector3(25, 12.5f, 1);
            tiles.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/MainSprites/Quit");
            World.Add<GroundTiler>(tiles, g =>
            {
                g.gridX = 4;
                g.gridY = 2;
            });

            low = World.Obj("Low Tree", new Vector3(0, -2, 0));
            low.AddComponent<SpriteRenderer>();
            low.AddComponent<DynamicLayer>();
            high = World.Obj("High Tree", new Vector3(0, 2, 0));
            high.AddComponent<SpriteRenderer>();
            high.AddComponent<DynamicLayer>();
        });

        // Each step the shake moves the object but keeps it within 0.01 of its start at (1, 1, 0);
        // once disabled, it stays where it is.
        Vector3 shaken = shaker.transform.position;
        Step();
        Assert.NotEqual(shaken, shaker.transform.position);
        Assert.True(Vector3.Distance(shaker.transform.position, new Vector3(1, 1, 0)) <= 0.01f);
        shaker.GetComponent<ScreenShake>().enabled = false;
        shaken = shaker.transform.position;
        Step();
        Assert.Equal(shaken, shaker.transform.position);

        // The 4 by 2 grid makes 8 child tiles and hides the original renderer, and the last child,
        // index 7, sits at (7, 9, 0).
        Assert.Equal(8, tiles.transform.childCount);
        Assert.False(tiles.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(new Vector3(7, 9, 0), tiles.transform.GetChild(7).position);

        // The tree lower down, at y -2, gets a higher sorting order than the one at y 2, so it
        // draws in front.
        Assert.True(low.GetComponent<SpriteRenderer>().sortingOrder > high.GetComponent<SpriteRenderer>().sortingOrder);

        // In Forest the static starts off, unlike in End Of World.
        Assert.False(glitch.on);
        List<bool> states = new List<bool>();
        // Sixty-four samples, one every half second, cover 32 seconds.
        for (int second = 0; second < 64; second++)
        {
            Seconds(0.5f);
            states.Add(glitch.on);
        }
        // IndexOf gives -1 if the static never came on, which fails the range check. The first
        // sample that is on must be index 39 or later, taken after 20 seconds. Among the six
        // samples starting there, at least one must be off, so GetRange needs six samples from
        // that index.
        int firstOn = states.IndexOf(true);
        Assert.InRange(firstOn, 39, 121);
        Assert.Contains(false, states.GetRange(firstOn, 6));
    }

    [Fact]
    public void StaticIsAlwaysOnAtTheEndOfTheWorld()
    {
        StaticEvents glitch = null;
        Enter("End Of World", () => glitch = World.Obj("Static").AddComponent<StaticEvents>());
        // In End Of World the static is already on once the scene has loaded and stepped once.
        Assert.True(glitch.on);
    }

    [Fact]
    public void FootprintsAreLeftWhileWalkingAndFadeAway()
    {
        Enter("Snow Village", () =>
        {
            // The four print prefabs sit under the Prefabs parent, and the zero count before
            // walking shows they are not found as live renderers.
            Transform prefabs = World.Prefabs();
            GameObject[] Prints(string name)
            {
                GameObject left = World.Obj(name + " Left", default(Vector3), prefabs);
                left.AddComponent<SpriteRenderer>();
                GameObject right = World.Obj(name + " Right", default(Vector3), prefabs);
                right.AddComponent<SpriteRenderer>();
                return new[] { left, right };
            }
            World.Add<FootprintGenerator>(w.Player, f =>
            {
                f.cloneUpDown = Prints("Print Up");
                f.cloneLeftRight = Prints("Print Side");
            });
        });
        // Counts renderers whose names start with Print, which covers both up and side copies.
        int Prints() { return System.Array.FindAll(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name.StartsWith("Print")).Length; }

        Step(10);
        Assert.Equal(0, Prints());
        // Thirty frames of walking up leave five to seven prints on the Weird Things sorting
        // layer, and all are gone 2.2 seconds later.
        Hold(KeyCode.UpArrow, 30);
        Assert.InRange(Prints(), 5, 7);
        SpriteRenderer print = System.Array.Find(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name.StartsWith("Print Up"));
        Assert.Equal("Weird Things", print.sortingLayerName);
        Seconds(2.2f);
        Assert.Equal(0, Prints());
    }

    [Fact]
    public void LoadersHideFarObjectsAndShowThemWhenThePlayerComesNear()
    {
        GameObject near = null, far = null, nearFast = null, farFast = null, lone = null;
        Enter("Forest", () =>
        {
            // Two trees are grouped under a DynamicLoader: the near one at x 5 and the far one at
            // x 60.
            DynamicLoader loader = World.Obj("Loader").AddComponent<DynamicLoader>();
            GameObject group = World.Obj("Trees", default(Vector3), loader.transform);
            near = World.Obj("Near Tree", new Vector3(5, 0, 0), group.transform);
            far = World.Obj("Far Tree", new Vector3(60, 0, 0), group.transform);

            // The faster loader uses a tracking distance of 20; its near rock is 5 from the origin
            // and its far rock 60.
            DynamicLoaderFaster fast = World.Add<DynamicLoaderFaster>(World.Obj("Fast Loader"), f => f.trackingDist = 20);
            GameObject rocks = World.Obj("Rocks", default(Vector3), fast.transform);
            nearFast = World.Obj("Near Rock", new Vector3(0, 5, 0), rocks.transform);
            farFast = World.Obj("Far Rock", new Vector3(60, 5, 0), rocks.transform);

            // Nothing of this loader is in range on either axis at start.
            DynamicLoader emptyAtStart = World.Obj("Empty Loader").AddComponent<DynamicLoader>();
            lone = World.Obj("Lone Rock", new Vector3(40, 30, 0), World.Obj("Boulders", default(Vector3), emptyAtStart.transform).transform);
        });
        // At the start, only the objects near the origin are active.
        Assert.False(lone.activeSelf);
        Assert.True(near.activeSelf);
        Assert.False(far.activeSelf);
        Assert.True(nearFast.activeSelf);
        Assert.False(farFast.activeSelf);

        // At (55, 0) the far objects are about 5 away and the near ones 50 or more, so after four
        // steps the two swap. The lone rock is 15 and 30 away on the two axes and stays hidden.
        w.Player.transform.position = new Vector3(55, 0, 0);
        Step(4);
        Assert.False(near.activeSelf);
        Assert.True(far.activeSelf);
        Assert.False(nearFast.activeSelf);
        Assert.True(farFast.activeSelf);
        Assert.False(lone.activeSelf);

        // At (50, 25) the lone rock is 10 and 5 away on the two axes and shows; back at the origin
        // it hides again.
        w.Player.transform.position = new Vector3(50, 25, 0);
        Step(4);
        Assert.True(lone.activeSelf);
        w.Player.transform.position = Vector3.zero;
        Step(4);
        Assert.False(lone.activeSelf);
    }
}
