/// <summary>
/// Hit grades ordered from Miss through Off and Close to Perfect.
/// </summary>
public enum HitTypes { Miss, Off, Close, Perfect}
