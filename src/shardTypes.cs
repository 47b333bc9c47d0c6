/// <summary>
/// The seven shard kinds; Shard maps each to a name, description and icon.
/// </summary>
public enum shardTypes { death, boredom, despair, denial, hate, longing, loneliness }
