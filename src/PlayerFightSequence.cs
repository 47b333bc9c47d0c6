/*
 * Holds the player's equipped shards, loaded from the current game in Awake, and seven attacks
 * with only their names set, looked up by name.
 */
using UnityEngine;

public class PlayerFightSequence : MonoBehaviour
{
    public static PlayerFightSequence Instance;
    
    public Shard[] equippedShards;

    public Attack[] attacks = new Attack[7]
    {
        new Attack(){nameOfAttack = "Death"},
        new Attack(){nameOfAttack = "Denial"},
        new Attack(){nameOfAttack = "Hate"},
        new Attack(){nameOfAttack = "Despair"},
        new Attack(){nameOfAttack = "Loneliness"},
        new Attack(){nameOfAttack = "Boredom"},
        new Attack(){nameOfAttack = "Longing"}
    };

    private void Awake()
    {
        Instance = this;

        equippedShards = Game.current.GetEquippedShards();
    }

    public Attack GetAttackWithName(string name)
    {
        foreach (var a in attacks)
        {
            if (a.nameOfAttack == name)
            {
                return a;
            }
        }

        // Only reached when no attack's name matches exactly. The method logs and returns null, so
        // callers must handle a null result.
        Debug.Log("ERROR: No attack with given name: " + name);

        return null;
    }
}
