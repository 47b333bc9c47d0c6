/*
 * Runs the turn-based battle against the Unborn Valkyrie as a per-frame state machine on
 * currentBattleState. Start labels the four attack slots from the equipped shards, sets this
 * fight's texts and opens the main menu. Update then reads the arrow keys, Z and X each frame, but
 * only once the action box animator has settled. Z on the main menu opens the FIGHT, ACT, ITEM or
 * FLEE submenu. A choice in FIGHT, ACT or FLEE moves to a prepare state, whose branch hands
 * control to PlayerAttack or EnemyAttack once DialogueBox.showingText is false. Fleeing never
 * succeeds here.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnControllerValkyrieSnow : TurnController
{
    /// <summary>
    /// Holds one read position per ACT option into that option's dialogue array. Each entry only
    /// climbs until it reaches the last line, which then repeats. Because the field is public,
    /// Unity serializes it, so a value set in the scene can replace the four zeros. Any entry at or
    /// above its array's length makes the ACT lookup throw.
    /// </summary>
    public int[] ACTOptionIndex = new int[4];

    /// <summary>
    /// Each ACT option here has a single line, so its index stays 0 and the same text shows on
    /// every use.
    /// </summary>
    private string[] ACTOption1Dialogue = { "* A soulless being that send the souls of the dead to the afterlife\n* Origin: Death" };
    private string[] ACTOption2Dialogue = { "* You both attempt to run but the snow is too deep" };
    private string[] ACTOption3Dialogue = { "* You lunge at the Valkyrie but it ignores you" };
    private string[] ACTOption4Dialogue = { "* You prepare to defend against the next attack\n* The Unborn Valkyrie's attack decreases as she grows more cautious" };

    private void Start()
    {
        // Slot i of PlayerAttacks shows the name of equipped shard i, or an empty label when that
        // shard is null. Both arrays must hold at least four entries.
        for (int i = 0; i < 4; i++)
        {
            if (GetComponent<PlayerFightSequence>().equippedShards[i] != null)
                PlayerAttacks[i].GetComponent<Text>().text = GetComponent<PlayerFightSequence>().equippedShards[i].GetName();
            else
                PlayerAttacks[i].GetComponent<Text>().text = string.Empty;
        }

        AttackScreen.SetActive(false);

        // Update reads this animator from its first call. Unity runs Start before the first
        // Update, so the animator is set in time.
        actionBoxAnim = actionBox.GetComponent<Animator>();
        dialogueText = "* The Valkyrie's gaze seems to focus solely on the girl";
        enemyAttackDialogue = "* The Unborn Valkyrie readies her spear and charges at you!";
        loseText = "* As you fall, the girl runs off into the woods\nA horde of Valkyries chase after";
        victoryText = "* With an expression of pain the Unborn Valkyrie falls to her knees and collapses";

        DialogueBox.DisplayMenuText(dialogueText);
        currentBattleState = BattleState.MainMenu;
        UpdateMenu();
    }

    private void Update()
    {
        // Input is ignored for the whole frame while the action box animator is blending between
        // states or playing any of the listed clips. This keeps a key press from changing state in
        // the middle of an animation.
        if (actionBoxAnim.IsInTransition(0) || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Battle") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Reduce") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge to Battle") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu"))
            return;

        // The main menu accepts input only after DialogueBox has finished printing.
        if (currentBattleState == BattleState.MainMenu && !DialogueBox.printingText)
        {
            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.LeftArrow))
            {
                // The options form a 2x2 grid, with 1 and 2 on top of 3 and 4. Left or right swaps
                // the column, so 3 becomes 4, and up or down swaps the row, so 2 becomes 4. A
                // value outside 1 to 4 is left unchanged.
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

            // Z commits the highlighted option. The dialogue box is emptied and showingText is
            // cleared before the matching panel is shown and the state is switched.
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
                // Every move in the fight grid is gated by Game.current.totalShardsEquipped. Slot
                // 2 needs more than 1 shard, slot 3 more than 2 and slot 4 more than 3. With 3
                // shards, 1 and 2 swap sideways and 1 and 3 swap vertically, but moves into 4 are
                // refused. With 1 shard the cursor never moves.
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

            // Z hides the panel and sets PrepareAttack. The attack itself starts in that state's
            // branch on a later frame, once showingText is false.
            if (Input.GetKeyDown(KeyCode.Z))
            {
                FIGHTOptions.SetActive(false);
                currentBattleState = BattleState.PrepareAttack;
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                // X backs out to the main menu and restores its opening line. Every submenu closes
                // with these same steps.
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

            // EnterMainMenu runs first. The chosen option then prints the line at its index and
            // advances the index, unless it is already on the last line.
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
                }
                else if (selectionAct == 4)
                {
                    DialogueBox.DisplayText(ACTOption4Dialogue[ACTOptionIndex[3]]);

                    if (ACTOptionIndex[3] < ACTOption4Dialogue.Length - 1)
                        ACTOptionIndex[3]++;
                }

                // Every ACT choice ends the player's turn. The PrepareEnemyAttack branch calls
                // EnemyAttack once showingText is false.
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
            // ShowMenu is requested on every frame until the item menu reports inMenu. This branch
            // reacts only to X.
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
                // Fleeing always fails in this fight. The message is shown and the enemy takes its
                // turn.
                DialogueBox.DisplayText("* While the girl follows you, you cannot flee the fight");
                FLEEOptions.SetActive(false);
                currentBattleState = BattleState.PrepareEnemyAttack;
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
            // Both prepare states wait here each frame until showingText is false, then hand
            // control to PlayerAttack or EnemyAttack.
            PlayerAttack();
        }
        else if (currentBattleState == BattleState.PrepareEnemyAttack && DialogueBox.showingText == false)
        {
            EnemyAttack();
        }
    }
}
