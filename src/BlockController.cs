/*
 * A single selectable block in the menu list, holding its description and three parallel lists of
 * keys, key actions and control-line labels. When the event system selects it, it records itself
 * as the recent selection, scrolls the grid to it, and rewrites the shared control lines and
 * description texts. While it stays selected, each frame it runs the action of any listed key
 * pressed that frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BlockController : MonoBehaviour, ISelectHandler
{
    public Text blockText;
    public Image blockImage;
    public string descriptionHeaderString;
    public string descriptionBodyString;
    public List<KeyCode> inputKeys;
    public List<KeyPressDelegate> inputKeyDelegates;
    public List<string> inputKeyControlLineTexts;

    /// <summary>
    /// The lists are created here because CreateBlock fills them right after Instantiate, which
    /// runs Awake on an active prefab before Start would run.
    /// </summary>
    void Awake()
    {
        inputKeys = new List<KeyCode>();
        inputKeyDelegates = new List<KeyPressDelegate>();
        inputKeyControlLineTexts = new List<string>();
    }

    public void OnSelect(BaseEventData eventData)
    {
        MenuListBlocksSelectionController.menuListBlocksSelectionController.recentSelection = this.gameObject;
        MenuListBlocksController.menuListBlocksController.UpdateGridHeight(this.gameObject);
        MenuControlLinesController.menuControlLinesController.ClearControlText();
        for (int i = 0; i < inputKeys.Count; i++) {
            // Entry i of the parallel lists pairs a key with its label, so KeyCode.Z with "Select"
            // shows as "Z - Select".
            MenuControlLinesController.menuControlLinesController.AddControlText(inputKeys[i] + " - " + inputKeyControlLineTexts[i]);
        }
        MenuController.Instance.descriptionHeaderText.text = descriptionHeaderString;
        MenuController.Instance.descriptionBodyText.text = descriptionBodyString;
    }

    void Update()
    {
        //Button is selected
        if (EventSystem.current.currentSelectedGameObject == this.gameObject)
        {
            //Check every input key for this button
            for (int i = 0; i < inputKeys.Count; i++)
            {
                //If button pressed then run this specific button's delegated method
                if (Input.GetKeyDown(inputKeys[i]))
                {
                    inputKeyDelegates[inputKeys.IndexOf(inputKeys[i])].Invoke();
                }
            }
        }
    }
}
