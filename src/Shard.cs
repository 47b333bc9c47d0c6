/*
 * Represents one owned shard and its equipped flag, and maps its type to a display name,
 * description and Resources icon. Equipping goes through Game.current.totalShardsEquipped: the
 * count is capped at four, new shards equip themselves when a slot is free, and unequipping never
 * takes the count below one.
 */
using UnityEngine;

[System.Serializable]
public class Shard
{
    public shardTypes type;
    public bool isEquipped;

    /// <summary>
    /// Leaves the shard unequipped and does not touch Game.current, unlike the typed constructor.
    /// </summary>
    public Shard() { }

    /// <summary>
    /// Needs Game.current set, since TryToEquip reads and updates its equipped count.
    /// </summary>
    public Shard(shardTypes type)
    {
        this.type = type;
        isEquipped = false;

        //because we just got the shard we'll try to automatically equip it
        TryToEquip();
    }

    //will change status of the shard if it can regardless if it's equipt or not
    public void ChangeStatus()
    {
        // Toggles through the guarded methods, so a refused change leaves the state untouched and
        // only logs.
        if (isEquipped)
            TryToUnequip();
        else
            TryToEquip();
    }

    //will just try to equip the shard
    public void TryToEquip()
    {
        // Refuses at four equipped or if already equipped; otherwise the flag and the shared count
        // change together so both stay in step.
        if (Game.current.totalShardsEquipped >= 4 || isEquipped)
            Debug.Log(GetName() + " couldn't equip, too many already equipped or already equipped");
        else
        {
            isEquipped = true;
            Game.current.totalShardsEquipped += 1;
        }
    }
    public void TryToUnequip()
    {
        // With exactly one shard equipped the request is refused, so unequipping through here
        // cannot leave zero equipped.
        if (isEquipped == false || Game.current.totalShardsEquipped <= 1)
            Debug.Log(GetName() + " wasn't equipped to begin with or last shard equipped and can't remove");
        else
        {
            isEquipped = false;
            Game.current.totalShardsEquipped -= 1;
        }
    }

    /// <summary>
    /// Also supplies the name used in the equip and unequip log messages.
    /// </summary>
    public string GetName()
    {
        switch (type)
        {
            case shardTypes.death:
                return "Shard of Death";
            case shardTypes.boredom:
                return "Shard of Boredom";
            case shardTypes.despair:
                return "Shard of Despair";
            case shardTypes.denial:
                return "Shard of Denial";
            case shardTypes.hate:
                return "Shard of Hate";
            case shardTypes.longing:
                return "Shard of Longing";
            case shardTypes.loneliness:
                return "Shard of Loneliness";
            default:
                return "Name not assigned";
        }
    }

    public string GetDescription()
    {
        switch (type)
        {
            case shardTypes.death:
                return "A shard of memories of death. The feeling leaves you scared and cold.";
            case shardTypes.denial:
                return "A shard of memories of denial. Melancholy fills your body with a cold warmth.";
            case shardTypes.hate:
                return "A shard of memories of hatred. Holding it, you feel as if it wants to attack you.";
            case shardTypes.despair:
                return "A shard of memories of despair. Shimmering essence of a young girl's forgotten past.";
            case shardTypes.boredom:
                return "A shard of memories of boredom. The sight reminds you of fun days spent with others.";
            case shardTypes.longing:
                return "A shard of memories of longing. Even as you waited out the end of the world you felt happy.";
            case shardTypes.loneliness:
                return "A shard of memories of loneliness. Although you never met the girl you still feel a connection.";
            default:
                return "Description not assigned";
        }
    }


    public Sprite GetIcon()
    {
        // Loads by the enum name, e.g. shardTypes.death loads Sprites/ShardSprites/death; a
        // missing sprite logs an error and returns null.
        Sprite icon = Resources.Load<Sprite>("Sprites/ShardSprites/" + type.ToString());
        if (icon == null)
            Debug.Log("ERROR: No Sprite for Shard of type \"" + type.ToString() + "\" in Resources/Sprites/ShardSprites folder");
        return icon;
    }
}
