/*
 * Assembles a whole battle scene from code for the tests. Build makes the camera with its blit
 * material, the dialogue box, four lane splines and arrow fields, the arrow and hit prefabs, the
 * DDR generator and arrow checker, the enemy, the HUD and the item menu, and last the turn
 * controller of the requested type. Every part is reachable through the returned Battle. The
 * caller's setup and enemy callbacks run after the defaults are assigned, so they can override any
 * of them. Count and Arrows inspect the running scene afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds a battle scene in code as the battle scenes hold it: the turn controller with its menu
/// objects and PlayerFightSequence, the enemy with its attack phases, the HP texts, the arrow
/// generator with RhythmTool and a music clip of short low clicks, the four lanes and fields, the
/// arrow checker with its hit texts, and the battle item menu.
/// </summary>
public class Battle
{
    /// <summary>
    /// Key for each lane in lane-index order, matching the ends array in Build: lane 0 points up, 1
    /// right, 2 down and 3 left.
    /// </summary>
    public static readonly KeyCode[] LaneKeys = { KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow };

    public TurnController Turn;
    public PlayerFightSequence Player;
    public EnemyFightSequence Enemy;
    public CharacterManager Characters;
    public DDRGeneration Ddr;
    public ArrowChecker Checker;
    public DialogueText Dialogue;
    public Text Line, PlayerHP, EnemyHP;
    public GameObject ArrowsParent, ItemCanvas, Camera;
    public Material Transition;
    public BezierSpline[] Lanes;
    public AudioClip Music;

    /// <summary>Low clicks (100 Hz, 50 ms) every <paramref name="every"/> seconds from the first one on.</summary>
    public static AudioClip Clicks(float seconds, float first, float every)
    {
        // Samples per second. One click lasts rate / 20 = 400 samples, which is 50 ms, and at 100
        // Hz that is exactly five sine periods.
        const int rate = 8000;
        AudioClip clip = AudioClip.Create("music", (int)(seconds * rate), 1, rate, false);
        float[] samples = new float[clip.samples];
        // The loop stops 0.1 s before the end so a 400-sample click written from sample (int)(t *
        // rate) never runs past the buffer. For example, Clicks(60, 0.5f, 0.5f) writes clicks at
        // 0.5, 1.0 … 59.5 s, 119 in all, and the last one fills samples 476000 to 476399 of
        // 480000.
        for (float t = first; t < seconds - 0.1f; t += every)
            for (int i = 0; i < rate / 20; i++)
                samples[(int)(t * rate) + i] = (float)Math.Sin(2 * Math.PI * 100 * i / rate);
        clip.SetData(samples, 0);
        return clip;
    }

    /// <summary>
    /// The defaults of 4 s, 10 damage per arrow and 30-frame paths are the same numbers Build gives
    /// the player's attacks. Every arrow path is one of the given lanes, and the sprite array is
    /// empty.
    /// </summary>
    public static Attack NewAttack(string name, BezierSpline[] lanes, float duration = 4f, int damage = 10, int pathFrames = 30)
    {
        return new Attack
        {
            nameOfAttack = name,
            attackArrowPaths = lanes,
            attackDuration = duration,
            attacksIndividualArrowDamage = damage,
            lengthOfPathsInFrames = pathFrames,
            attackArrowSprites = new Sprite[0],
            attackArrowThresholds = new float[] { .3f, 1000, 1000 }
        };
    }

    /// <summary>
    /// A menu entry with a sprite and a text, plus an inactive child named after it with "
    /// Highlight" appended.
    /// </summary>
    static GameObject MenuOption(string name, Transform parent)
    {
        GameObject option = World.Obj(name, default(Vector3), parent);
        option.AddComponent<SpriteRenderer>();
        option.AddComponent<Text>();
        World.Obj(name + " Highlight", default(Vector3), option.transform).SetActive(false);
        return option;
    }

    public static Battle Build<T>(string enemyName, Action<T> setup = null, Action<EnemyFightSequence> enemy = null) where T : TurnController
    {
        Battle b = new Battle();
        World.EnsureLoader();
        // 60 s of clicks every 0.5 s starting at 0.5 s; this is the only song DDRGeneration is
        // given.
        b.Music = Clicks(60, 0.5f, 0.5f);

        b.Camera = World.Obj("Main Camera", new Vector3(0, 0, -10));
        b.Camera.tag = "MainCamera";
        b.Camera.AddComponent<Camera>();
        b.Transition = new Material();
        World.Add<SimpleBlit>(b.Camera, s => s.TransitionMaterial = b.Transition);

        GameObject box = World.Obj("Battle Dialogue");
        box.AddComponent<Image>();
        b.Line = World.TextChild(box, "Line");
        World.TextChild(box, "Speaker");
        b.Dialogue = box.AddComponent<DialogueText>();

        b.Lanes = new BezierSpline[4];
        // Unit directions in LaneKeys order. Each lane runs inward from 8 units out to 2 units
        // out; lane 1, for example, goes from (8,0,0) through (6,0,0) and (4,0,0) to (2,0,0).
        Vector3[] ends = { new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(0, -1, 0), new Vector3(-1, 0, 0) };
        for (int i = 0; i < 4; i++)
            b.Lanes[i] = World.Spline("Lane " + i, ends[i] * 8, ends[i] * 6, ends[i] * 4, ends[i] * 2);
        GameObject[] fields = new GameObject[4];
        for (int i = 0; i < 4; i++)
            fields[i] = World.Obj("Field " + i);

        Transform prefabs = World.Prefabs();
        GameObject arrow = World.Obj("Arrow", default(Vector3), prefabs);
        arrow.AddComponent<SpriteRenderer>();
        arrow.AddComponent<Arrow>();
        GameObject[] hits = new GameObject[4];
        // One hit prefab per HitTypes value, stored at that value's integer index, so the enum's
        // values must lie in 0 to 3. Count finds their copies by name.
        foreach (HitTypes type in Enum.GetValues(typeof(HitTypes)))
            hits[(int)type] = World.Obj(type.ToString(), default(Vector3), prefabs);

        b.ArrowsParent = World.Obj("Arrows");
        GameObject ddr = World.Obj("DDR");
        ddr.AddComponent<AudioSource>();
        ddr.AddComponent<RhythmTool>();
        b.Ddr = World.Add<DDRGeneration>(ddr, d =>
        {
            d.arrowsParent = b.ArrowsParent;
            d.arrowPrefab = arrow;
            d.arrowFields = fields;
            d.musicToPlay = new[] { b.Music };
        });
        b.Checker = World.Add<ArrowChecker>(World.Obj("Arrow Checker"), c =>
        {
            c.arrowFields = fields;
            c.arrowHitSprites = hits;
        });

        b.Enemy = World.Add<EnemyFightSequence>(World.Obj("Enemy"), e =>
        {
            e.enemyName = enemyName;
            // The default enemy has a single phase whose grab bag names both attacks: Bite at 10
            // damage and Pounce at 20. The enemy callback runs afterwards and may replace this
            // phase.
            Phase phase = new Phase
            {
                attackGrabbag = new[] { 0, 1 },
                attacks = new[] { NewAttack("Bite", b.Lanes), NewAttack("Pounce", b.Lanes, damage: 20) }
            };
            e.attackPhases = new[] { phase };
            if (enemy != null)
                enemy(e);
        });

        GameObject hud = World.Obj("HUD");
        b.PlayerHP = World.TextChild(hud, "Player HP");
        b.EnemyHP = World.TextChild(hud, "Enemy HP");
        // CharacterManager is given the same text objects that Battle exposes as PlayerHP and
        // EnemyHP.
        b.Characters = World.Add<CharacterManager>(hud, c =>
        {
            c.Dialogue = b.Dialogue;
            c.PlayerNameText = World.TextChild(hud, "Player Name");
            c.PlayerHPText = b.PlayerHP;
            c.EnemyNameText = World.TextChild(hud, "Enemy Name");
            c.EnemyHPText = b.EnemyHP;
        });

        BuildItemMenu(b, box);

        GameObject menu = World.Obj("Battle Menu");
        GameObject actionBox = World.Obj("Action Box", default(Vector3), menu.transform);
        actionBox.AddComponent<Animator>();
        GameObject controller = World.Obj("Turn Controller");
        b.Player = controller.AddComponent<PlayerFightSequence>();
        // Rewrites whatever attacks PlayerFightSequence already holds so they use the four lanes
        // and NewAttack's default duration, damage and path length.
        foreach (Attack attack in b.Player.attacks)
        {
            attack.attackArrowPaths = b.Lanes;
            attack.attackDuration = 4;
            attack.attacksIndividualArrowDamage = 10;
            attack.lengthOfPathsInFrames = 30;
        }
        b.Turn = World.Add<T>(controller, t =>
        {
            t.camera = b.Camera;
            t.FIGHT = MenuOption("FIGHT", menu.transform);
            t.ACT = MenuOption("ACT", menu.transform);
            t.ITEM = MenuOption("ITEM", menu.transform);
            t.FLEE = MenuOption("FLEE", menu.transform);
            // All four menus share one array of two blank sprites.
            t.FIGHTSprites = t.ACTSprites = t.ITEMSprites = t.FLEESprites = new[] { new Sprite(), new Sprite() };
            t.FIGHTOptions = World.Obj("FIGHT Options", default(Vector3), menu.transform);
            t.ACTOptions = World.Obj("ACT Options", default(Vector3), menu.transform);
            t.ITEMOptions = World.Obj("ITEM Options", default(Vector3), menu.transform);
            t.FLEEOptions = World.Obj("FLEE Options", default(Vector3), menu.transform);
            t.ACTOption1 = MenuOption("ACT 1", t.ACTOptions.transform);
            t.ACTOption2 = MenuOption("ACT 2", t.ACTOptions.transform);
            t.ACTOption3 = MenuOption("ACT 3", t.ACTOptions.transform);
            t.ACTOption4 = MenuOption("ACT 4", t.ACTOptions.transform);
            t.Flee = MenuOption("Flee", t.FLEEOptions.transform);
            t.PlayerAttacks = new GameObject[4];
            for (int i = 0; i < 4; i++)
                t.PlayerAttacks[i] = MenuOption("Attack " + i, t.FIGHTOptions.transform);
            t.BattleScreen = World.Obj("Battle Screen");
            t.AttackScreen = World.Obj("Attack Screen");
            t.actionBox = actionBox;
            t.DialogueBox = b.Dialogue;
            t.enemyName = World.TextChild(menu, "Enemy Name");
            // Runs last so a test can replace any reference set above.
            if (setup != null)
                setup(t);
        });
        return b;
    }

    /// <summary>
    /// The item block is kept under the prefab holder as the list controller's template. The canvas
    /// is switched off at the end, so the item menu starts hidden.
    /// </summary>
    static void BuildItemMenu(Battle b, GameObject box)
    {
        GameObject root = World.Obj("Item Menu");
        b.ItemCanvas = World.Obj("Item Canvas", default(Vector3), root.transform);
        GameObject grid = World.Obj("Item Grid", default(Vector3), b.ItemCanvas.transform);
        grid.AddComponent<RectTransform>();
        GameObject block = World.Obj("Item Block", default(Vector3), World.Prefabs());
        block.AddComponent<Toggle>();
        Text label = World.TextChild(block, "Label");
        World.Add<ItemBlockController>(block, c => c.blockText = label);
        World.Add<ItemMenuListBlocksController>(root, c =>
        {
            c.grid = grid;
            c.upArrow = World.Obj("Item Up", default(Vector3), b.ItemCanvas.transform);
            c.downArrow = World.Obj("Item Down", default(Vector3), b.ItemCanvas.transform);
            c.blockPrefab = block;
        });
        World.Add<ItemMenuListBlocksSelectionController>(root, c => c.selectorArrow = World.Obj("Selector", default(Vector3), b.ItemCanvas.transform));
        root.AddComponent<EventSystem>();
        World.Add<ItemMenuController>(root, c =>
        {
            c.menuCanvas = b.ItemCanvas;
            c.DialogueBox = box;
            c.Dialogue = b.Dialogue;
        });
        b.ItemCanvas.SetActive(false);
    }

    /// <summary>
    /// Counts scene objects named after the hit type with Unity's "(Clone)" suffix, which are the
    /// instantiated hit texts. The prefab itself has no suffix and is not counted.
    /// </summary>
    public int Count(HitTypes type)
    {
        return Array.FindAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == type + "(Clone)").Length;
    }

    /// <summary>
    /// Snapshot of the Arrow components under ArrowsParent at call time; later spawns or removals
    /// don't change the returned list.
    /// </summary>
    public List<Arrow> Arrows()
    {
        return new List<Arrow>(ArrowsParent.GetComponentsInChildren<Arrow>());
    }
}
