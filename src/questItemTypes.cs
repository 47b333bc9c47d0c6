/// <summary>
/// Quest item kinds, including a camera, a snake fragment and six EssenceOf entries.
/// </summary>
public enum questItemTypes { UnbornEssence, YoukaiCamera, Glass, SnakeFragment, EssenceOfDenial, EssenceOfHate, EssenceOfDespair, EssenceOfBoredom, EssenceOfLonging, EssenceOfLoneliness }
