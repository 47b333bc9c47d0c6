using UnityEngine;

/// <summary>
/// Whether a pillar holds its piece of glass; ActionMirror reads and changes it.
/// </summary>
public class MirrorController : MonoBehaviour
{
    public bool mirrorInSlot;
}
