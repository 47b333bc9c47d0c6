/// <summary>
/// Direction of travel along the TrainStops order, left or right.
/// </summary>
public enum TrainDirection { GoingLeftOnEnumList, GoingRightOnEnumList} ;
