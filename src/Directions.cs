/// <summary>
/// None plus the eight compass directions, listed clockwise from North.
/// </summary>
public enum Directions { None, North, NorthEast, East, SouthEast, South, SouthWest, West, NorthWest };
