/*
 * Manages a fixed set of control-hint Text lines, with a parallel used flag for each line. A line
 * can be filled at the first free slot, at a chosen slot, or at the last free slot, and
 * ClearControlText empties them all. A block's OnSelect clears and refills them, and a request
 * that finds no free line is logged and dropped.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuControlLinesController : MonoBehaviour
{
    public static MenuControlLinesController menuControlLinesController;
    public Text[] controlLinesText;
    public Text xLine;
    public Text wasdLine;
    /// <summary>
    /// Awake sizes this from controlLinesText, so it has the same length. Index i tells whether
    /// line i already holds text.
    /// </summary>
    public bool[] controlLinesUsed;

    void Awake()
    {
        menuControlLinesController = this;
        controlLinesUsed = new bool[controlLinesText.Length];
        for (int i = 0; i < controlLinesUsed.Length; i++) {
            controlLinesUsed[i] = false;
        }
    }

    //Add control text to first open control line
    public void AddControlText(string text)
    {
        for (int i = 0; i < controlLinesUsed.Length; i++) {
            if (!controlLinesUsed[i]) {
                controlLinesText[i].text = text;
                controlLinesUsed[i] = true;
                return;
            }
        }
        Debug.Log("Failed to insert new Control Line: Lines Full");
    }

    //Add control text to specified line
    public void AddControlText(string text, int index)
    {
        // A negative or too-large index is logged rather than thrown, and an occupied line is
        // never overwritten.
        if (index >= 0 && index < controlLinesUsed.Length) {
            if (!controlLinesUsed[index]) {
                controlLinesText[index].text = text;
                controlLinesUsed[index] = true;
                return;
            }
            else {
                Debug.Log("Failed to insert new Control Line: Line index '" + index + "' in use");
                return;
            }
        }
        else {
            Debug.Log("Failed to insert new Control Line: Line index '" + index + "' out of array bounds");
        }
    }

    //Add some control text to the last open control line
    public void AddControlTextToEnd(string text)
    {
        for (int i = controlLinesUsed.Length - 1; i >= 0; i--) {
            if (!controlLinesUsed[i]) {
                controlLinesText[i].text = text;
                controlLinesUsed[i] = true;
                return;
            }
        }
        Debug.Log("Failed to insert new Control Line: Lines Full");
    }

    //Removes all text from the Control Line lists and set them as open
    public void ClearControlText()
    {
        for (int i = 0; i < controlLinesUsed.Length; i++) {
            controlLinesText[i].text = string.Empty;
            controlLinesUsed[i] = false;
        }
    }
}
