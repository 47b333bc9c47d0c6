/// <summary>
/// Two parameterless void delegate types, one for events, one for key presses.
/// </summary>
public delegate void EventDelegate();
public delegate void KeyPressDelegate();
