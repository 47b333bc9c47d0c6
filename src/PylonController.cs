/*
 * Holds one public on/off flag, false by default.
 */
using UnityEngine;

public class PylonController : MonoBehaviour
{
    public bool turnedOn = false;
}
