/*
 * Handles meeting a roaming enemy NPC. Action and a Player-tagged trigger contact both start
 * EnterFight while the SerializedObject is in initialState, but only Action starts
 * InteractMerciedEnemy in secondaryState. EnterFight records the enemy type in the bestiary, plays
 * the wipe on battleTransMat, stores return data on Game.current and loads the scene named by
 * level. The interacting flag and the player's inCutscene flag keep a new start from overlapping
 * one already running.
 */
using System.Collections;
using UnityEngine;

public class ActionEnemyEncounter : MonoBehaviour
{
    /// <summary>
    /// Hidden in the Inspector; EnterFight passes it to LoadIntoScene as the battle scene.
    /// </summary>
    [HideInInspector] public string level;
    [HideInInspector] public EnemyTypes enemyType;

    public string interactMerciedEnemyDialogueVariable;

    [Header("Battle Transition Animation")]
    public Material battleTransMat;

    bool interacting;

    public void Action()
    {
        if (!interacting && !PlayerMovement.Instance.inCutscene)
        {
            GetComponent<NPCMovement>().canMove = false;
            if (GetComponent<SerializedObject>().state.initialState)
            {
                StartCoroutine("EnterFight");
            }
            else if (GetComponent<SerializedObject>().state.secondaryState)
            {
                StartCoroutine("InteractMerciedEnemy");
            }
        }
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if(!interacting && !PlayerMovement.Instance.inCutscene && other.gameObject.tag == "Player")
        {
            if (GetComponent<SerializedObject>().state.initialState)
            {
                StartCoroutine("EnterFight");
            }
        }
    }

    private void EncounterEnemy()
    {
        // The Contains check keeps each enemy type in the bestiary list once, however many fights
        // there are.
        if (!Game.current.bestiaryInfo.Contains(enemyType))
        {
            Game.current.bestiaryInfo.Add(enemyType);
        }
    }

    IEnumerator EnterFight()
    {
        GetComponent<NPCMovement>().canMove = false;
        interacting = true;
        GetComponent<NPCMovement>().StopMoving();
        PlayerMovement.Instance.inCutscene = true;

        EncounterEnemy();

        float cutoff = 0.0f;

        // Raises _Cutoff by 0.01 each frame, so the wipe takes about 100 frames and ends just
        // above 1.
        while (cutoff <= 1.0f)
        {
            cutoff += 0.01f;

            battleTransMat.SetFloat("_Cutoff", cutoff);

            yield return new WaitForEndOfFrame();
        }

        // Saves where the player stood, this object's name and the current scene before the battle
        // scene replaces it.
        Game.current.playerPreBattlePosition.SetPosition(PlayerMovement.Instance.transform.position);
        Game.current.enemyName = transform.name;
        Game.current.enemyLevelOfOrigin = SceneLoader.Instance.GetCurrentSceneName();

        // Reset shader
        battleTransMat.SetFloat("_Cutoff", 0.0f);
        PlayerMovement.Instance.inCutscene = false;
        SceneLoader.Instance.LoadIntoScene(level);
    }

    IEnumerator InteractMerciedEnemy()
    {
        interacting = true;
        GetComponent<NPCMovement>().StopMoving();

        DialogueText.Instance.DisplayText(DialogueRepo.Instance.GetDialogue(interactMerciedEnemyDialogueVariable), GameObject.FindGameObjectWithTag("Dialogue Box"));
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);

        // Unlike EnterFight, the mercied talk hands control back: movement resumes and interacting
        // clears, so Action can run again.
        GetComponent<NPCMovement>().canMove = true;
        interacting = false;
        GetComponent<NPCMovement>().StartCoroutine("BeginMoving");
    }
}
