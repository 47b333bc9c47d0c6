/*
 * Plays the battle wipe on battleTransMat and loads the fixed tutorial battle scene, saving the
 * same return data on Game.current as an enemy encounter. It has no NPC movement, no state checks
 * and no bestiary entry. The interacting flag makes each component start the fight only once.
 */
using System.Collections;
using UnityEngine;

public class ActionTutorial : MonoBehaviour
{
    [Header("Battle Transition Animation")]
    public Material battleTransMat;

    bool interacting;

    public void Action()
    {
        if (!interacting && !PlayerMovement.Instance.inCutscene)
        {
            StartCoroutine("EnterFight");
        }
    }

    IEnumerator EnterFight()
    {
        interacting = true;
        PlayerMovement.Instance.inCutscene = true;

        float cutoff = 0.0f;

        // Same schedule as the enemy wipe: +0.01 per frame, about 100 frames.
        while (cutoff <= 1.0f)
        {
            cutoff += 0.01f;

            battleTransMat.SetFloat("_Cutoff", cutoff);

            yield return new WaitForEndOfFrame();
        }

        Game.current.playerPreBattlePosition.SetPosition(PlayerMovement.Instance.transform.position);
        Game.current.enemyName = transform.name;
        Game.current.enemyLevelOfOrigin = SceneLoader.Instance.GetCurrentSceneName();

        // Reset shader
        battleTransMat.SetFloat("_Cutoff", 0.0f);
        PlayerMovement.Instance.inCutscene = false;
        // The battle scene is fixed here, not taken from a field.
        SceneLoader.Instance.LoadIntoScene("Battle - Tutorial Machine");
    }
}
