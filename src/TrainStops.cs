/// <summary>
/// Train stops in list order, opening with FirstStopMarker and ending with FinalStopMarker.
/// </summary>
public enum TrainStops { FirstStopMarker, WorldsEnd, ForestSouth, CrystalCaverns, ForestNorth, SnowVillage, FinalStopMarker };
