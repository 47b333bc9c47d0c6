/*
 * Builds in code the objects that scripts expect to find in an overworld scene, so tests can run
 * those scripts without a scene file. Overworld creates the camera with its blit and child fader,
 * then the dialogue box, the pause menu, the locator, the location box and the capture, then the
 * optional clock and timetable, and the player last. Add sets a component's fields while its
 * object is inactive, so they are in place before Awake runs. Menu.Build assembles the pause menu
 * under one root, and its readers report menu state through the list controller's static instance
 * and the current EventSystem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects an overworld scene holds for the scripts: the player, the dialogue
/// box, the pause menu, the fader under the main camera, the object locator, the location box and
/// the screen capture; optionally the clock and the timetable.
/// </summary>
public class World
{
    /// <summary>
    /// Interactable puts objects on this layer, and PlayerAction's mask is built from it as 1
    /// &lt;&lt; 10 = 1024, so both follow any change here.
    /// </summary>
    public const int InteractLayer = 10;

    public GameObject Player;
    public PlayerMovement Movement;
    public Animator PlayerAnim;
    public AudioSource PlayerAudio;
    public SpriteRenderer Alert;
    public DialogueText Dialogue;
    public GameObject DialogueBox;
    public Text Line;
    public Text Speaker;
    public ScreenFader Fader;
    public Camera Camera;
    public Material Transition;
    public ParentObjectLocator Locator;
    public LocationBoxController LocationBox;
    public Text LocationText;
    public ScreenCapture Capture;
    public AnalogClock Clock;
    public TimedEventController Timetable;
    public Menu Menu;

    /// <summary>
    /// The parent is attached with worldPositionStays false, and then position is assigned in world
    /// space, so the given position is always a world position whether or not there is a parent.
    /// </summary>
    public static GameObject Obj(string name, Vector3 position = default(Vector3), Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    /// <summary>Adds a component whose inspector fields are set before its Awake, as a scene has them.</summary>
    public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        // Unity defers Awake for a component added to an inactive object, so the setup runs first.
        // The saved activeSelf is restored afterwards, so an object that starts inactive stays
        // inactive. Under an inactive parent, Awake still waits after the restore.
        bool active = go.activeSelf;
        go.SetActive(false);
        T c = go.AddComponent<T>();
        if (setup != null)
            setup(c);
        go.SetActive(active);
        return c;
    }

    public static Text TextChild(GameObject parent, string name)
    {
        return Obj(name, default(Vector3), parent.transform).AddComponent<Text>();
    }

    public static AudioClip Clip(float seconds = 1f)
    {
        // Mono clip at 8000 samples per second: 1 second gives 8000 samples and 0.5 gives 4000.
        // The cast truncates any fractional sample.
        return AudioClip.Create("clip", (int)(seconds * 8000), 1, 8000, false);
    }

    /// <summary>A holder that is never active, for prefabs: its children are not in play, their copies are.</summary>
    public static Transform Prefabs()
    {
        // Each call makes a new holder, so prefabs built in separate calls do not share a parent.
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        return holder.transform;
    }

    public static BezierSpline Spline(string name, params Vector3[] points)
    {
        return Add<BezierSpline>(Obj(name), s =>
        {
            s.points = points;
            // One mode per curve end, using integer division: 4 points give (4 - 1) / 3 + 1 = 2
            // modes, and 7 points give 3.
            s.modes = new BezierControlPointMode[(points.Length - 1) / 3 + 1];
        });
    }

    /// <summary>A spline running straight from one point to another.</summary>
    public static BezierSpline StraightSpline(string name, Vector3 from, Vector3 to)
    {
        // The inner control points sit at the thirds of the segment, so the curve stays on the
        // line. From (0,0,0) to (3,0,0), the points are x = 0, 1, 2 and 3.
        Vector3 step = (to - from) / 3;
        return Spline(name, from, from + step, from + 2 * step, to);
    }

    public static void EnsureLoader()
    {
        // A loader is created only when SceneLoader.Instance is null, so repeated Overworld calls
        // in one test do not add a second loader.
        if (SceneLoader.Instance == null)
            new GameObject("SceneLoader").AddComponent<SceneLoader>();
    }

    public static Game NewGame(string name = "Aria")
    {
        // Returns whatever Game.current holds after SaveLoad.CreateNewGame has run with the given
        // name.
        SaveLoad.CreateNewGame(name);
        return Game.current;
    }

    public static World Overworld(Vector3 playerPosition, bool clock = false)
    {
        World w = new World();
        EnsureLoader();

        // The camera starts over the player's x and y with z at -10, in front of the z = 0 plane.
        // The MainCamera tag lets Camera.main find it.
        GameObject camera = Obj("Main Camera", new Vector3(playerPosition.x, playerPosition.y, -10));
        camera.tag = "MainCamera";
        w.Camera = camera.AddComponent<Camera>();
        camera.AddComponent<CameraFollow>();
        w.Transition = new Material();
        // The material goes through Add so SimpleBlit has it before Awake. The same instance stays
        // in w.Transition, where tests can reach it.
        Add<SimpleBlit>(camera, b => b.TransitionMaterial = w.Transition);

        // The fader is a child of the camera and is tagged "Fader". Both clips below get an
        // AnimationComplete event at 0.5.
        GameObject fader = Obj("Fader", default(Vector3), camera.transform);
        fader.tag = "Fader";
        Animator fade = fader.AddComponent<Animator>();
        fade.SetClipEvent("FadeOut", 0.5f, "AnimationComplete");
        fade.SetClipEvent("FadeIn", 0.5f, "AnimationComplete");
        w.Fader = fader.AddComponent<ScreenFader>();

        w.MakeDialogueBox();

        w.Menu = Menu.Build();

        w.Locator = Obj("Objects").AddComponent<ParentObjectLocator>();
        GameObject location = Obj("Location Box");
        location.AddComponent<Animator>();
        w.LocationText = TextChild(location, "Name");
        w.LocationBox = location.AddComponent<LocationBoxController>();
        GameObject capture = Obj("Screen Capture");
        capture.AddComponent<Animator>();
        w.Capture = capture.AddComponent<ScreenCapture>();

        // The timetable and the clock with its Hand child exist only when clock is true. Otherwise
        // Clock and Timetable stay null.
        if (clock)
        {
            w.Timetable = Obj("Timetable").AddComponent<TimedEventController>();
            GameObject clockUi = Obj("Clock");
            clockUi.AddComponent<Image>();
            Obj("Hand", default(Vector3), clockUi.transform).AddComponent<Image>();
            w.Clock = clockUi.AddComponent<AnalogClock>();
        }

        w.Player = Obj("Player", playerPosition);
        w.Player.tag = "Player";
        w.PlayerAnim = w.Player.AddComponent<Animator>();
        w.PlayerAudio = w.Player.AddComponent<AudioSource>();
        // The 0.5 by 0.5 box matches the collider that Interactable gives objects.
        w.Player.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        w.Player.AddComponent<Rigidbody2D>();
        // Speed and one short clip for each footstep array are set before PlayerMovement's Awake.
        w.Movement = Add<PlayerMovement>(w.Player, m =>
        {
            m.speed = 2f;
            m.grass = new[] { Clip() };
            m.floor = new[] { Clip() };
        });
        w.Alert = Obj("Alert", default(Vector3), w.Player.transform).AddComponent<SpriteRenderer>();
        // The alert sprite starts hidden. PlayerAction receives its GameObject as the alert.
        w.Alert.enabled = false;
        Add<PlayerAction>(w.Player, a =>
        {
            a.alert = w.Alert.gameObject;
            a.interactDist = 1f;
            // Interaction reaches 1 unit and uses only the layer mask built from InteractLayer.
            a.interactLayer = 1 << InteractLayer;
        });
        return w;
    }

    /// <summary>The box tagged "Dialogue Box" with its DialogueText, a Text for the line and one for the speaker.</summary>
    public World MakeDialogueBox()
    {
        // Each call builds a new tagged box and overwrites these fields, leaving any earlier box
        // in the scene. Returning this allows chaining.
        DialogueBox = Obj("Dialogue Box");
        DialogueBox.tag = "Dialogue Box";
        DialogueBox.AddComponent<Image>();
        Line = TextChild(DialogueBox, "Line");
        Speaker = TextChild(DialogueBox, "Speaker");
        Dialogue = DialogueBox.AddComponent<DialogueText>();
        return this;
    }

    /// <summary>An object the player can face and press Z at.</summary>
    public static GameObject Interactable(string name, Vector3 position, Transform parent = null)
    {
        GameObject go = Obj(name, position, parent);
        // Without this layer, the player's interact mask would not see the object.
        go.layer = InteractLayer;
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        go.AddComponent<ActionReceiver>();
        return go;
    }

    /// <summary>The two option boxes of a two-choice prompt, each an Image with a Text.</summary>
    public static GameObject OptionBox(string name)
    {
        GameObject box = Obj(name);
        // The Image starts disabled, and a Label Text child holds the option's words.
        box.AddComponent<Image>().enabled = false;
        TextChild(box, "Label");
        return box;
    }
}

/// <summary>The pause menu's objects as the overworld scenes hold them.</summary>
public class Menu
{
    public MenuController Controller;
    public GameObject Canvas;
    public GameObject Grid;
    public GameObject UpArrow, DownArrow;
    public Text[] ControlLines;
    public Text XLine;

    public static Menu Build()
    {
        Menu m = new Menu();
        GameObject root = World.Obj("Menu");
        m.Canvas = World.Obj("Menu Canvas", default(Vector3), root.transform);
        // Both local helpers parent their new object to the canvas, which is captured from m.
        Text Label(string name) { return World.TextChild(m.Canvas, name); }
        Image Picture(string name) { return World.Obj(name, default(Vector3), m.Canvas.transform).AddComponent<Image>(); }

        m.Grid = World.Obj("Grid", default(Vector3), m.Canvas.transform);
        // Adding a RectTransform replaces the plain Transform, so the grid can lay out UI
        // children.
        m.Grid.AddComponent<RectTransform>();
        m.UpArrow = World.Obj("Up Arrow", default(Vector3), m.Canvas.transform);
        m.DownArrow = World.Obj("Down Arrow", default(Vector3), m.Canvas.transform);

        // The block sits under a never-active holder, so it does not run itself and only its
        // copies do. BlockController still gets its Text and Image before any copy wakes.
        GameObject block = World.Obj("Block", default(Vector3), World.Prefabs());
        block.AddComponent<Toggle>();
        Image blockImage = block.AddComponent<Image>();
        Text blockText = World.TextChild(block, "Label");
        World.Add<BlockController>(block, b =>
        {
            b.blockText = blockText;
            b.blockImage = blockImage;
        });

        m.ControlLines = new[] { Label("Control 1"), Label("Control 2"), Label("Control 3"), Label("Control 4") };
        m.XLine = Label("X Line");
        World.Add<MenuControlLinesController>(root, c =>
        {
            c.controlLinesText = m.ControlLines;
            c.xLine = m.XLine;
            c.wasdLine = Label("WASD Line");
        });
        World.Add<MenuListBlocksController>(root, c =>
        {
            c.grid = m.Grid;
            c.upArrow = m.UpArrow;
            c.downArrow = m.DownArrow;
            c.blockPrefab = block;
        });
        root.AddComponent<MenuListBlocksSelectionController>();
        // Selected reads the selection through EventSystem.current.
        root.AddComponent<EventSystem>();
        // The root is active, so each component added through Add wakes with its fields already
        // set.
        m.Controller = World.Add<MenuController>(root, c =>
        {
            c.menuCanvas = m.Canvas;
            c.listHeaderText = Label("List Header");
            c.descriptionHeaderText = Label("Description Header");
            c.descriptionBodyText = Label("Description Body");
            c.iconLeftText = Label("Icon Left Text");
            c.iconRightText = Label("Icon Right Text");
            c.iconImage = Picture("Icon");
            c.iconLeftImage = Picture("Icon Left");
            c.iconRightImage = Picture("Icon Right");
            c.mainIcon = new Sprite();
            c.valueCircle = new Sprite();
        });
        // The canvas is hidden only after everything is wired, so the menu starts closed.
        m.Canvas.SetActive(false);
        return m;
    }

    public List<string> BlockLabels()
    {
        List<string> labels = new List<string>();
        // Labels come in currentBlocks order. Each block must carry a BlockController.
        foreach (GameObject block in MenuListBlocksController.menuListBlocksController.currentBlocks)
            labels.Add(block.GetComponent<BlockController>().blockText.text);
        return labels;
    }

    public string Selected()
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        // Returns null when nothing is selected. Otherwise the selected object must have a
        // BlockController.
        return selected == null ? null : selected.GetComponent<BlockController>().blockText.text;
    }
}
