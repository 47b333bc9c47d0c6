/*
 * Holds the current enemy's fight data behind a static Instance: its name, its starting health and
 * its phases of attacks. Each Phase draws attack indices from a shuffled grab bag, and each Attack
 * describes one pattern of arrow paths, sprites, timing and damage.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyFightSequence : MonoBehaviour
{
    public static EnemyFightSequence Instance;

    public string enemyName;
    
    public int startingHealth = 100;

    public int currentAttackPhase;

    public Phase[] attackPhases;

    private void Awake()
    {
        Instance = this;

        //if enemy name is none of these, set health according to memories collected
        if (enemyName !="Ariadna" && enemyName != "Grand Valkyrie" && enemyName != "Hymn-Bot")
        {
            // Any enemy other than the three named above scales with memories collected; for
            // example, 3 memories gives 3 * 20 + 60 = 120.
            startingHealth = Game.current.totalMemoriesCollected * 20 + 60;
        }
    }


}

[System.Serializable]
public class Phase
{
    public int[] attackGrabbag;
    public List<int> attackGrabbagList = new List<int>();

    public Attack[] attacks;

    public BasePhaseController phaseController;

    /// <summary>
    /// Hands out every index in attackGrabbag once, in random order, before refilling. If
    /// attackGrabbag is empty, the refilled list stays empty and reading index 0 throws.
    /// </summary>
    public int GetGrabbagAttackIndex()
    {
        //If list is empty, refill
        if (attackGrabbagList.Count == 0)
        {
            RefillGrabbagList();
        }

        //Get first index of grabbag, remove at
        int toReturn = attackGrabbagList[0];
        attackGrabbagList.RemoveAt(0);

        //Return the index
        return toReturn;
    }
    private void RefillGrabbagList()
    {
        for (int i = 0; i < attackGrabbag.Length; i++)
        {
            // Inserting each entry at a random slot from 0 to Count, end included, shuffles the
            // list as it grows.
            attackGrabbagList.Insert(Random.Range(0, attackGrabbagList.Count + 1), attackGrabbag[i]);
        }
    }
}

[System.Serializable]
public class Attack
{
    public string nameOfAttack;
    public BezierSpline[] attackArrowPaths;
    public bool hasUniqueArrows;
    public Sprite[] attackArrowSprites;

    public float attackDuration = 10;

    public int attacksIndividualArrowDamage = 4;

    public float[] attackArrowThresholds = {.3f, 1000, 1000};

    public int lengthOfPathsInFrames = 120;
}
