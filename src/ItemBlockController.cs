/*
 * Backs one item entry in the menu. When selected, it scrolls the grid, shows its description and
 * moves the selector arrow. While it stays selected, each registered key pressed this frame runs
 * the delegate at the same index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemBlockController : MonoBehaviour, ISelectHandler
{
    public Text blockText;
    public string descriptionHeaderString;
    public string descriptionBodyString;

    public int blockItemId;


    //pressed keys
    public List<KeyCode> inputKeys;
    public List<KeyPressDelegate> inputKeyDelegates;

    private void Awake()
    {
        // CreateBlock adds keys right after Instantiate, which relies on these lists already being
        // made here.
        inputKeys = new List<KeyCode>();
        inputKeyDelegates = new List<KeyPressDelegate>();
    }

    public void OnSelect(BaseEventData eventData)
    {
        ItemMenuListBlocksController.menuListBlocksController.UpdateGridHeight(this.gameObject);
        ItemMenuController.menuController.Dialogue.SetText(descriptionBodyString);
        ItemMenuListBlocksSelectionController.menuListBlocksSelectionController.ChangeSelection(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (EventSystem.current.currentSelectedGameObject == this.gameObject)
        {
            for (int i = 0; i < inputKeys.Count; i++)
            {
                if (Input.GetKeyDown(inputKeys[i]))
                {
                    inputKeyDelegates[inputKeys.IndexOf(inputKeys[i])]();
                }
            }
        }
    }
}
