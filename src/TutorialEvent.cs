/// <summary>
/// Tutorial steps for battle menu moves, health thresholds, acts and item use.
/// </summary>
public enum TutorialEvent {
    Nothing, MenuToFight, MenuToAct, MenuToItem, MenuToFlee, ReturnToMenu, EnterFight,
    Player75PercentHP, Player50PercentHPOrAttackOver, EnemyDead,
    Act1, Act2, Act3, Act4, UsedItem }
