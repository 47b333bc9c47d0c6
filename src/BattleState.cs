/// <summary>
/// Fight, Act, Item and Flee are entered after the matching menu button is confirmed.
/// </summary>
public enum BattleState
{
    MainMenu,

    Fight,      //when player highligths fight button and then pressed
    Act,        //same
    Item,       //same
    Flee,       //same

    PrepareAttack,
    PrepareEnemyAttack,

    EnemyAttack,//when player is attacking an enemy
    PlayerAttack,//when enemy is attacking player
    EnemyDead, 
    PlayerDead,
    Mercy,
    FleeSuccess
};
