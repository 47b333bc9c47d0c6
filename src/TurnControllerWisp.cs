/*
 * Runs the battle against the Wisp as a per-frame state machine on currentBattleState, driven by
 * the arrow keys, Z and X. Start fills the attack labels from the equipped shards, sets the
 * fight's texts, including the flee and mercy outcomes, and opens the main menu. Update skips
 * whole frames while the action box animator is moving. Otherwise it routes each key to the branch
 * for the current state. ACT options 3 and 4 start the Mercy coroutine once their last line is
 * reached. FLEE succeeds on a coin flip, and other choices end in PlayerAttack or EnemyAttack once
 * DialogueBox.showingText is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnControllerWisp : TurnController
{
    /// <summary>
    /// Holds one read position per ACT option. Each position advances on every use until it sits on
    /// its array's last index.
    /// </summary>
    private int[] ACTOptionIndex = new int[4];

    private string[] ACTOption1Dialogue = { "* A spirit that mischievously distracts travelers for fun\n* Origin: Amusement" };
    /// <summary>
    /// Option 2 has two lines, so from its second use onward the second line repeats.
    /// </summary>
    private string[] ACTOption2Dialogue = { "* You mimic the Wisp's waltz\n* It gleefully increases the tempo", "You can't keep up at this tempo" };
    /// <summary>
    /// Option 3 has five lines, and using it after the last line is reached starts Mercy. See the
    /// ACT branch.
    /// </summary>
    private string[] ACTOption3Dialogue = { "* You decide to play along with the Wisp", "* You lose the first game", "* You lose the second game", "* You continue to lose many more times and get discouraged", "* You finally won a game!\n* However, the Wisp is discouraged now :(" };
    /// <summary>
    /// Option 4 has four lines, and its fourth use starts Mercy.
    /// </summary>
    private string[] ACTOption4Dialogue = { "* You follow the Wisp deeper into the Forest", "* You go in even deeper", "* You continue following the Wisp", "* The Wisp stops going in deeper\n* It seems to be lost now too" };

    private void Start()
    {
        // Shard slot i names PlayerAttacks entry i, and a null shard leaves an empty label. Both
        // arrays need at least four entries.
        for (int i = 0; i < 4; i++)
        {
            if (GetComponent<PlayerFightSequence>().equippedShards[i] != null)
                PlayerAttacks[i].GetComponent<Text>().text = GetComponent<PlayerFightSequence>().equippedShards[i].GetName();
            else
                PlayerAttacks[i].GetComponent<Text>().text = string.Empty;
        }

        AttackScreen.SetActive(false);

        // Unity runs Start before the first Update, so actionBoxAnim is set before Update reads
        // it.
        actionBoxAnim = actionBox.GetComponent<Animator>();
        dialogueText = "* The Wisp dances around and beckons you to follow it";
        enemyAttackDialogue = "* The Wisp wants to play a game with you!";
        fleeText = "* You flee faster than the wisp can follow";
        loseText = "* The Wisp, having grown bored, floats away";
        victoryText = "* The Wisp exhausts all of its energy playing with you and it collapses";
        mercyText = "* The Wisp, having had enough fun, decides to leave you alone";

        DialogueBox.DisplayMenuText(dialogueText);
        currentBattleState = BattleState.MainMenu;
        UpdateMenu();
    }

    private void Update()
    {
        // Input is ignored for the frame while the animator is blending or playing any listed
        // clip. This keeps keys from changing state mid-animation.
        if (actionBoxAnim.IsInTransition(0) || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Battle") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Reduce") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge to Battle") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu"))
            return;

        // Main-menu input waits until DialogueBox has finished printing.
        if (currentBattleState == BattleState.MainMenu && !DialogueBox.printingText)
        {
            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.LeftArrow))
            {
                // The menu is a 2x2 grid with 1 and 2 over 3 and 4. Sideways keys swap the column
                // and vertical keys swap the row, so 1 goes to 2 sideways or to 3 vertically.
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

            // Z clears the dialogue box and showingText before opening the chosen panel. This is
            // what later lets the prepare branches proceed.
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
                // Moves are gated by Game.current.totalShardsEquipped: slot 2 needs more than 1
                // shard, slot 3 more than 2 and slot 4 more than 3. With 2 shards only 1 and 2
                // swap, and vertical moves do nothing.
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

            // Z only queues the attack. The PrepareAttack branch calls PlayerAttack on a later
            // frame, once showingText is false.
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

            // EnterMainMenu runs first. The chosen option then prints its current line and
            // advances, unless it is on the last line.
            if (Input.GetKeyDown(KeyCode.Z))
            {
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
                }
                else if (selectionAct == 3)
                {
                    DialogueBox.DisplayText(ACTOption3Dialogue[ACTOptionIndex[2]]);

                    if (ACTOptionIndex[2] < ACTOption3Dialogue.Length - 1)
                        ACTOptionIndex[2]++;
                    else
                    {
                        StartCoroutine("Mercy");
                        return;
                    }
                }
                else if (selectionAct == 4)
                {
                    DialogueBox.DisplayText(ACTOption4Dialogue[ACTOptionIndex[3]]);

                    // This follows the same pattern with four lines. The fourth press shows "It
                    // seems to be lost now too" and starts Mercy instead of the enemy turn.
                    if (ACTOptionIndex[3] < ACTOption4Dialogue.Length - 1)
                        ACTOptionIndex[3]++;
                    else
                    {
                        StartCoroutine("Mercy");
                        return;
                    }
                }

                // Options 1 and 2, and options 3 and 4 before their last line, end the turn.
                // EnemyAttack then runs once showingText is false.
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
            // handled in this branch.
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
                // Random.Range with int bounds excludes the upper bound, so this yields 1 or 2
                // with equal chance.
                int fleeSuccess = Random.Range(1, 3);

                // A 2 starts FleeSuccess by its string name, so renaming that coroutine breaks the
                // call without a compile error. In this method the state stays Flee on success.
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
            // Each prepare state waits here until showingText is false, then calls PlayerAttack or
            // EnemyAttack.
            PlayerAttack();
        }
        else if (currentBattleState == BattleState.PrepareEnemyAttack && DialogueBox.showingText == false)
        {
            EnemyAttack();
        }
    }
}
