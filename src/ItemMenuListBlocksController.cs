/*
 * Builds and scrolls the item menu grid. PopulateListBlocks destroys the old blocks, resets the
 * scroll, and makes one block per consumable with Z bound to that item's UseItem, then selects the
 * first. The grid is read as two blocks per row with four rows in view. UpdateGridHeight runs as
 * each block is selected, moving the grid 200 units per row to keep the selection visible and
 * setting the up and down arrows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemMenuListBlocksController : MonoBehaviour
{
    public static ItemMenuListBlocksController menuListBlocksController;

    public GameObject grid;

    /// <summary>
    /// PopulateListBlocks uses this value to undo the scroll, so it must match the grid's current
    /// offset.
    /// </summary>
    public int topMostVisibleGridRow;

    public GameObject upArrow;
    public GameObject downArrow;

    //Prefab for the item block
    public GameObject blockPrefab;

    public GameObject[] mainBlocks;

    public List<GameObject> currentBlocks;

    private void Awake()
    {
        menuListBlocksController = this;
        currentBlocks = new List<GameObject>();
    }

    public void PopulateListBlocks()
    {
        foreach (GameObject block in currentBlocks)
        {
            // Destroy takes effect at frame end, so the list is cleared separately to drop the
            // references now.
            Destroy(block);
        }

        currentBlocks.Clear();

        // Undoes the previous scroll, 200 per row, so a shorter list shows from its top row.
        grid.GetComponent<RectTransform>().localPosition = new Vector3(grid.GetComponent<RectTransform>().localPosition.x, grid.GetComponent<RectTransform>().localPosition.y - 200 * topMostVisibleGridRow, 0);
        topMostVisibleGridRow = 0;
        upArrow.SetActive(false);
        downArrow.SetActive(false);

        foreach (Consumable consumable in Game.current.consumables)
        {
            CreateBlock(consumable.GetName(), consumable.GetName() + ":", consumable.GetDescription(),
                new KeyCode[1] { KeyCode.Z },
                new KeyPressDelegate[1] { consumable.UseItem }
            );
        }

        if (currentBlocks.Count > 0)
        {
            // Selecting the first block fires its OnSelect, which sets the description and the
            // selector arrow.
            currentBlocks[0].GetComponent<Toggle>().Select();
        }
    }

    //Create a toggle block
    private void CreateBlock(string blockText, string descriptionHeaderString, string descriptionBodyString, KeyCode[] keys, KeyPressDelegate[] keyDelegates)
    {
        //Create the gameobject, get its item block controller, and later set its parent to the grid
        GameObject block = Instantiate(blockPrefab);
        ItemBlockController blockController = block.GetComponent<ItemBlockController>();

        //Set the text, controller's header and body strings
        blockController.blockText.text = blockText;
        blockController.descriptionHeaderString = descriptionHeaderString;
        blockController.descriptionBodyString = descriptionBodyString;

        //Register the keys and their actions
        if (keys != null)
        {
            for (int k = 0; k < keys.Length; k++)
            {
                blockController.inputKeys.Add(keys[k]);
                // keyDelegates is read at each key's index, so it needs at least as many entries
                // as keys.
                blockController.inputKeyDelegates.Add(keyDelegates[k]);
            }
        }

        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position under the grid.
        block.transform.SetParent(grid.transform, false);

        currentBlocks.Add(block);
    }

    public void UpdateGridHeight(GameObject selectedBlock)
    {
        // Eight blocks fill the four visible rows, so scrolling only applies past that.
        if (currentBlocks.Count > 8)
        {
            // There are two blocks per row, so index 9 is row 4. With topMostVisibleGridRow at 0,
            // that row lies past row 3 and the grid scrolls down one row.
            int index = (currentBlocks.IndexOf(selectedBlock)) / 2;

            //If the selected block is not visible, scroll
            if (index < topMostVisibleGridRow || index > topMostVisibleGridRow + 3)
            {
                //If selected block is "above" grid...
                if (index < topMostVisibleGridRow)
                {
                    //...decrease y by 200
                    grid.GetComponent<RectTransform>().localPosition = new Vector3(
                        grid.GetComponent<RectTransform>().localPosition.x,
                        grid.GetComponent<RectTransform>().localPosition.y - 200,
                        0);

                    topMostVisibleGridRow--;
                }
                else
                {
                    //..increase if it is "below" grid
                    grid.GetComponent<RectTransform>().localPosition = new Vector3(
                        grid.GetComponent<RectTransform>().localPosition.x,
                        grid.GetComponent<RectTransform>().localPosition.y + 200,
                        0);

                    topMostVisibleGridRow++;
                }
            }

            //Arrows
            if (topMostVisibleGridRow > 0)
            {
                upArrow.SetActive(true);
            }
            else
            {
                upArrow.SetActive(false);
            }

            // The down arrow shows while rows remain below the view. For example, 11 blocks make 6
            // rows (last index 5), and a top row of 1 shows rows 1 to 4, so 4 < 5 turns it on.
            if (topMostVisibleGridRow + 3 < Mathf.CeilToInt(currentBlocks.Count / 2f) - 1)
            {
                downArrow.SetActive(true);
            }
            else
            {
                downArrow.SetActive(false);
            }
        }
    }
}
