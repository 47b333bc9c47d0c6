using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the battle tests: an overworld the enemy stands in, its battle scene, and the moves a
/// player makes in a battle.
/// </summary>
public abstract class BattleTest : SceneTest
{
    protected World w;
    protected Battle b;
    protected GameObject foe;

    /// <summary>An overworld scene holding an enemy that starts the battle scene.</summary>
    protected void Overworld(string scene, string foeName, string battleScene, EnemyTypes type)
    {
        Scene(scene, () =>
        {
            w = World.Overworld(Vector3.zero);
            BezierSpline path = World.Spline("Path", new Vector3(0.8f, 0, 0), new Vector3(0.9f, 0, 0), new Vector3(1, 0, 0), new Vector3(1.1f, 0, 0));
            foe = World.Interactable(foeName, new Vector3(0.8f, 0, 0), w.Locator.transform);
            foe.GetComponent<BoxCollider2D>().isTrigger = true;
            foe.AddComponent<SerializedObject>();
            foe.AddComponent<Animator>();
            foe.AddComponent<SpriteRenderer>();
            World.Add<NPCMovement>(foe, n =>
            {
                n.path = path;
                n.deadSprite = new Sprite();
            });
            World.Add<ActionEnemyEncounter>(foe, a =>
            {
                a.level = battleScene;
                a.enemyType = type;
                a.battleTransMat = w.Transition;
                a.interactMerciedEnemyDialogueVariable = "SNAKE_GOD_1";
            });
        });
    }

    protected void BattleScene<T>(string scene, string enemyName, Action<T> setup = null, Action<EnemyFightSequence> enemy = null) where T : TurnController
    {
        Scene(scene, () => b = Battle.Build(enemyName, setup, enemy));
    }

    /// <summary>Faces the enemy and presses Z, then waits for the battle scene.</summary>
    protected void Encounter(string battleScene)
    {
        w.PlayerAnim.SetFloat("input_x", 1);
        Press(KeyCode.Z);
        StepUntil(() => ActiveScene == battleScene, 300);
        Step();
    }

    /// <summary>Picks a main menu entry, 1 FIGHT, 2 ACT, 3 ITEM, 4 FLEE, with the arrows and Z.</summary>
    protected void MainMenu(int option)
    {
        StepUntil(() => b.Turn.currentBattleState == BattleState.MainMenu && !b.Dialogue.printingText, 900);
        for (int i = 0; i < 4 && b.Turn.selectionMainMenu != option; i++)
            Press((b.Turn.selectionMainMenu - 1) % 2 != (option - 1) % 2 ? KeyCode.RightArrow : KeyCode.DownArrow);
        Press(KeyCode.Z);
    }

    /// <summary>Chooses an ACT option (1 to 4) from the main menu and returns the lines it shows.</summary>
    protected List<string> Act(int option)
    {
        MainMenu(2);
        for (int i = 0; i < 4 && b.Turn.selectionAct != option; i++)
            Press((b.Turn.selectionAct - 1) % 2 != (option - 1) % 2 ? KeyCode.RightArrow : KeyCode.DownArrow);
        Press(KeyCode.Z);
        return ReadAll(b.Line);
    }

    /// <summary>
    /// Plays the running attack to its end. For each arrow, in order, the policy gives the lane
    /// offset of the key to press and the frames to wait after the arrow reaches its field, or
    /// null to let it pass.
    /// </summary>
    protected int PlayAttack(Func<int, (int lane, int delay)?> policy)
    {
        StepUntil(() => DDRGeneration.Instance.attacking, 900);
        HashSet<Arrow> seen = new HashSet<Arrow>();
        List<(int frame, KeyCode key)> presses = new List<(int, KeyCode)>();
        int arrows = 0;
        for (int frame = 0; DDRGeneration.Instance.attacking && frame < 3000; frame++)
        {
            for (int lane = 0; lane < 4; lane++)
            {
                if (ArrowChecker.Instance.arrows[lane].Count == 0)
                    continue;
                Arrow arrow = ArrowChecker.Instance.arrows[lane][0].GetComponent<Arrow>();
                if (!arrow.finishedMoving || !seen.Add(arrow))
                    continue;
                (int lane, int delay)? press = policy(arrows++);
                if (press.HasValue)
                    presses.Add((frame + 1 + press.Value.delay, Battle.LaneKeys[(lane + press.Value.lane) % 4]));
            }
            foreach (KeyCode key in Battle.LaneKeys)
                Input.SetKey(key, presses.Exists(p => p.frame == frame && p.key == key));
            Step();
        }
        foreach (KeyCode key in Battle.LaneKeys)
            Input.SetKey(key, false);
        return arrows;
    }

    protected static (int, int)? Perfect(int arrow)
    {
        return (0, 0);
    }

    protected static (int, int)? Miss(int arrow)
    {
        return null;
    }
}
