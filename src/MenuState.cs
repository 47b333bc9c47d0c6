/// <summary>
/// Menu pages from Main through shards, items, encyclopedia and settings to Quit.
/// </summary>
public enum MenuState { Main, Shards, Consumables, QuestItems, EnemyEncyclopedia, ReturnToStation, Settings, Quit}
