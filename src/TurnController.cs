/*
 * Runs the shared turn flow of a battle as a state machine held in currentBattleState, with a
 * static Instance that other battle code can reach. Menu input in subclasses changes the state,
 * and UpdateMenu redraws the highlight for that state. PlayerAttack or EnemyAttack start the
 * NewAttack coroutine, which waits for dialogue, runs an arrow round through DDRGeneration, then
 * branches on the state either to loop back to the menu or to end the battle. Each ending shows a
 * line, waits for DialogueText to finish and sweeps the camera transition material's _Cutoff from
 * 0 past 1. It then writes the outcome into Game.current before another scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public abstract class TurnController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so each new controller overwrites it; with several in a scene, the last one to
    /// wake is the one returned.
    /// </summary>
    public static TurnController Instance;

    /// <summary>
    /// NewAttack checks this every frame of an arrow round for PlayerDead or EnemyDead, and it
    /// picks the branch taken once the round ends.
    /// </summary>
    public BattleState currentBattleState;

    public GameObject camera;

    public GameObject FIGHT;
    public GameObject ACT;
    public GameObject ITEM;
    public GameObject FLEE;

    public GameObject FIGHTOptions;
    public GameObject ACTOptions;
    public GameObject ITEMOptions;
    public GameObject FLEEOptions;

    /// <summary>
    /// Each array is read at index 0 for the plain button and index 1 for the highlighted one, so
    /// each one needs at least two sprites.
    /// </summary>
    public Sprite[] FIGHTSprites;
    public Sprite[] ACTSprites;
    public Sprite[] ITEMSprites;
    public Sprite[] FLEESprites;

    public GameObject ACTOption1;
    public GameObject ACTOption2;
    public GameObject ACTOption3;
    public GameObject ACTOption4;
    public GameObject Flee;
    public GameObject BattleScreen;
    public GameObject AttackScreen;
    /// <summary>
    /// One entry per shard slot: the 1-based selectionFight maps to index selectionFight-1, and
    /// child 0 of each entry is its highlight marker.
    /// </summary>
    public GameObject[] PlayerAttacks;

    public GameObject actionBox;
    public Animator actionBoxAnim;

    /// <summary>
    /// Selections are 1-based. The subclass's arrow handling treats the main menu as a 2x2 grid,
    /// with 1 and 2 on one row and 3 and 4 on the next.
    /// </summary>
    public int selectionMainMenu = 1;
    public int selectionFight = 1;
    public int selectionAct = 1;
    public int selectionItem = 1;
    public int selectionFlee = 1;

    public string dialogueText;
    public string fleeText;
    public string mercyText;
    public string loseText;
    public string victoryText;
    public string enemyAttackDialogue;

    public DialogueText DialogueBox;

    public Text enemyName;

    public Material battleTransMat;
    /// <summary>
    /// Value written to the transition material's _Cutoff during an exit sweep; each sweep starts
    /// it again from 0.
    /// </summary>
    public float cutoff;

    /// <summary>
    /// Registers the singleton during Awake, which comes before the Start calls of objects loaded
    /// with the scene, so their Start methods can read Instance.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Ends the battle by mercy. It waits for any current text, shows mercyText, waits again and
    /// fades out. It then flips the enemy's saved state in its origin level from initial to
    /// secondary and returns there.
    /// </summary>
    public IEnumerator Mercy()
    {
        currentBattleState = BattleState.Mercy;

        // Polled once per frame; without this wait the mercy line would replace text that is still
        // being shown.
        while(DialogueText.Instance.showingText)
        {
            yield return new WaitForEndOfFrame();
        }

        EnterMainMenu(0.35f);
        DialogueBox.DisplayText(mercyText);

        while (DialogueText.Instance.showingText)
        {
            yield return new WaitForEndOfFrame();
        }

        battleTransMat = camera.GetComponent<SimpleBlit>().TransitionMaterial;
        cutoff = 0;

        // Adds 0.01 per frame, so the sweep takes about a hundred frames and ends with _Cutoff
        // just above 1.
        while(cutoff <= 1)
        {
            cutoff += 0.01f;
            battleTransMat.SetFloat("_Cutoff", cutoff);
            yield return new WaitForEndOfFrame();
        }
        // Puts the property back to 0 after the sweep so the material does not keep its final
        // value.
        battleTransMat.SetFloat("_Cutoff", 0);

        // The saved scene states are looked up by the level the enemy came from, then by the
        // enemy's name.
        Game.current.currentSceneStates[Game.current.enemyLevelOfOrigin].objects[Game.current.enemyName].initialState = false;
        Game.current.currentSceneStates[Game.current.enemyLevelOfOrigin].objects[Game.current.enemyName].secondaryState = true;
        SceneLoader.Instance.StartCoroutine("LoadSceneReturnFromFight");
    }

    /// <summary>
    /// Same sequence as Mercy, but with the FleeSuccess state and fleeText, and it makes the same
    /// change to the enemy's saved scene state.
    /// </summary>
    public IEnumerator FleeSuccess()
    {
        currentBattleState = BattleState.FleeSuccess;

        while (DialogueText.Instance.showingText)
        {
            yield return new WaitForEndOfFrame();
        }

        EnterMainMenu(0.35f);
        DialogueBox.DisplayText(fleeText);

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

        Game.current.currentSceneStates[Game.current.enemyLevelOfOrigin].objects[Game.current.enemyName].initialState = false;
        Game.current.currentSceneStates[Game.current.enemyLevelOfOrigin].objects[Game.current.enemyName].secondaryState = true;
        SceneLoader.Instance.StartCoroutine("LoadSceneReturnFromFight");
    }

    /// <summary>
    /// Starts the player's turn. NewAttack waits for enemyAttackDialogue to finish before the arrow
    /// round. Because the state stays PlayerAttack, the round ends by chaining into EnemyAttack.
    /// </summary>
    public void PlayerAttack()
    {
        currentBattleState = BattleState.PlayerAttack;
        EnterMainMenu(0.35f);
        DialogueBox.DisplayText(enemyAttackDialogue);
        StartCoroutine("NewAttack");
    }

    /// <summary>
    /// Unlike PlayerAttack, this leaves the state and text alone when the state is Mercy. NewAttack
    /// is started either way, and it skips the arrow round for Mercy.
    /// </summary>
    public void EnemyAttack()
    {
        if(currentBattleState != BattleState.Mercy)
        {
            currentBattleState = BattleState.EnemyAttack;
            EnterMainMenu(0.35f);
            DialogueBox.DisplayText(enemyAttackDialogue);
        }
        StartCoroutine("NewAttack");
    }

    /// <summary>
    /// Lets the dialogue finish, runs one arrow round, then acts on the state the round left
    /// behind. Example: after PlayerAttack the state is still PlayerAttack, so the enemy's turn
    /// follows; after that round it is EnemyAttack, and control returns to the main menu.
    /// </summary>
    public IEnumerator NewAttack()
    {
        if(currentBattleState != BattleState.Mercy)
        {
            while (DialogueBox.showingText)
            {
                yield return new WaitForEndOfFrame();
            }

            EnterFight(0.35f);
            AttackScreen.SetActive(true);
            DDRGeneration.Instance.StartCoroutine("StartArrowGeneration");

            // While the round runs, a death state stops DDRGeneration's timer. The call repeats
            // each frame until attacking turns false.
            while (DDRGeneration.Instance.attacking)
            {
                if (currentBattleState == BattleState.PlayerDead || currentBattleState == BattleState.EnemyDead)
                {
                    DDRGeneration.Instance.StopAttackTimer();
                }
                yield return new WaitForEndOfFrame();
            }
        }

        switch (currentBattleState)
        {
            case BattleState.PlayerAttack:
                AttackScreen.SetActive(false);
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

                // Refills health and counts the death before the death scene loads.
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
                cutoff = 0;

                while (cutoff <= 1)
                {
                    cutoff += 0.01f;
                    battleTransMat.SetFloat("_Cutoff", cutoff);
                    yield return new WaitForEndOfFrame();
                }
                battleTransMat.SetFloat("_Cutoff", 0);

                // A victory in the scene named here leaves the origin scene's saved state as it
                // is. Every other victory sets the enemy's initialState to false, without the
                // secondaryState change that Mercy and FleeSuccess make.
                if (!SceneLoader.Instance.GetCurrentSceneName().Equals("Battle - Tutorial Machine"))
                {
                    Game.current.currentSceneStates[Game.current.enemyLevelOfOrigin].objects[Game.current.enemyName].initialState = false;
                }
                SceneLoader.Instance.StartCoroutine("LoadSceneReturnFromFight");
                break;

            default:
                Debug.Log("ERROR: Exiting NewAttack with currentBattleState: " + currentBattleState.ToString());
                break;
        }
    }

    /// <summary>
    /// Hides all four option panels; callers do this before showing the panel just chosen.
    /// </summary>
    public void DisableOptions()
    {
        FIGHTOptions.SetActive(false);
        ACTOptions.SetActive(false);
        ITEMOptions.SetActive(false);
        FLEEOptions.SetActive(false);
    }

    /// <summary>
    /// Redraws the selection highlight for the current state only; any other state leaves the
    /// screen as it is.
    /// </summary>
    public void UpdateMenu()
    {
        if (currentBattleState == BattleState.MainMenu)
        {
            // Resets every button to its plain sprite first, so only the selected one ends up
            // highlighted.
            FIGHT.GetComponent<SpriteRenderer>().sprite = FIGHTSprites[0];
            ACT.GetComponent<SpriteRenderer>().sprite = ACTSprites[0];
            ITEM.GetComponent<SpriteRenderer>().sprite = ITEMSprites[0];
            FLEE.GetComponent<SpriteRenderer>().sprite = FLEESprites[0];

            if(selectionMainMenu == 1)
                FIGHT.GetComponent<SpriteRenderer>().sprite = FIGHTSprites[1];
            else if (selectionMainMenu == 2)
                ACT.GetComponent<SpriteRenderer>().sprite = ACTSprites[1];
            else if (selectionMainMenu == 3)
                ITEM.GetComponent<SpriteRenderer>().sprite = ITEMSprites[1];
            else if (selectionMainMenu == 4)
                FLEE.GetComponent<SpriteRenderer>().sprite = FLEESprites[1];
        }
        else if (currentBattleState == BattleState.Fight)
        {
            // Turns off every attack's highlight child before turning on the selected one.
            foreach (GameObject atk in PlayerAttacks)
            {
                atk.transform.GetChild(0).gameObject.SetActive(false);
            }

            if(selectionFight == 1)
            {
                PlayerAttacks[0].transform.GetChild(0).gameObject.SetActive(true);
            }
            else if (selectionFight == 2)
            {
                PlayerAttacks[1].transform.GetChild(0).gameObject.SetActive(true);
            }
            else if (selectionFight == 3)
            {
                PlayerAttacks[2].transform.GetChild(0).gameObject.SetActive(true);
            }
            else if (selectionFight == 4)
            {
                PlayerAttacks[3].transform.GetChild(0).gameObject.SetActive(true);
            }
            // Shows the selected shard's description, which needs a shard in slot
            // selectionFight-1.
            DialogueBox.SetText(PlayerFightSequence.Instance.equippedShards[selectionFight - 1].GetDescription());

        }
        else if (currentBattleState == BattleState.Act)
        {
            // The null checks let a battle define fewer than four ACT options.
            if (ACTOption1 != null)
                ACTOption1.transform.GetChild(0).gameObject.SetActive(false);
            if (ACTOption2 != null)
                ACTOption2.transform.GetChild(0).gameObject.SetActive(false);
            if (ACTOption3 != null)
                ACTOption3.transform.GetChild(0).gameObject.SetActive(false);
            if (ACTOption4 != null)
                ACTOption4.transform.GetChild(0).gameObject.SetActive(false);


            if (selectionAct == 1)
            {
                if (ACTOption1 != null)
                    ACTOption1.transform.GetChild(0).gameObject.SetActive(true);
            }
            else if (selectionAct == 2)
            {
                if (ACTOption2 != null)
                    ACTOption2.transform.GetChild(0).gameObject.SetActive(true);
            }
            else if (selectionAct == 3)
            {
                if (ACTOption3 != null)
                    ACTOption3.transform.GetChild(0).gameObject.SetActive(true);
            }
            else if (selectionAct == 4)
            {
                if (ACTOption4 != null)
                    ACTOption4.transform.GetChild(0).gameObject.SetActive(true);
            }
        }
        else if (currentBattleState == BattleState.Flee)
        {
            Flee.transform.GetChild(0).gameObject.SetActive(false);
            Flee.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each Enter method sets exactly one of the animator bools FAIM, Battle and Main Menu to true,
    /// so the animator has a single target panel. EnterFAIM and EnterFight also clear the dialogue
    /// box. EnterMainMenu does not, so callers show their text right after it.
    /// </summary>
    public void EnterFAIM(float delay = 0.35f)
    {
        actionBoxAnim.SetBool("FAIM", true);
        actionBoxAnim.SetBool("Battle", false);
        actionBoxAnim.SetBool("Main Menu", false);
        StartCoroutine(ChangeStateWithDelay(delay));
        DialogueBox.Clear();
    }

    public void EnterFight(float delay)
    {
        actionBoxAnim.SetBool("FAIM", false);
        actionBoxAnim.SetBool("Battle", true);
        actionBoxAnim.SetBool("Main Menu", false);
        StartCoroutine(ChangeStateWithDelay(delay));
        DialogueBox.Clear();
    }

    public void EnterMainMenu(float delay = 0.35f)
    {
        actionBoxAnim.SetBool("FAIM", false);
        actionBoxAnim.SetBool("Battle", false);
        actionBoxAnim.SetBool("Main Menu", true);
        StartCoroutine(ChangeStateWithDelay(delay));
    }


    public IEnumerator ChangeStateWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
    }
}
