/// <summary>
/// Enemy kinds; EnemyTypesCount is last, so its value equals the entry count.
/// </summary>
public enum EnemyTypes
{
    AshenEyes, CaveSpider, FeralWolf, SnakeAcolyte, UnbornValkyrie, Wisp, GrandValkyrie, Ariadna, EnemyTypesCount
};
