/*
 * Runs the turn-based battle against the Snake Acolyte as a per-frame state machine keyed on
 * currentBattleState. Start fills the attack labels and the encounter's texts. Update then reads
 * the arrow keys, Z to confirm and X to go back, and moves between the main menu and its Fight,
 * Act, Item and Flee sub-menus. Once a choice is made it hands off to the attack, enemy-attack,
 * mercy or flee routines. NewAttack is a coroutine that runs the arrow-input attack phase and then
 * settles the outcome: another enemy turn, a return to the menu, or a fade into the death or
 * return scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//Main battle script
public class TurnControllerSnakeAcolyte : TurnController
{
    #region ACT
    /// <summary>
    /// Progress through the ACT dialogue arrays: slot 0 indexes ACTOption1Dialogue and slot 1
    /// indexes ACTOption2Dialogue. Slot 1 becomes 1 once a snake fragment is found and is never set
    /// back to 0.
    /// </summary>
    private int[] ACTOptionIndex = new int[2];

    private string[] ACTOption1Dialogue = { "* Once a worshipper of the White Snake God but after his death the Acolyte lost its purpose \n* Origin: Madness" };
    /// <summary>
    /// Index 0 is shown when the player carries no snake fragment; index 1 is shown together with
    /// the start of the mercy ending.
    /// </summary>
    private string[] ACTOption2Dialogue = { "* You have nothing to offer the lost acolyte", "* You present a fragment of the Mad God\n * The Snake Acolyte reacts sadly to it" };
    #endregion

    // Start is called before the first frame update
    void Start()
    {
        // Four attack slots are filled; a slot with no shard gets an empty label so it shows
        // nothing.
        for(int i = 0; i < 4; i++)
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
        // Cached once here because Update polls this animator at the start of every frame.
        actionBoxAnim = actionBox.GetComponent<Animator>();
        dialogueText = "* The Acolyte echoes a maddening cry for its fallen god";
        enemyAttackDialogue = "* The Acolyte thrashes about attacking all around it";
        fleeText = "* In a moment of delusion the snake ignores your presence and you flee";
        loseText = "* The Acolyte coils around you and chokes the life out of you";
        victoryText = "* Struggling until its last breath, the Acolyte finally falls";
        mercyText = "* The Acolyte leaves dejected at the loss of its god";
        DialogueBox.DisplayMenuText(dialogueText);
        // The battle opens on the main menu, and the X key in every sub-menu returns here.
        currentBattleState = BattleState.MainMenu;
        UpdateMenu();
    }

    // Update is called once per frame
    void Update()
    {
        // While the action box is mid-transition or playing any of its resize clips, the whole
        // frame is skipped, so key presses during an animation are dropped rather than queued.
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

        // Main menu input is accepted only once the dialogue box has finished printing its text.
        if (currentBattleState == BattleState.MainMenu && !DialogueBox.printingText)
        {
            // The four main options form a 2x2 grid, 1 2 on top and 3 4 below; left or right swaps
            // within a row, so 3 becomes 4 and 4 becomes 3.
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                if(selectionMainMenu == 1)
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
                // Up or down swaps within a column, so 2 becomes 4 and 4 becomes 2. Both keys act
                // the same, so the cursor wraps instead of stopping at an edge.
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

            // Z is checked even in a frame where an arrow was pressed, so it confirms the
            // selection that was just updated.
            if (Input.GetKeyDown(KeyCode.Z))
            {
                DisableOptions();
                DialogueBox.Clear();
                // showingText is cleared so the PrepareAttack and PrepareEnemyAttack branches,
                // which wait on it, are not held up by the menu text.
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
                // Fight moves are allowed only toward slots covered by totalShardsEquipped. With 3
                // shards, 1 and 2 swap and 1 and 3 swap, but nothing reaches 4. With 1 shard the
                // cursor never moves.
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
                // Only the state changes here; the PrepareAttack branch below starts the attack
                // once the dialogue box stops showing text.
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
            // The Acolyte has two ACT options in one row, so only left and right move the cursor.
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
                UpdateMenu();
            }

            if (Input.GetKeyDown(KeyCode.Z))
            {
                // The action box goes back to menu size for every ACT choice, since each result is
                // shown as dialogue.
                EnterMainMenu(0.35f);
                if (selectionAct == 1)
                {
                    DialogueBox.DisplayText(ACTOption1Dialogue[ACTOptionIndex[0]]);
                    // Advances to the next line until the last one, which then repeats; with a
                    // single entry the index stays 0.
                    if (ACTOptionIndex[0] < ACTOption1Dialogue.Length - 1)
                    {
                        ACTOptionIndex[0]++;
                    }
                }
                else if(selectionAct == 2)
                {
                    // Any SnakeFragment among the quest items unlocks the second response. The
                    // loop does not stop early, which changes nothing because it only ever writes
                    // 1.
                    foreach(QuestItem item in Game.current.questItems)
                    {
                        if(item.type == questItemTypes.SnakeFragment)
                        {
                            ACTOptionIndex[1] = 1;
                        }
                    }
                    DialogueBox.DisplayText(ACTOption2Dialogue[ACTOptionIndex[1]]);
                    if(ACTOptionIndex[1] == 1)
                    {
                        // The Mercy coroutine takes over, and the early return skips the switch to
                        // PrepareEnemyAttack below.
                        StartCoroutine("Mercy");
                        return;
                    }
                }

                // Any other ACT choice costs the turn: the enemy attacks once the dialogue
                // finishes.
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
            // The item menu is reopened on any frame it is found closed, so it stays up for as
            // long as the state is Item.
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
                // Random.Range with integer arguments excludes the upper bound, so this yields 1
                // or 2 and fleeing succeeds half the time.
                int fleeChance = Random.Range(1, 3);
                if (fleeChance == 2)
                {
                    // On success the state is not changed here; FleeSuccess is started by name as
                    // a coroutine.
                    StartCoroutine("FleeSuccess");
                }
                else
                {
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
            // Checked every frame, so the attack starts on the first frame after the dialogue box
            // stops showing text.
            if (!DialogueBox.showingText)
            {
                PlayerAttack();
            }
        }
        else if (currentBattleState == BattleState.PrepareEnemyAttack)
        {
            if (!DialogueBox.showingText)
            {
                EnemyAttack();
            }
        }
    }

    /// <summary>
    /// Runs one attack phase and resolves it. Unless the battle is in Mercy, it waits for the
    /// dialogue to finish, enlarges the box, starts arrow generation and polls each frame until
    /// generation ends. It stops the attack timer once either side has died. The state left behind
    /// then picks the outcome: PlayerAttack goes on to the enemy's attack, EnemyAttack returns to
    /// the menu, and a death shows its text and a full-screen fade before the scene changes.
    /// </summary>
    public IEnumerator NewAttack()
    {
        if (currentBattleState != BattleState.Mercy)
        {
            while (DialogueBox.showingText)
                yield return new WaitForEndOfFrame();

            EnterFight(0.35f);

            AttackScreen.SetActive(true);
            DDRGeneration.Instance.StartCoroutine("StartArrowGeneration");

            while (DDRGeneration.Instance.attacking)
            {
                // StopAttackTimer is called on every frame that attacking stays true after a
                // death.
                if (currentBattleState == BattleState.PlayerDead || currentBattleState == BattleState.EnemyDead)
                {
                    DDRGeneration.Instance.StopAttackTimer();
                }
                yield return new WaitForEndOfFrame();
            }
        }

        // Any state not listed here, including Mercy, only logs a message.
        switch (currentBattleState)
        {
            case BattleState.PlayerAttack:
                EnemyAttack();
                break;

            case BattleState.PlayerDead:
                AttackScreen.SetActive(false);
                EnterMainMenu(0.35f);
                DialogueBox.DisplayText(loseText);
                // Waits on the DialogueText singleton until the defeat text is done before
                // starting the fade.
                while (DialogueText.Instance.showingText)
                {
                    yield return new WaitForEndOfFrame();
                }
                battleTransMat = camera.GetComponent<SimpleBlit>().TransitionMaterial;
                cutoff = 0.0f;

                // Raises the transition shader's _Cutoff by 0.01 per frame, from 0 until it passes
                // 1.0, which takes about a hundred frames. It is then reset to 0 before the scene
                // changes.
                while (cutoff <= 1.0f)
                {
                    cutoff += 0.01f;
                    battleTransMat.SetFloat("_Cutoff", cutoff);
                    yield return new WaitForEndOfFrame();
                }
                battleTransMat.SetFloat("_Cutoff", 0);
                // Health is refilled and the death counter raised before the death scene loads.
                Game.current.currentHealth = Game.current.maxHealth;
                Game.current.deathCount++;
                SceneLoader.Instance.LoadIntoScene("Player Death");
                break;

            case BattleState.EnemyAttack:
                AttackScreen.SetActive(false);
                currentBattleState = BattleState.MainMenu;
                EnterMainMenu(0.35f);
                DialogueBox.DisplayMenuText(dialogueText);
                break;

            case BattleState.EnemyDead:
                AttackScreen.SetActive(false);
                EnterMainMenu(0.35f);
                DialogueBox.DisplayText(victoryText);
                while (DialogueText.Instance.showingText)
                {
                    yield return new WaitForEndOfFrame();
                }
                battleTransMat = camera.GetComponent<SimpleBlit>().TransitionMaterial;
                cutoff = 0.0f;

                // Same fade as the defeat path, about a hundred frames of 0.01 steps.
                while (cutoff <= 1.0f)
                {
                    cutoff += 0.01f;
                    battleTransMat.SetFloat("_Cutoff", cutoff);
                    yield return new WaitForEndOfFrame();
                }

                battleTransMat.SetFloat("_Cutoff", 0);
                // Clears the initialState flag of this enemy, found by enemyName in the scene
                // state of enemyLevelOfOrigin, before the return scene starts loading.
                Game.current.currentSceneStates[Game.current.enemyLevelOfOrigin].objects[Game.current.enemyName].initialState = false;
                SceneLoader.Instance.StartCoroutine("LoadSceneReturnFromFight");
                break;

            default:
                Debug.Log("ERROR: Exiting NewAttack with currentBattleState: " + currentBattleState);
                break;
        }
    }
}
