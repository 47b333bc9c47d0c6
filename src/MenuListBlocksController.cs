/*
 * Builds and scrolls the list of menu blocks under a grid that shows four rows of two blocks.
 * PopulateListBlocks destroys the previous blocks, creates new ones from the prefab for the given
 * page, undoes any scroll and selects the first block. That selection reaches
 * BlockController.OnSelect, which calls UpdateGridHeight. From then on, each selection change
 * shifts the grid one 138-unit row when the selected row leaves the visible window, and toggles
 * the up and down arrows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuListBlocksController : MonoBehaviour
{
    public static MenuListBlocksController menuListBlocksController;
    /*
     * Always fits 4 rows = 8 entries
     * If about to go past 4, move grid down by a set amount
     * If about to go before all are gone, move grid up by some amount
     * 
     * Used to keeping track of how foar down the list we are and help us know which way 
     * we have to move the content grids' postions.
     */
    public GameObject grid;
    /// <summary>
    /// Index of the row at the top of the visible window. The grid's y offset from its rest
    /// position is 138 times this value, which PopulateListBlocks uses to undo the scroll.
    /// </summary>
    public int topMostVisibleGridRow;

    public GameObject upArrow;
    public GameObject downArrow;

    public GameObject blockPrefab;
    public GameObject[] mainBlocks;
    /// <summary>
    /// Blocks for the current page in creation order, which is also grid order, so index / 2 gives
    /// a block's row.
    /// </summary>
    public List<GameObject> currentBlocks;

    void Awake()
    {
        menuListBlocksController = this;
        currentBlocks = new List<GameObject>();
    }

    public void PopulateListBlocks(MenuState currentState)
    {
        //Clear current blocks
        foreach (GameObject block in currentBlocks) {
            // Destroy takes effect at the end of the frame. Clearing the list right away keeps the
            // row arithmetic on the new blocks only.
            Destroy(block);
        }
        currentBlocks.Clear();

        //Create new blocks
        switch (currentState) {
            case MenuState.Main:
                CreateBlock("Shards", Resources.Load<Sprite>("Sprites/MainSprites/Shards"), 
                    "Shards:", "Equip and manage shards", 
                    new KeyCode[] { KeyCode.Z },
                    new KeyPressDelegate[] { MenuController.Instance.ChangeToShards },
                    new string[] { "Select" }
                );
                CreateBlock("Consumables", Resources.Load<Sprite>("Sprites/MainSprites/Consumables"),
                    "Consumables:", "Items mainly used in battle",
                    new KeyCode[] { KeyCode.Z },
                    new KeyPressDelegate[] { MenuController.Instance.ChangeToConsumables },
                    new string[] { "Select" }
                );
                CreateBlock("Quest Items", Resources.Load<Sprite>("Sprites/MainSprites/QuestItems"),
                    "Quest Items:", "Unique items aquired from questing",
                    new KeyCode[] { KeyCode.Z },
                    new KeyPressDelegate[] { MenuController.Instance.ChangeToQuestItems },
                    new string[] { "Select" }
                );
                CreateBlock("Enemy Encyclopedia", Resources.Load<Sprite>("Sprites/MainSprites/EnemyEncyclopedia"),
                    "Enemy Encyclopedia:", "Information on enemies encountered as well as those yet to be found",
                    new KeyCode[] { KeyCode.Z },
                    new KeyPressDelegate[] { MenuController.Instance.ChangeToEnemyEncyclopedia },
                    new string[] { "Select" }
                );
                CreateBlock("Return to World's End Train Station", Resources.Load<Sprite>("Sprites/MainSprites/ReturnToWorldsEndTrainStation"),
                    "Return to World's End Train Station:", "Warp back to train station hub for faster map navigation",
                    new KeyCode[] { KeyCode.Z },
                    new KeyPressDelegate[] { MenuController.Instance.ChangeToReturnToStation },
                    new string[] { "Select" }
                );
                CreateBlock("Settings", Resources.Load<Sprite>("Sprites/MainSprites/Settings"),
                    "Settings:", "Change various aspects of gameplay including sound and music volume",
                    new KeyCode[] { KeyCode.Z },
                    new KeyPressDelegate[] { MenuController.Instance.ChangeToSettings },
                    new string[] { "Select" }
                );
                CreateBlock("Quit", Resources.Load<Sprite>("Sprites/MainSprites/Quit"),
                    "Quit:", "Quit the game\nNOTE: This does not save your game!",
                    new KeyCode[] { KeyCode.Z },
                    new KeyPressDelegate[] { MenuController.Instance.ChangeToQuit },
                    new string[] { "Select" }
                );
                break;
            case MenuState.Shards:
                // The shard, consumable and quest-item pages get one block per entry in
                // Game.current, in list order. An empty collection gives no blocks and hidden
                // arrows.
                foreach (Shard shard in Game.current.shards) {
                    CreateBlock(shard.GetName(), shard.GetIcon(), shard.GetName() + ":", shard.GetDescription(),
                        new KeyCode[] { KeyCode.Z },
                        new KeyPressDelegate[] { shard.ChangeStatus },
                        new string[] { "Equip" }
                        );
                }
                break;
            case MenuState.Consumables:
                foreach (Consumable consumable in Game.current.consumables) {
                    CreateBlock(consumable.GetName(), consumable.GetIcon(), consumable.GetName() + ":", consumable.GetDescription(),
                        new KeyCode[] { KeyCode.Z },
                        new KeyPressDelegate[] { consumable.UseItem },
                        new string[] { "Use Item" }
                        );
                }
                break;
            case MenuState.QuestItems:
                foreach (QuestItem questItem in Game.current.questItems) {
                    CreateBlock(questItem.GetName(), questItem.GetIcon(), questItem.GetName() + ":", questItem.GetDescription(),
                        questItem.GetKeyCodes(),
                        questItem.GetKeyDelegates(),
                        questItem.GetKeyControlLines());
                }
                break;
            case MenuState.EnemyEncyclopedia:
                // Walks every enemy type by cast, up to the EnemyTypesCount marker.
                for (int i = 0; i < (int)EnemyTypes.EnemyTypesCount; i++) {
                    // Every enemy type gets a block whether or not it is in bestiaryInfo. The cast
                    // loop needs enum values to run from 0 to EnemyTypesCount - 1 without gaps.
                    if (Game.current.bestiaryInfo.Contains((EnemyTypes)i)) {
                        // The sprite path uses the enum name, so CaveSpider loads
                        // Sprites/BestiarySprites/CaveSpider.
                        GameObject encyclopediaBlock = CreateBlock(
                            EnemyInformation.GetEnemyName((EnemyTypes)i), 
                            Resources.Load<Sprite>("Sprites/BestiarySprites/" + (EnemyTypes)i), 
                            EnemyInformation.GetEnemyName((EnemyTypes)i) + ":", EnemyInformation.GetEnemyDescription((EnemyTypes)i),
                            null, null, null);
                    }
                    else {
                        GameObject encyclopediaBlock = CreateBlock(
                            "???",
                            Resources.Load<Sprite>("Sprites/BestiarySprites/" + (EnemyTypes)i),
                            "???", "???",
                            null, null, null);
                        // An unseen enemy reuses its real sprite tinted black. Image colour
                        // multiplies the sprite, so (0,0,0,1) turns every pixel black while
                        // keeping the sprite's alpha, which leaves a silhouette.
                        encyclopediaBlock.GetComponent<BlockController>().blockImage.color = new Color(0f, 0f, 0f, 1f);
                    }
                }
                break;
            case MenuState.Settings:
                break;
            case MenuState.ReturnToStation:
                // When the player is already at the station, only a way back is offered.
                // Elsewhere, Back to Menu is created first, so it is the block selected on entry
                // rather than the warp.
                if (SceneLoader.Instance.GetCurrentSceneName().Equals("World's End Station")) {
                    CreateBlock("Back to Menu", null, "Already at World's End Train Station!", string.Empty,
                        new KeyCode[] { KeyCode.Z },
                        new KeyPressDelegate[] { MenuController.Instance.ChangeToMain },
                        new string[] { "Select" }
                        );
                }
                else {
                    CreateBlock("Back to Menu", null, "Are you sure?", "You will be instantly transported back to the World's End Train Station\nNOTE: This does not save your game!",
                    new KeyCode[] { KeyCode.Z },
                    new KeyPressDelegate[] { MenuController.Instance.ChangeToMain },
                    new string[] { "Select" }
                    );
                    CreateBlock("Return to World's End Train Station", null, "Are you sure?", "You will be instantly transported back to the World's End Train Station\nNOTE: This does not save your game!",
                    new KeyCode[] { KeyCode.Z },
                    new KeyPressDelegate[] { MenuController.Instance.ReturnToWorldsEndTrainStation },
                    new string[] { "Select" }
                    );
                }
                break;
            case MenuState.Quit:
                CreateBlock("Exit the Game", null, "Are you sure?", "You will exit the game.\nNOTE: This does not save your game!",
                    new KeyCode[] { KeyCode.Z },
                    new KeyPressDelegate[] { Application.Quit },
                    new string[] { "Select" }
                    );
                break;
        }

        // This undoes the scroll before the row counter is reset. With topMostVisibleGridRow at 3,
        // the grid had moved up 3 × 138 = 414, so y drops by 414 back to its rest position.
        // Swapping these two lines would leave the grid offset.
        grid.GetComponent<RectTransform>().localPosition = new Vector3(grid.GetComponent<RectTransform>().localPosition.x, grid.GetComponent<RectTransform>().localPosition.y - 138 * topMostVisibleGridRow, 0);
        topMostVisibleGridRow = 0;
        if (currentBlocks.Count > 0) {
            // Selecting the Toggle fires the new block's OnSelect, which sets recentSelection,
            // calls UpdateGridHeight to set the arrows, and fills the control lines.
            currentBlocks[0].GetComponent<Toggle>().Select();
        }
        else {
            // With no blocks, nothing is selected and UpdateGridHeight is not called, so the
            // arrows are hidden here instead.
            upArrow.SetActive(false);
            downArrow.SetActive(false);
        }
    }

    /// <summary>
    /// keys, keyDelegates and keyControlLineTexts are read by the same index, so the last two must
    /// be at least as long as keys. Null keys give a block with no actions or control lines, and
    /// the other two arrays are then not read.
    /// </summary>
    private GameObject CreateBlock(string blockText, Sprite blockSprite, string descriptionHeaderString, string descriptionBodyString, KeyCode[] keys, KeyPressDelegate[] keyDelegates, string[] keyControlLineTexts)
    {
        GameObject block = Instantiate(blockPrefab);
        BlockController blockController = block.GetComponent<BlockController>();
        blockController.blockText.text = blockText;
        blockController.blockImage.sprite = blockSprite;
        blockController.descriptionHeaderString = descriptionHeaderString;
        blockController.descriptionBodyString = descriptionBodyString;
        if (keys != null) {
            for (int i = 0; i < keys.Length; i++) {
                blockController.inputKeys.Add(keys[i]);
                blockController.inputKeyDelegates.Add(keyDelegates[i]);
                blockController.inputKeyControlLineTexts.Add(keyControlLineTexts[i]);
            }
        }
        block.transform.SetParent(grid.transform, false);
        currentBlocks.Add(block);
        return block;
    }

    public void UpdateGridHeight(GameObject selectedBlock)
    {
        // Two blocks share a row and integer division finds it: index 9 is row 4. A block not in
        // the list gives IndexOf -1, and -1 / 2 is 0 in C#, so it is treated as row 0.
        int selectedBlockRowIndex = currentBlocks.IndexOf(selectedBlock) / 2;
        // The grid moves at most one row per call, so it tracks the selection only while each
        // selection change crosses one row. With top row 0, selecting row 4 raises the grid by 138
        // and makes row 1 the top.
        if (selectedBlockRowIndex < topMostVisibleGridRow || selectedBlockRowIndex > topMostVisibleGridRow + 3) {
            if (selectedBlockRowIndex < topMostVisibleGridRow) {
                grid.GetComponent<RectTransform>().localPosition = new Vector3(grid.GetComponent<RectTransform>().localPosition.x, grid.GetComponent<RectTransform>().localPosition.y - 138, 0);
                topMostVisibleGridRow -= 1;
            }
            else {
                grid.GetComponent<RectTransform>().localPosition = new Vector3(grid.GetComponent<RectTransform>().localPosition.x, grid.GetComponent<RectTransform>().localPosition.y + 138, 0);
                topMostVisibleGridRow += 1;
            }
        }

        //Up Arrows
        if (topMostVisibleGridRow > 0) {
            upArrow.SetActive(true);
        }
        else {
            upArrow.SetActive(false);
        }

        //Down Arrows
        if (topMostVisibleGridRow + 3 < Mathf.CeilToInt(currentBlocks.Count / 2f) - 1) {
            // The arrow shows while the last row, ceil(count / 2) - 1, lies below the last visible
            // row, top + 3. Nine blocks give rows 0 to 4, so with top 0 the arrow shows. The seven
            // main-page blocks give rows 0 to 3, so it stays hidden.
            downArrow.SetActive(true);
        }
        else {
            downArrow.SetActive(false);
        }
    }
}
