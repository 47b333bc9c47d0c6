/*
 * Static lookups turn an EnemyTypes value into its display name, flavour description and
 * difficulty label, each through its own switch. MenuListBlocksController uses the name and
 * description for encyclopedia blocks. All three share the same fallback. A value with no case,
 * such as the EnemyTypesCount marker or a cast integer outside the enum, logs a message and yields
 * an empty string instead of throwing.
 */
using UnityEngine;
using UnityEngine.UI;

static public class EnemyInformation
{
    /// <summary>
    /// The name appears as the block text and, with a trailing colon added, as the description
    /// header once the enemy is in the bestiary.
    /// </summary>
    static public string GetEnemyName(EnemyTypes t)
    {
        switch (t)
        {
            case EnemyTypes.AshenEyes:
                return "Ashen Eyes";
            case EnemyTypes.CaveSpider:
                return "Cave Spider";
            case EnemyTypes.FeralWolf:
                return "Feral Wolf";
            case EnemyTypes.SnakeAcolyte:
                return "Snake Acolyte";
            case EnemyTypes.UnbornValkyrie:
                return "Unborn Valkyrie";
            case EnemyTypes.Wisp:
                return "Wisp";
            case EnemyTypes.GrandValkyrie:
                return "Grand Valkyrie";
            case EnemyTypes.Ariadna:
                return "Ariadna";
            default:
                Debug.Log("Invalid EnemyType given");
                return string.Empty;
        }
    }

    /// <summary>
    /// This is the body text for a bestiary entry. MenuListBlocksController shows "???" instead for
    /// enemies not yet recorded.
    /// </summary>
    static public string GetEnemyDescription(EnemyTypes t)
    {
        switch (t)
        {
            case EnemyTypes.AshenEyes:
                return "A crow-like abomination that fears the sun but enjoys a particular melody";
            case EnemyTypes.CaveSpider:
                return "Scittering up from the unknown depths below, it finds solace in the damp and desolate subsurface";
            case EnemyTypes.FeralWolf:
                return "Strong, towering, and untamable, this hunter acts to kill";
            case EnemyTypes.SnakeAcolyte:
                return "Imbued with ancient magic, this devout, revenge consumed beast fights with no purpose";
            case EnemyTypes.UnbornValkyrie:
                return "Guider of souls, this unborn creature is neither alive nor dead";
            case EnemyTypes.Wisp:
                return "An ethereal being, it's soul forever lost to wandering the world";
            case EnemyTypes.GrandValkyrie:
                return "The Guider of Guiders, this behemoth commands limbo's legions";
            case EnemyTypes.Ariadna:
                return "Vampire that consumes memories however, she is far from home";
            default:
                Debug.Log("Invalid EnemyType given");
                return string.Empty;
        }
    }

    /// <summary>
    /// Several enemies share a label: CaveSpider and FeralWolf both give "Easy". A label therefore
    /// cannot be mapped back to a single enemy.
    /// </summary>
    static public string GetEnemyDifficulty(EnemyTypes t)
    {
        switch (t)
        {
            case EnemyTypes.AshenEyes:
                return "Medium";
            case EnemyTypes.CaveSpider:
                return "Easy";
            case EnemyTypes.FeralWolf:
                return "Easy";
            case EnemyTypes.SnakeAcolyte:
                return "Medium";
            case EnemyTypes.UnbornValkyrie:
                return "Medium";
            case EnemyTypes.Wisp:
                return "Hard";
            case EnemyTypes.GrandValkyrie:
                return "Insane";
            case EnemyTypes.Ariadna:
                return "Godly";
            default:
                Debug.Log("Invalid EnemyType given");
                return string.Empty;
        }
    }
}
