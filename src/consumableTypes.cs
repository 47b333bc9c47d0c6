/// <summary>
/// Consumable kinds from weakPotion to defenseUp, with AboveOnlyUsedInBattle between potions and
/// boosts.
/// </summary>
public enum consumableTypes { weakPotion, potion, strongPotion, AboveOnlyUsedInBattle, attackUp, defenseUp};
