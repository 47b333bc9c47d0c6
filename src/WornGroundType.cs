/// <summary>
/// Worn-ground patterns: none, left-right, up-down, or both.
/// </summary>
public enum WornGroundType { Nothing, LeftRight, UpDown, Both };
