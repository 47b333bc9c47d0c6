/*
 * Runs the battle against the Feral Wolf as a per-frame state machine on currentBattleState. Start
 * labels the four attack slots from the equipped shards, sets the wolf's texts and opens the main
 * menu. Update waits out any action box animation, then handles the arrow keys, Z and X for the
 * current state. The fourth use of ACT option 2 starts the Mercy coroutine. FLEE succeeds on a
 * coin flip, and the other choices lead to PlayerAttack or EnemyAttack once
 * DialogueBox.showingText is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnControllerWolf : TurnController
{
    /// <summary>
    /// Holds one read position per ACT option, capped at that option's last index.
    /// </summary>
    private int[] ACTOptionIndex = new int[4];

    private string[] ACTOption1Dialogue = { "* A feral wolf that hunts those that intrude on it's hunting grounds\n* Origin: Ferocity" };
    /// <summary>
    /// Option 2 has four lines, and its fourth use starts Mercy.
    /// </summary>
    private string[] ACTOption2Dialogue = { "* Cautiously you approach the wolf", "* You dare to go further towards the wolf\n* The Feral Wolf is on guard", "* You come within inches of the Feral Wolf", "* The Feral Wolf grows timid as you can no longer get any closer" };
    /// <summary>
    /// Option 3 has three lines, so from the third use onward "Please stop?" repeats.
    /// </summary>
    private string[] ACTOption3Dialogue = { "* You perform an obscene taunting gesture at the wolf but the wolf doesn't understand", "* Stop that, its rude!", "* Please stop?" };
    /// <summary>
    /// Option 4 has a single line, so its index never leaves 0.
    /// </summary>
    private string[] ACTOption4Dialogue = { "* The wolf can sense the fear in your eyes" };

    private void Start()
    {
        // Names of equipped shards 0 to 3 go into the PlayerAttacks labels, and a null shard gives
        // an empty label. Both arrays need four entries.
        for (int i = 0; i < 4; i++)
        {
            if (GetComponent<PlayerFightSequence>().equippedShards[i] != null)
                PlayerAttacks[i].GetComponent<Text>().text = GetComponent<PlayerFightSequence>().equippedShards[i].GetName();
            else
                PlayerAttacks[i].GetComponent<Text>().text = string.Empty;
        }

        AttackScreen.SetActive(false);

        // Update reads this animator from its first call. Unity runs Start before the first
        // Update.
        actionBoxAnim = actionBox.GetComponent<Animator>();
        dialogueText = "* From the shadows of the Forest, a Feral Wolf watches you";
        enemyAttackDialogue = "* The Feral Wolf leaps towards you!";
        fleeText = "* The wolf is distracted for a moment allowing you to flee";
        loseText = "* In a moment of weakness the wolf grabs you and tears your flesh apart";
        victoryText = "* The wolf tries to limp away but you strike it down";
        mercyText = "* You pet the wolf on its head and it becomes docile";

        DialogueBox.DisplayMenuText(dialogueText);
        currentBattleState = BattleState.MainMenu;
        UpdateMenu();
    }

    private void Update()
    {
        // Input is ignored for the frame while the animator is blending or in any listed clip.
        // This keeps key presses from landing mid-animation.
        if (actionBoxAnim.IsInTransition(0) || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Battle") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Reduce") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge to Battle") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu"))
            return;

        // The main menu responds only after DialogueBox has stopped printing.
        if (currentBattleState == BattleState.MainMenu && !DialogueBox.printingText)
        {
            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.LeftArrow))
            {
                // The four options sit in a 2x2 grid, 1 2 over 3 4. Sideways keys swap the column
                // and vertical keys swap the row, so 4 goes to 3 sideways or 2 vertically.
                if (selectionMainMenu == 1)
                    selectionMainMenu = 2;
                else if (selectionMainMenu == 2)
                    selectionMainMenu = 1;
                else if (selectionMainMenu == 3)
                    selectionMainMenu = 4;
                else if (selectionMainMenu == 4)
                    selectionMainMenu = 3;

                UpdateMenu();
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                if (selectionMainMenu == 1)
                    selectionMainMenu = 3;
                else if (selectionMainMenu == 2)
                    selectionMainMenu = 4;
                else if (selectionMainMenu == 3)
                    selectionMainMenu = 1;
                else if (selectionMainMenu == 4)
                    selectionMainMenu = 2;

                UpdateMenu();
            }

            // Z empties the dialogue box and clears showingText, then opens the chosen panel and
            // switches state.
            if (Input.GetKeyDown(KeyCode.Z))
            {
                DisableOptions();
                DialogueBox.Clear();
                DialogueBox.showingText = false;

                if (selectionMainMenu == 1)
                {
                    FIGHTOptions.SetActive(true);
                    currentBattleState = BattleState.Fight;
                }
                else if (selectionMainMenu == 2)
                {
                    ACTOptions.SetActive(true);
                    currentBattleState = BattleState.Act;
                }
                else if (selectionMainMenu == 3)
                {
                    ITEMOptions.SetActive(true);
                    currentBattleState = BattleState.Item;
                }
                else if (selectionMainMenu == 4)
                {
                    FLEEOptions.SetActive(true);
                    currentBattleState = BattleState.Flee;
                }

                EnterFAIM(0.35f);
                UpdateMenu();
            }
        }

        else if (currentBattleState == BattleState.Fight)
        {
            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.LeftArrow))
            {
                // Moves are gated by Game.current.totalShardsEquipped. Reaching slot 2 needs more
                // than 1 shard, slot 3 more than 2 and slot 4 more than 3, so with 4 shards every
                // move in the grid is allowed.
                if (selectionFight == 1 && Game.current.totalShardsEquipped > 1)
                    selectionFight = 2;
                else if (selectionFight == 2 && Game.current.totalShardsEquipped > 1)
                    selectionFight = 1;
                else if (selectionFight == 3 && Game.current.totalShardsEquipped > 3)
                    selectionFight = 4;
                else if (selectionFight == 4 && Game.current.totalShardsEquipped > 3)
                    selectionFight = 3;

                UpdateMenu();
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                if (selectionFight == 1 && Game.current.totalShardsEquipped > 2)
                    selectionFight = 3;
                else if (selectionFight == 2 && Game.current.totalShardsEquipped > 3)
                    selectionFight = 4;
                else if (selectionFight == 3 && Game.current.totalShardsEquipped > 2)
                    selectionFight = 1;
                else if (selectionFight == 4 && Game.current.totalShardsEquipped > 3)
                    selectionFight = 2;

                UpdateMenu();
            }

            // Z hides the panel and queues the attack. PlayerAttack runs from the PrepareAttack
            // branch once showingText is false.
            if (Input.GetKeyDown(KeyCode.Z))
            {
                FIGHTOptions.SetActive(false);
                currentBattleState = BattleState.PrepareAttack;
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                // X returns to the main menu and restores its opening line.
                FIGHTOptions.SetActive(false);
                currentBattleState = BattleState.MainMenu;
                EnterMainMenu(0.35f);
                DialogueBox.DisplayMenuText(dialogueText);
            }
        }

        else if (currentBattleState == BattleState.Act)
        {
            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.LeftArrow))
            {
                if (selectionAct == 1)
                    selectionAct = 2;
                else if (selectionAct == 2)
                    selectionAct = 1;
                else if (selectionAct == 3)
                    selectionAct = 4;
                else if (selectionAct == 4)
                    selectionAct = 3;

                UpdateMenu();
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                if (selectionAct == 1)
                    selectionAct = 3;
                else if (selectionAct == 2)
                    selectionAct = 4;
                else if (selectionAct == 3)
                    selectionAct = 1;
                else if (selectionAct == 4)
                    selectionAct = 2;

                UpdateMenu();
            }

            if (Input.GetKeyDown(KeyCode.Z))
            {
                // EnterMainMenu runs before the chosen line is printed. The index then advances
                // unless it is already on the last line.
                EnterMainMenu(0.35f);

                if (selectionAct == 1)
                {
                    DialogueBox.DisplayText(ACTOption1Dialogue[ACTOptionIndex[0]]);

                    if (ACTOptionIndex[0] < ACTOption1Dialogue.Length - 1)
                        ACTOptionIndex[0]++;
                }
                else if (selectionAct == 2)
                {
                    DialogueBox.DisplayText(ACTOption2Dialogue[ACTOptionIndex[1]]);

                    if (ACTOptionIndex[1] < ACTOption2Dialogue.Length - 1)
                        ACTOptionIndex[1]++;
                    else
                    {
                        StartCoroutine("Mercy");
                        return;
                    }
                }
                else if (selectionAct == 3)
                {
                    DialogueBox.DisplayText(ACTOption3Dialogue[ACTOptionIndex[2]]);

                    if (ACTOptionIndex[2] < ACTOption3Dialogue.Length - 1)
                        ACTOptionIndex[2]++;
                }
                else if (selectionAct == 4)
                {
                    DialogueBox.DisplayText(ACTOption4Dialogue[ACTOptionIndex[3]]);

                    if (ACTOptionIndex[3] < ACTOption4Dialogue.Length - 1)
                        ACTOptionIndex[3]++;
                }

                // Every other ACT choice ends the player's turn. EnemyAttack follows once
                // showingText is false.
                ACTOptions.SetActive(false);
                currentBattleState = BattleState.PrepareEnemyAttack;
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                ACTOptions.SetActive(false);
                currentBattleState = BattleState.MainMenu;
                EnterMainMenu(0.35f);
                DialogueBox.DisplayMenuText(dialogueText);
            }
        }

        else if (currentBattleState == BattleState.Item)
        {
            // ShowMenu is requested each frame until the item menu reports inMenu. Only X is
            // handled here.
            if (!ItemMenuController.menuController.inMenu)
                ItemMenuController.menuController.ShowMenu();

            if (Input.GetKeyDown(KeyCode.X))
            {
                ItemMenuController.menuController.HideMenu();
                currentBattleState = BattleState.MainMenu;
                EnterMainMenu(0.35f);
                DialogueBox.DisplayMenuText(dialogueText);
            }
        }

        else if (currentBattleState == BattleState.Flee)
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                // Random.Range(1, 3) with ints never returns 3, so this yields 1 or 2 with equal
                // chance.
                int fleeSuccess = Random.Range(1, 3);

                // A 2 starts FleeSuccess by its string name and leaves the state as Flee in this
                // method.
                if (fleeSuccess == 2)
                    StartCoroutine("FleeSuccess");

                else
                {
                    // A 1 shows the failure message and hands the turn to the enemy.
                    DialogueBox.DisplayText("* You fail to flee the fight");
                    FLEEOptions.SetActive(false);
                    currentBattleState = BattleState.PrepareEnemyAttack;
                    return;
                }
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                FLEEOptions.SetActive(false);
                currentBattleState = BattleState.MainMenu;
                EnterMainMenu(0.35f);
                DialogueBox.DisplayMenuText(dialogueText);
                return;
            }
        }
        else if ((currentBattleState == BattleState.PrepareAttack) && DialogueBox.showingText == false)
        {
            // Each prepare state waits here until showingText is false before calling PlayerAttack
            // or EnemyAttack.
            PlayerAttack();
        }
        else if (currentBattleState == BattleState.PrepareEnemyAttack && DialogueBox.showingText == false)
        {
            EnemyAttack();
        }
    }
}
