/// <summary>
/// Train load modes Default, Save and Death; continuing a save passes Save.
/// </summary>
public enum TrainTypes { Default, Save, Death };
