/*
 * Adapts the turn flow for the fight against Ariadna. Start fills in the shard names and opening
 * text, Update reads the arrow keys, Z and X for each battle state, and the hiding EnemyAttack and
 * NewAttack replace the base turn loop. On one enemy turn in eight, Ariadna moves to the dimension
 * opposite the player's. That zeroes DDRGeneration's per-arrow damage and fades her sprite until
 * the player uses the second ACT option to follow her. Her defeat goes through
 * EnemyFightSequence's currentAttackPhase: the first EnemyDead moves her to phase 1 and the fight
 * goes on, and only the second ends it. A loss reloads the last save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TurnControllerAriadna : TurnController
{
    /// <summary>
    /// Tracks which dimension the player and Ariadna are in. Both fields start at Player, the enum
    /// default, so the two match when the fight begins.
    /// </summary>
    enum Dimension { Player, Ariadna };
    Dimension currentPlayerDimension;
    Dimension currentAriadnaDimension;

    public GameObject EnemyImage;
    /// <summary>
    /// Arrow damage read from DDRGeneration in Start and kept so that following Ariadna can restore
    /// it after AriadnaChangeDimension sets it to 0.
    /// </summary>
    int playerArrowDamage;

    /// <summary>
    /// Position in AttackDialogue. It advances after each phase-0 line and stops at the last entry,
    /// which then repeats.
    /// </summary>
    int attackDialogueIndex;
    /// <summary>
    /// Position within each ACT option's dialogue array: entry 0 serves option 1 and entry 2 serves
    /// option 3.
    /// </summary>
    int[] ACTOptionIndex = new int[3];
    string[] ACTOption1Dialogue = new string[] { 
        "* A once proud vampire but after consuming the Unborn Memories has become addicted to eating death\n* Origin: Memory" };
    string[] ACTOption2Dialogue = new string[] { "* You chase after Ariadna and enter one of your memories",
        "* You chase after Ariadna and enter one of Ariadna's memories" };
    /// <summary>
    /// Read in order by the third ACT option. The first four uses also refill health; the fifth and
    /// later uses show the final line without healing.
    /// </summary>
    string[] ACTOption3Dialogue = new string[] { "* You consume one of the four memories around you",
        "* You consume one of the three remaining memories around you", "* You consume one of the final two memories around you",
        "* You consume the last memory", "* No memories exist within your grasp" };
    string[] IntroDialogue = new string[] { "* Reality fractures leaving both you and her alone", "* Distant memories of both of your pasts float by",
    "* Intense sadness and happiness mix together and dissapear", "* The memories that coalesce remind you of things best forgotten" };
    string[] AttackDialogue = new string[] { "I desired the world at one point but by the time I had the power for it...the world ended",
        "Those black memories...they contained lifetimes of the world's death", "None of this matters. Not you. Nor I. The world will forget this struggle",
        "Still, I'll do anything to watch everything until the end.", "Though even if I consume all of your memories, it won't be enough anymore",
        "So I will consume it all. You. The Forest. This World.", "I reject my tomorrow and myself.", "I-It hurts! IT HURTS! IT HURTS! IT HURTS!"};

    string Ariadna_Memory_Change = "* Ariadna escapes into a memory of the past";
    string Ariadna_Phase2_Dialogue = "HAHAHA I'M EXPERIENCING IT ALL. ALL THE LIVES I'VE CONSUMED AND THE LIVES THEY CONSUMED";

    /// <summary>
    /// Expects a PlayerFightSequence on this GameObject and four entries in PlayerAttacks; empty
    /// shard slots get empty labels.
    /// </summary>
    void Start()
    {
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

        // Cached here because Update reads the animator every frame and the Enter methods set its
        // bools.
        actionBoxAnim = actionBox.GetComponent<Animator>();

        DialogueBox.DisplayMenuText(IntroDialogue[0]);
        // Set once here and shown by PlayerAttack. The EnemyAttack below reads AttackDialogue by
        // index and does not update this field.
        enemyAttackDialogue = AttackDialogue[attackDialogueIndex];
        loseText = "* Ariadna grows silent, a solemn expression appears for a moment on her face";
        victoryText = "* Ariadna grows silent and a soft smile spreads on her lips as she fades away";
        mercyText = "THIS SHOULD NEVER OCCUR. ERROR IF THIS APPEARS OH GOD.";

        // Start runs after the Awake calls of the scene's objects, so DDRGeneration.Instance can
        // be read here.
        playerArrowDamage = DDRGeneration.Instance.currentAttacksIndividualArrowDamage;

        // The state is set to MainMenu before UpdateMenu, so the first redraw highlights the
        // default selection 1.
        currentBattleState = BattleState.MainMenu;
        UpdateMenu();
    }

    void Update()
    {
        // Skips all input while the action box animator is between states or in one of its resize
        // states, so keys pressed during an animation are dropped rather than queued.
        if (actionBoxAnim.IsInTransition(0) || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu") 
            || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Battle") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge") 
            || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Reduce") || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge to Battle")
            || actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu"))
        {
            return;
        }

        // Main-menu input waits until the dialogue box has stopped printing.
        if (currentBattleState == BattleState.MainMenu && !DialogueBox.printingText)
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                // Left and Right swap within a row (1 and 2, 3 and 4); Up and Down swap within a
                // column (1 and 3, 2 and 4).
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
            if (Input.GetKeyDown(KeyCode.Z))
            {
                DisableOptions();
                DialogueBox.Clear();
                // Clears the flag that the turn coroutines poll, so a line cut off here does not
                // hold up a later wait.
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
                // The panel and state are set before this call, so the UpdateMenu call after it
                // draws the highlight for the new state.
                EnterFAIM(0.35f);
                UpdateMenu();
            }
        }
        else if (currentBattleState == BattleState.Fight)
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                // Moves depend on how many shards are equipped. Example: with 2 shards, 1 and 2
                // swap sideways, but Up from 1 needs more than 2 and stays put. With 3 shards, 1
                // and 3 swap vertically, while 4 still needs more than 3.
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
            if (Input.GetKeyDown(KeyCode.Z))
            {
                FIGHTOptions.SetActive(false);
                // The attack itself starts from the PrepareAttack branch at the end of Update,
                // once no text is showing.
                currentBattleState = BattleState.PrepareAttack;
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                FIGHTOptions.SetActive(false);
                currentBattleState = BattleState.MainMenu;
                EnterMainMenu(0.35f);
                // Backing out shows a random intro line as menu text. Random.Range with ints
                // excludes the upper bound, so any index of IntroDialogue can come up.
                dialogueText = IntroDialogue[Random.Range(0, IntroDialogue.Length)];
                DialogueBox.DisplayMenuText(dialogueText);
            }
        }
        else if (currentBattleState == BattleState.Act)
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                // Only options 1 to 3 can be reached: Left and Right swap 1 and 2, and Up or Down
                // sends 1 or 2 to 3 and 3 back to 1.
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
            else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                if (selectionAct == 1)
                {
                    selectionAct = 3;
                }
                else if (selectionAct == 2)
                {
                    selectionAct = 3;
                }
                else if (selectionAct == 3)
                {
                    selectionAct = 1;
                }
                UpdateMenu();
            }
            if (Input.GetKeyDown(KeyCode.Z))
            {
                EnterMainMenu(0.35f);
                if (selectionAct == 1)
                {
                    // ACTOption1Dialogue holds one line, so the index check keeps it at 0 and the
                    // same line repeats.
                    DialogueBox.DisplayText(ACTOption1Dialogue[ACTOptionIndex[0]]);
                    if (ACTOptionIndex[0] < ACTOption1Dialogue.Length-1)
                    {
                        ACTOptionIndex[0]++;
                    }
                }
                else if(selectionAct == 2)
                {
                    // The player follows Ariadna into her current memory: the saved arrow
                    // damage, zeroed by a memory change, comes back and her sprite is solid again.
                    currentPlayerDimension = currentAriadnaDimension;
                    int dimension = (currentPlayerDimension == Dimension.Player) ? 0 : 1;
                    DialogueBox.DisplayText(ACTOption2Dialogue[dimension]);
                    DDRGeneration.Instance.currentAttacksIndividualArrowDamage = playerArrowDamage;
                    EnemyImage.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                }
                else if (selectionAct == 3)
                {
                    // Trace: at index 3 the last-memory line shows, the index moves to 4 and
                    // health refills. From then on, index 4 shows the no-memories line and neither
                    // advances nor heals.
                    DialogueBox.DisplayText(ACTOption3Dialogue[ACTOptionIndex[2]]);
                    if (ACTOptionIndex[2] < ACTOption3Dialogue.Length-1)
                    {
                        ACTOptionIndex[2]++;
                        Game.current.currentHealth = Game.current.maxHealth;
                    }
                }

                ACTOptions.SetActive(false);
                // Every ACT choice uses up the turn: the enemy attack starts once the chosen line
                // finishes.
                currentBattleState = BattleState.PrepareEnemyAttack;
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                ACTOptions.SetActive(false);
                currentBattleState = BattleState.MainMenu;
                EnterMainMenu(0.35f);
                dialogueText = IntroDialogue[Random.Range(0, IntroDialogue.Length)];
                DialogueBox.DisplayMenuText(dialogueText);
            }
        }
        else if (currentBattleState == BattleState.Item)
        {
            // Opens the item menu on the first frame in this state; X closes it and returns to the
            // main menu.
            if (!ItemMenuController.menuController.inMenu)
            {
                ItemMenuController.menuController.ShowMenu();
            }
            if (Input.GetKeyDown(KeyCode.X))
            {
                ItemMenuController.menuController.HideMenu();
                currentBattleState = BattleState.MainMenu;
                EnterMainMenu(0.35f);
                dialogueText = IntroDialogue[Random.Range(0, IntroDialogue.Length)];
                DialogueBox.DisplayMenuText(dialogueText);
            }
        }
        else if (currentBattleState == BattleState.Flee)
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                // Fleeing never works in this battle; as with ACT, the turn passes to the enemy.
                DialogueBox.DisplayText("* There is no where left to flee to");
                FLEEOptions.SetActive(false);
                currentBattleState = BattleState.PrepareEnemyAttack;

            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                FLEEOptions.SetActive(false);
                currentBattleState = BattleState.MainMenu;
                EnterMainMenu(0.35f);
                dialogueText = IntroDialogue[Random.Range(0, IntroDialogue.Length)];
                DialogueBox.DisplayMenuText(dialogueText);

            }
        }
        else if (currentBattleState == BattleState.PrepareAttack && !DialogueBox.showingText)
        {
            PlayerAttack();
        }
        else if (currentBattleState == BattleState.PrepareEnemyAttack && !DialogueBox.showingText)
        {
            EnemyAttack();
        }
    }

    /// <summary>
    /// Hides the base EnemyAttack with new, so calls made inside this class reach this version. In
    /// Mercy it does nothing, not even start NewAttack. Otherwise, when Random.Range(0, 8) returns
    /// 2 (one turn in eight), Ariadna changes dimension instead of speaking. In phase 1 she always
    /// says the phase-two line.
    /// </summary>
    public new void EnemyAttack()
    {
        if (currentBattleState != BattleState.Mercy)
        {
            currentBattleState = BattleState.EnemyAttack;
            EnterMainMenu(0.35f);
            if (Random.Range(0, 8) == 2)
            {
                AriadnaChangeDimension();
            }
            else
            {
                if(EnemyFightSequence.Instance.currentAttackPhase == 0)
                {
                    DialogueBox.DisplayVNTextBattle(AttackDialogue[attackDialogueIndex], "Ariadna", true);
                    if(attackDialogueIndex < AttackDialogue.Length-1)
                    {
                        attackDialogueIndex++;
                    }
                }
                else
                {
                    DialogueBox.DisplayVNTextBattle(Ariadna_Phase2_Dialogue, "Ariadna", true);
                }
            }

            StartCoroutine("NewAttack");
        }
    }

    /// <summary>
    /// Like the base version, except that there is no Mercy guard before the round, the Mercy
    /// branch only shows mercyText, a loss reloads the last save, and victory takes two steps
    /// driven by currentAttackPhase.
    /// </summary>
    public new IEnumerator NewAttack()
    {
        while (DialogueBox.showingText)
        {
            yield return new WaitForEndOfFrame();
        }

        EnterFight(0.35f);
        AttackScreen.SetActive(true);
        DDRGeneration.Instance.StartCoroutine("StartArrowGeneration");

        while (DDRGeneration.Instance.attacking)
        {
            if (currentBattleState == BattleState.PlayerDead || currentBattleState == BattleState.EnemyDead)
            {
                DDRGeneration.Instance.StopAttackTimer();
            }
            yield return new WaitForEndOfFrame();
        }

        switch (currentBattleState)
        {
            // The player's round is done and the enemy's turn follows; that turn's NewAttack turns
            // the attack screen on again.
            case BattleState.PlayerAttack:
                EnemyAttack();
                break;

            case BattleState.PlayerDead:
                AttackScreen.SetActive(false);
                EnterMainMenu(0.35f);
                DialogueBox.DisplayText(loseText);

                while (DialogueText.Instance.showingText)
                {
                    yield return new WaitForEndOfFrame();
                }

                battleTransMat = camera.GetComponent<SimpleBlit>().TransitionMaterial;
                cutoff = 0;

                while (cutoff <= 1)
                {
                    cutoff += 0.01f;
                    battleTransMat.SetFloat("_Cutoff", cutoff);
                    yield return new WaitForEndOfFrame();
                }
                battleTransMat.SetFloat("_Cutoff", 0);

                Game.current.currentHealth = Game.current.maxHealth;
                // Sends the player back to the last save with a Death transition: the game as it
                // was saved, in the scene it was saved in. Unlike the base version, deathCount is
                // not raised here.
                SaveLoad.Load();
                Game.current = SaveLoad.savedGames[SaveLoad.currentGameIndex];
                SceneLoader.Instance.StartCoroutine("LoadIntoLastSave", TrainTypes.Death);
                break;

            // Shows mercyText and waits for it, then stays in Mercy without changing scene.
            case BattleState.Mercy:
                EnterMainMenu(0.35f);
                DialogueBox.DisplayText(mercyText);

                while (DialogueText.Instance.showingText)
                {
                    yield return new WaitForEndOfFrame();
                }
                break;

            case BattleState.EnemyAttack:
                AttackScreen.SetActive(false);
                currentBattleState = BattleState.MainMenu;
                EnterMainMenu(0.35f);
                // Picks a new intro line directly instead of using dialogueText.
                DialogueBox.DisplayMenuText(IntroDialogue[Random.Range(0, IntroDialogue.Length)]);
                break;

            case BattleState.EnemyDead:
                // A defeat in phase 0 does not end the fight. The phase-two line is shown, and
                // PrepareEnemyAttack lets Update start the next enemy turn once that line ends.
                if(EnemyFightSequence.Instance.currentAttackPhase == 0)
                {
                    AttackScreen.SetActive(false);
                    EnemyFightSequence.Instance.currentAttackPhase = 1;
                    DialogueBox.DisplayText(Ariadna_Phase2_Dialogue);

                    currentBattleState = BattleState.PrepareEnemyAttack;
                }
                else if(EnemyFightSequence.Instance.currentAttackPhase == 1)
                {
                    AttackScreen.SetActive(false);
                    EnterMainMenu(0.35f);
                    DialogueBox.DisplayText(victoryText);

                    while (DialogueText.Instance.showingText)
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    battleTransMat = camera.GetComponent<SimpleBlit>().TransitionMaterial;
                    cutoff = 0;

                    while (cutoff <= 1)
                    {
                        cutoff += 0.01f;
                        battleTransMat.SetFloat("_Cutoff", cutoff);
                        yield return new WaitForEndOfFrame();
                    }
                    battleTransMat.SetFloat("_Cutoff", 0);

                    // Sets only initialState to false; secondaryState is left as it is.
                    Game.current.currentSceneStates[Game.current.enemyLevelOfOrigin].objects[Game.current.enemyName].initialState = false;
                    SceneLoader.Instance.StartCoroutine("LoadSceneReturnFromFight");
                }
                break;

            default:
                Debug.Log("ERROR: Exiting NewAttack with currentBattleState: " + currentBattleState.ToString());
                break;
        }

    }

    /// <summary>
    /// Puts Ariadna in the dimension opposite the player's, whatever her own was. Example: both are
    /// in Player, so she moves to Ariadna, arrows deal 0 damage and her sprite drops to half alpha
    /// until ACT option 2 brings the player to her and restores both.
    /// </summary>
    void AriadnaChangeDimension()
    {
        currentAriadnaDimension = (currentPlayerDimension == Dimension.Player) ? Dimension.Ariadna : Dimension.Player;
        DDRGeneration.Instance.currentAttacksIndividualArrowDamage = 0;
        DialogueBox.DisplayText(Ariadna_Memory_Change);
        EnemyImage.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
    }
}
