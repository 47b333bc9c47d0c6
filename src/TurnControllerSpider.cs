/*
 * Runs the turn-based battle against the Cave Spider as a per-frame state machine on
 * currentBattleState. Start fills the four attack labels from the equipped shards and sets the
 * encounter's texts. Update then turns the arrow keys, Z and X into moves through the main menu
 * and its Fight, Act, Item and Flee sub-menus. The four ACT options share their progress in
 * ACTOptionIndex, so escape unlocks only after lighting a fire and then throwing, in that order.
 * Input is ignored while the action box is animating.
 */
using UnityEngine;
using UnityEngine.UI;

//Main battle script
public class TurnControllerSpider : TurnController
{
    #region ACT
    /// <summary>
    /// Progress per ACT option: slot 0 indexes the description, slot 1 the throw lines, slot 2 the
    /// fire lines and slot 3 the escape lines. Each slot only moves from 0 to 1 and never back.
    /// </summary>
    private int[] ACTOptionIndex = new int[4];

    private string[] ACTOption1Dialogue = { "* A large spider that has become mutated enough to seek wolves and other large animals as prey\n* Origin: Darkness" };
    private string[] ACTOption2Dialogue = { "* You pick up a rock and throw it at the spider yet it is caught in the web", "* You toss the torch at the spider and its web ignites!" };
    private string[] ACTOption3Dialogue = { "* You ignite a piece of wood\n* The Cave Spider is fearful", "* You can't create any larger of a fire" };
    private string[] ACTOption4Dialogue = { "* The Spider's web is too dense to move through\n * You must fight it", "* The cinders of the web scare the spider and open a path for your escape" };
    #endregion

    // Start is called before the first frame update
    void Start()
    {
        // A shard slot that is empty gets an empty label, so that attack shows blank.
        for (int i = 0; i < 4; i++)
        {
            if (GetComponent<PlayerFightSequence>().equippedShards[i] != null)
            {
                PlayerAttacks[i].GetComponent<Text>().text = GetComponent<PlayerFightSequence>().equippedShards[i].GetName();
            }
            else
            {
                PlayerAttacks[i].GetComponent<Text>().text = string.Empty;
            }
        }

        AttackScreen.SetActive(false);
        // Cached here because Update queries this animator at the start of every frame.
        actionBoxAnim = actionBox.GetComponent<Animator>();
        dialogueText = "* A shadow skitters through the darkness, a webbed maze surrounds you";
        enemyAttackDialogue = "* A thread of web descends and the Cave Spider attacks!";
        fleeText = "* The spider gets caught in its own web and you escape";
        loseText = "* The spider traps you in its web dragging you into darkness";
        victoryText = "* The spider cannot move any further, curls up, and dies";
        mercyText = "* Scared of the cinders, the spider refuses to follow after you";
        DialogueBox.DisplayMenuText(dialogueText);
        currentBattleState = BattleState.MainMenu;
        UpdateMenu();
    }

    // Update is called once per frame
    void Update()
    {
        // Skips the frame while the action box is in a transition or any resize clip, so key
        // presses during the animation are lost.
        if (actionBoxAnim.IsInTransition(0) ||
            actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu") ||
            actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Battle") ||
            actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge") ||
            actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Reduce") ||
            actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge to Battle") ||
            actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu"))
        {
            return;
        }

        // The main menu accepts input only after the dialogue text has finished printing.
        if (currentBattleState == BattleState.MainMenu && !DialogueBox.printingText)
        {
            // Uses a 2x2 grid with 1 2 above 3 4; left or right switches within the row.
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                if (selectionMainMenu == 1)
                {
                    selectionMainMenu = 2;
                }
                else if (selectionMainMenu == 2)
                {
                    selectionMainMenu = 1;
                }
                else if (selectionMainMenu == 3)
                {
                    selectionMainMenu = 4;
                }
                else if (selectionMainMenu == 4)
                {
                    selectionMainMenu = 3;
                }
                UpdateMenu();
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                // Up or down switches within the column, so 1 goes to 3 and 3 goes back to 1.
                if (selectionMainMenu == 1)
                {
                    selectionMainMenu = 3;
                }
                else if (selectionMainMenu == 2)
                {
                    selectionMainMenu = 4;
                }
                else if (selectionMainMenu == 3)
                {
                    selectionMainMenu = 1;
                }
                else if (selectionMainMenu == 4)
                {
                    selectionMainMenu = 2;
                }
                UpdateMenu();
            }

            // Confirming clears the dialogue and its showingText flag before opening the chosen
            // sub-menu, so the Prepare states below are not held up by the menu text.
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
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                // Moves are gated by totalShardsEquipped so the cursor reaches only filled slots.
                // With 2 shards only 1 and 2 swap; with 4 shards every move works.
                if (selectionFight == 1 && Game.current.totalShardsEquipped > 1)
                {
                    selectionFight = 2;
                }
                else if (selectionFight == 2 && Game.current.totalShardsEquipped > 1)
                {
                    selectionFight = 1;
                }
                else if (selectionFight == 3 && Game.current.totalShardsEquipped > 3)
                {
                    selectionFight = 4;
                }
                else if (selectionFight == 4 && Game.current.totalShardsEquipped > 3)
                {
                    selectionFight = 3;
                }
                UpdateMenu();
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                if (selectionFight == 1 && Game.current.totalShardsEquipped > 2)
                {
                    selectionFight = 3;
                }
                else if (selectionFight == 2 && Game.current.totalShardsEquipped > 3)
                {
                    selectionFight = 4;
                }
                else if (selectionFight == 3 && Game.current.totalShardsEquipped > 2)
                {
                    selectionFight = 1;
                }
                else if (selectionFight == 4 && Game.current.totalShardsEquipped > 3)
                {
                    selectionFight = 2;
                }
                UpdateMenu();
            }

            if (Input.GetKeyDown(KeyCode.Z))
            {
                FIGHTOptions.SetActive(false);
                // The attack itself starts from the PrepareAttack branch once no text is showing.
                currentBattleState = BattleState.PrepareAttack;
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                FIGHTOptions.SetActive(false);
                currentBattleState = BattleState.MainMenu;
                EnterMainMenu(0.35f);
                DialogueBox.DisplayMenuText(dialogueText);
            }
        }
        else if (currentBattleState == BattleState.Act)
        {
            // The spider's four ACT options use the same 2x2 layout as the main menu.
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                if (selectionAct == 1)
                {
                    selectionAct = 2;
                }
                else if (selectionAct == 2)
                {
                    selectionAct = 1;
                }
                else if (selectionAct == 3)
                {
                    selectionAct = 4;
                }
                else if (selectionAct == 4)
                {
                    selectionAct = 3;
                }
                UpdateMenu();
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                if (selectionAct == 1)
                {
                    selectionAct = 3;
                }
                else if (selectionAct == 2)
                {
                    selectionAct = 4;
                }
                else if (selectionAct == 3)
                {
                    selectionAct = 1;
                }
                else if (selectionAct == 4)
                {
                    selectionAct = 2;
                }
                UpdateMenu();
            }

            if (Input.GetKeyDown(KeyCode.Z))
            {
                // Shrinks the box back for every ACT result, since each is shown as dialogue.
                EnterMainMenu(0.35f);
                if (selectionAct == 1)
                {
                    DialogueBox.DisplayText(ACTOption1Dialogue[ACTOptionIndex[0]]);
                    if (ACTOptionIndex[0] < ACTOption1Dialogue.Length - 1)
                    {
                        ACTOptionIndex[0]++;
                    }
                }
                else if (selectionAct == 2)
                {
                    // The throw line switches to the torch version once the fire option has been
                    // used; before that it stays on the rock line. Example: ignite first, then
                    // throw, and ACTOptionIndex becomes {0,1,1,0}.
                    if (ACTOptionIndex[2] == 1)
                    {
                        ACTOptionIndex[1] = 1;
                    }
                    DialogueBox.DisplayText(ACTOption2Dialogue[ACTOptionIndex[1]]);
                }
                else if (selectionAct == 3)
                {
                    DialogueBox.DisplayText(ACTOption3Dialogue[ACTOptionIndex[2]]);
                    // The first use shows the ignite line and sets the slot to 1; later uses
                    // repeat the line saying no larger fire can be made.
                    if (ACTOptionIndex[2] < ACTOption3Dialogue.Length - 1)
                    {
                        ACTOptionIndex[2]++;
                    }
                }
                else if (selectionAct == 4)
                {
                    // Escape unlocks only when both the torch throw and the fire have happened.
                    // With the fire lit but no throw yet, the index stays 0 and the dense-web line
                    // is shown.
                    if (ACTOptionIndex[1] == 1 && ACTOptionIndex[2] == 1)
                    {
                        ACTOptionIndex[3] = 1;
                    }
                    if (ACTOptionIndex[3] == 1)
                    {
                        // The Mercy coroutine takes over, and the return skips handing the turn to
                        // the enemy.
                        StartCoroutine("Mercy");
                        return;
                    }
                    else
                    {
                        DialogueBox.DisplayText(ACTOption4Dialogue[ACTOptionIndex[3]]);
                    }
                }

                // Every ACT choice other than the unlocked escape ends the turn, so the enemy
                // attacks after the dialogue.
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
            // Reopens the item menu on any frame it is found closed while in the Item state.
            if (!ItemMenuController.menuController.inMenu)
            {
                ItemMenuController.menuController.ShowMenu();
            }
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
                // Integer Random.Range excludes the maximum, giving 1 or 2, so fleeing has a 50%
                // chance.
                int fleeChance = Random.Range(1, 3);
                if (fleeChance == 2)
                {
                    StartCoroutine("FleeSuccess");
                }
                else
                {
                    // A failed flee gives the turn to the enemy.
                    DialogueBox.DisplayText("* You fail to flee the fight");
                    FLEEOptions.SetActive(false);
                    currentBattleState = BattleState.PrepareEnemyAttack;
                }
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                FLEEOptions.SetActive(false);
                currentBattleState = BattleState.MainMenu;
                EnterMainMenu(0.35f);
                DialogueBox.DisplayMenuText(dialogueText);
            }
        }
        else if (currentBattleState == BattleState.PrepareAttack)
        {
            // Polled each frame, so the player's attack begins once the dialogue box stops showing
            // text.
            if (!DialogueBox.showingText)
            {
                PlayerAttack();
            }
        }
        else if (currentBattleState == BattleState.PrepareEnemyAttack)
        {
            // Same wait before the enemy's attack, which is where failed flees and spent ACT turns
            // lead.
            if (!DialogueBox.showingText)
            {
                EnemyAttack();
            }
        }
    }
}
