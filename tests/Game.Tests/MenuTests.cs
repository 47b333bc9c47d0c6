/*
 * Tests the in-game pause menu by building an overworld scene, opening the menu with Escape and
 * driving it with the arrow keys, Z and X. Open makes a game if none exists, builds and loads the
 * scene, and keeps the World in w for the assertions. Choose moves the selection down to a label
 * and presses Z. Assertions read the shared MenuController instance and MenuListBlocksController
 * for headers, descriptions and grid scroll, and read Game.current for what a choice changed. Each
 * test covers one menu branch: consumables, shards, quest items, the encyclopedia, returning to
 * World's End and quitting.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : SceneTest
{
    World w;
    TrainStationController station;

    /// <summary>
    /// A game the test has already made is kept, so the shards, items or clock values it set reach
    /// the menu.
    /// </summary>
    Menu Open(string scene = "Forest")
    {
        if (Game.current == null)
            World.NewGame();
        Scene(scene, () => w = World.Overworld(Vector3.zero, clock: true));
        Load(scene);
        Step();
        // Escape comes after one step, once the scene is running.
        Press(KeyCode.Escape);
        return w.Menu;
    }

    void Choose(Menu menu, string label)
    {
        // Only Down is pressed, so callers first move the selection above a target where needed.
        // The cap of 20 presses turns a missing label into a failed assert instead of an endless
        // loop.
        for (int i = 0; i < 20 && menu.Selected() != label; i++)
            Press(KeyCode.DownArrow);
        Assert.Equal(label, menu.Selected());
        Press(KeyCode.Z);
    }

    /// <summary>
    /// Menu state is read from the single static instance each time it is used.
    /// </summary>
    MenuController Controller
    {
        get { return MenuController.Instance; }
    }

    [Fact]
    public void EscapeOpensTheMenuArrowsMoveTheSelectionXGoesBackAndEscapeCloses()
    {
        Menu menu = Open();
        Assert.True(Controller.inMenu);
        Assert.True(menu.Canvas.activeSelf);
        Assert.Equal("Main Menu", Controller.listHeaderText.text);
        Assert.Equal(new List<string> { "Shards", "Consumables", "Quest Items", "Enemy Encyclopedia", "Return to World's End Train Station", "Settings", "Quit" }, menu.BlockLabels());
        Assert.Equal("Shards", menu.Selected());
        Assert.Equal("Shards:", Controller.descriptionHeaderText.text);
        Assert.Equal("Z - Select", menu.ControlLines[0].text);
        // A new game starts at full health, 200 of 200.
        Assert.Equal("HP\n200/200", Controller.iconRightText.text);
        Assert.False(menu.XLine.gameObject.activeSelf);

        Press(KeyCode.DownArrow);
        Assert.Equal("Consumables", menu.Selected());
        Assert.Equal("Items mainly used in battle", Controller.descriptionBodyText.text);

        Press(KeyCode.Z);
        Assert.Equal("Consumables", Controller.listHeaderText.text);
        // A new game holds 11 consumables, more than fit at once, so only the down scroll arrow
        // shows at first.
        Assert.Equal(11, menu.BlockLabels().Count);
        Assert.True(menu.XLine.gameObject.activeSelf);
        Assert.Equal("Z - Use Item", menu.ControlLines[0].text);
        Assert.False(menu.UpArrow.activeSelf);
        Assert.True(menu.DownArrow.activeSelf);
        for (int i = 0; i < 8; i++)
            Press(KeyCode.DownArrow);
        // Eight Down presses move past the visible rows, so the grid scrolls by one row to a y of
        // 138 and the up arrow appears.
        Assert.Equal(1, MenuListBlocksController.menuListBlocksController.topMostVisibleGridRow);
        Assert.Equal(138f, menu.Grid.transform.localPosition.y);
        Assert.True(menu.UpArrow.activeSelf);

        Press(KeyCode.X);
        Assert.Equal("Main Menu", Controller.listHeaderText.text);
        // X returns to the main list and resets the grid scroll to 0.
        Assert.Equal(0f, menu.Grid.transform.localPosition.y);
        Assert.True(Controller.iconLeftImage.gameObject.activeSelf);
        Assert.True(Controller.iconRightImage.gameObject.activeSelf);
        Choose(menu, "Settings");
        Assert.Equal("Settings", Controller.listHeaderText.text);
        // Settings opens an empty list, so the down arrow is hidden.
        Assert.Empty(menu.BlockLabels());
        Assert.False(menu.DownArrow.activeSelf);

        Press(KeyCode.Escape);
        Assert.False(Controller.inMenu);
        Assert.False(menu.Canvas.activeSelf);
    }

    [Fact]
    public void TheMenuStaysShutWhileTextIsPrintingOrACutsceneRuns()
    {
        World.NewGame();
        Scene("Forest", () => w = World.Overworld(Vector3.zero));
        Load("Forest");
        // The line is long enough to still be printing one step later, when Escape is pressed.
        w.Dialogue.DisplayText("* A long line that takes a while to type out.", w.DialogueBox);
        Step();
        Press(KeyCode.Escape);
        Assert.False(Controller.inMenu);
        ReadAll(w);

        // Setting inCutscene directly is enough to keep the menu shut.
        w.Movement.inCutscene = true;
        Press(KeyCode.Escape);
        Assert.False(Controller.inMenu);
    }

    [Fact]
    public void ReturningToWorldsEndStoresTheClockAndTakesTheTrainThere()
    {
        // The stored clock value starts at 600 so the test can check what the trip writes back.
        World.NewGame().recentTimeForGame = 600;
        Game.current.triggerWorldsEndIntroCutscene = true;
        Scene("World's End Station", () =>
        {
            w = World.Overworld(new Vector3(5, 5, 0), clock: true);
            station = Stations.Build(TrainStops.WorldsEnd, Vector3.zero);
            // The station scene holds a WorldsEndCutSceneController that is given the clock's
            // GameObject.
            World.Add<WorldsEndCutSceneController>(World.Obj("Cutscene"), c => c.clock = w.Clock.gameObject);
        });
        Menu menu = Open();
        Choose(menu, "Return to World's End Train Station");
        // The first choice only asks for confirmation; choosing the same label again takes the
        // train.
        Assert.Equal(new List<string> { "Back to Menu", "Return to World's End Train Station" }, menu.BlockLabels());
        Assert.Equal("Are you sure?", Controller.descriptionHeaderText.text);
        // Four simulated seconds pass with the menu open before confirming, and the stored value
        // then reads 602, two more than the starting 600.
        Seconds(4);
        Choose(menu, "Return to World's End Train Station");
        Step();

        Assert.Equal("World's End Station", ActiveScene);
        Assert.Equal(602, Game.current.recentTimeForGame);
        Assert.True(w.Player.activeSelf);
        Assert.Equal(station.playerArriveLocation, w.Player.transform.position);
        // This trip arrives on the default train, not the save train that Continue uses.
        Assert.Equal(TrainTypes.Default, Stations.TrainAt(station).trainType);

        Press(KeyCode.Escape);
        Choose(w.Menu, "Return to World's End Train Station");
        // Already at World's End, the option offers only Back to Menu, and Z on it returns to the
        // main list.
        Assert.Equal(new List<string> { "Back to Menu" }, w.Menu.BlockLabels());
        Assert.Equal("Already at World's End Train Station!", Controller.descriptionHeaderText.text);
        Press(KeyCode.Z);
        Assert.Equal("Main Menu", Controller.listHeaderText.text);
    }

    [Fact]
    public void QuitAsksAndThenQuits()
    {
        Menu menu = Open();
        Choose(menu, "Quit");
        // Quit shows one confirm entry, and Engine.QuitRequested is set only once that entry is
        // chosen.
        Assert.Equal(new List<string> { "Exit the Game" }, menu.BlockLabels());
        Assert.False(Engine.QuitRequested);
        Press(KeyCode.Z);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ZOnAShardEquipsOrUnequipsItUpToFourAndTheLastOneStays()
    {
        Game game = World.NewGame();
        foreach (shardTypes type in new[] { shardTypes.death, shardTypes.denial, shardTypes.hate, shardTypes.despair, shardTypes.longing })
            game.shards.Add(new Shard(type));
        // Adding five shards leaves four equipped; the fifth, Longing, is not.
        Assert.Equal(4, game.totalShardsEquipped);
        Menu menu = Open();
        Choose(menu, "Shards");
        Assert.Equal(5, menu.BlockLabels().Count);
        Assert.Equal("Z - Equip", menu.ControlLines[0].text);

        // With four shards already equipped, Z on Longing leaves it unequipped.
        Choose(menu, "Shard of Longing");
        Assert.False(game.shards[4].isEquipped);
        Assert.Equal(4, game.totalShardsEquipped);

        // After Longing is chosen the selection is on the fifth entry, and four Up presses reach
        // Death at the top.
        for (int i = 0; i < 4; i++)
            Press(KeyCode.UpArrow);
        Assert.Equal("Shard of Death", menu.Selected());
        Press(KeyCode.Z);
        Assert.False(game.shards[0].isEquipped);
        Choose(menu, "Shard of Longing");
        Assert.True(game.shards[4].isEquipped);
        // Unequipping Death frees a slot that Longing then takes, and the four slots read Denial,
        // Hate, Despair, Longing.
        Assert.Equal(new[] { game.shards[1], game.shards[2], game.shards[3], game.shards[4] }, game.GetEquippedShards());

        // Z is pressed on each equipped shard in turn: the first three unequip, but Longing, the
        // last one left equipped, stays.
        foreach (string name in new[] { "Shard of Denial", "Shard of Hate", "Shard of Despair", "Shard of Longing" })
        {
            for (int i = 0; i < 4; i++)
                Press(KeyCode.UpArrow);
            Choose(menu, name);
        }
        Assert.Equal(1, game.totalShardsEquipped);
        Assert.True(game.shards[4].isEquipped);
        // The remaining shard sits in the first slot and the other three slots are null.
        Assert.Equal(new Shard[] { game.shards[4], null, null, null }, game.GetEquippedShards());
    }

    [Fact]
    public void APotionHealsIsUsedUpAndTheMenuReopensOnConsumables()
    {
        Game game = World.NewGame();
        // The potions are listed as weak, strong, then attack-up, so the first Z uses the weak
        // one.
        game.currentHealth = 120;
        game.consumables.Clear();
        game.consumables.Add(new Consumable(consumableTypes.weakPotion));
        game.consumables.Add(new Consumable(consumableTypes.strongPotion));
        game.consumables.Add(new Consumable(consumableTypes.attackUp));
        Menu menu = Open();
        Choose(menu, "Consumables");

        Press(KeyCode.Z);
        // The weak potion adds 50, taking health from 120 to 170, and is removed from the list.
        Assert.Equal(170, game.currentHealth);
        Assert.Equal(2, game.consumables.Count);
        // The menu closes while the message shows and reopens on Consumables once ReadAll has read
        // the message.
        Assert.False(Controller.inMenu);
        Assert.Equal(new List<string> { "* Used weak potion to restore a bit health" }, ReadAll(w));
        Assert.True(Controller.inMenu);
        Assert.Equal("Consumables", Controller.listHeaderText.text);
        Assert.Equal(new List<string> { "Strong Potion", "Attack Up" }, menu.BlockLabels());

        Press(KeyCode.Z);
        // The strong potion brings health to 200, the full value shown as 200/200.
        Assert.Equal(200, game.currentHealth);
        ReadAll(w);

        Press(KeyCode.Z);
        // Attack Up is refused outside battle: it stays in the list and the menu stays on
        // Consumables.
        Assert.Equal(new List<string> { "Can't use that item outside of battle." }, ReadAll(w));
        Assert.Equal(consumableTypes.attackUp, Assert.Single(game.consumables).type);
        Assert.Equal("Consumables", Controller.listHeaderText.text);
    }

    [Fact]
    public void TheCameraTakesAPhotoOfTheLocationAndXOpensTheViewer()
    {
        Game game = World.NewGame();
        game.questItems.Add(new QuestItem(questItemTypes.YoukaiCamera));
        // The Camera scene is registered so that X can load it later.
        Scene("Camera", () => World.EnsureLoader());
        Menu menu = Open("Forest");
        // The location text becomes part of the photo's file name.
        w.LocationText.text = "Saigyou Ayakashi";
        Choose(menu, "Quest Items");
        Assert.Equal("Youkai Camera", menu.Selected());
        Assert.Equal("Z - Take Picture", menu.ControlLines[0].text);
        Assert.Equal("X - View Pictures", menu.ControlLines[1].text);

        Press(KeyCode.Z);
        Assert.False(Controller.inMenu);
        Assert.True(w.Movement.inCutscene);
        // The file holds the camera's render at the photo resolution.
        byte[] photo = File.ReadAllBytes(dataPath + "/" + game.photoDirectoryName + "/1_Saigyou Ayakashi.png");
        // A PNG file starts with an 8-byte signature and then the IHDR chunk's length and type, so
        // width and height are the big-endian 32-bit values at bytes 16 and 20.
        Assert.Equal(w.Capture.resWidth, BinaryPrimitives.ReadInt32BigEndian(photo.AsSpan(16)));
        Assert.Equal(w.Capture.resHeight, BinaryPrimitives.ReadInt32BigEndian(photo.AsSpan(20)));
        // After 0.6 simulated seconds the TakePicture flag is set, the menu has reopened on Quest
        // Items and the cutscene flag is cleared.
        Seconds(0.6f);
        Assert.True(w.Capture.GetComponent<Animator>().GetBool("TakePicture"));
        Assert.True(Controller.inMenu);
        Assert.Equal("Quest Items", Controller.listHeaderText.text);
        Assert.False(w.Movement.inCutscene);

        Press(KeyCode.Z);
        Seconds(0.6f);
        // Photo numbers count up with each picture, so the second one is 2.
        Assert.True(File.Exists(dataPath + "/" + game.photoDirectoryName + "/2_Saigyou Ayakashi.png"));

        // Saving moves the photos out of the folder; the next one still gets a new number.
        SaveLoad.Save();
        Press(KeyCode.Z);
        Seconds(0.6f);
        Assert.True(File.Exists(dataPath + "/" + game.photoDirectoryName + "/3_Saigyou Ayakashi.png"));

        // The player is moved first so the test can check which position is recorded before the
        // viewer opens.
        w.Player.transform.position = new Vector3(2, 3, 0);
        Press(KeyCode.X);
        Assert.Equal("Camera", ActiveScene);
        // Opening the viewer records the scene to return to in enemyLevelOfOrigin and the player's
        // position in playerPreBattlePosition.
        Assert.Equal("Forest", game.enemyLevelOfOrigin);
        Assert.Equal(new Vector3(2, 3, 0), game.playerPreBattlePosition.GetPosition());
    }

    [Fact]
    public void TheEncyclopediaNamesTheEnemiesMetAndHidesTheRest()
    {
        Game game = World.NewGame();
        game.bestiaryInfo.Add(EnemyTypes.FeralWolf);
        Menu menu = Open();
        Choose(menu, "Enemy Encyclopedia");

        // Eight enemy entries are listed, and only the one in bestiaryInfo, third in the list,
        // shows its name.
        Assert.Equal(new List<string> { "???", "???", "Feral Wolf", "???", "???", "???", "???", "???" }, menu.BlockLabels());
        Assert.Equal("???", Controller.descriptionBodyText.text);
        // The first entry is unmet, so its image is solid black and its description reads ???.
        Assert.Equal(new Color(0, 0, 0, 1), MenuListBlocksController.menuListBlocksController.currentBlocks[0].GetComponent<BlockController>().blockImage.color);
        Press(KeyCode.DownArrow);
        Press(KeyCode.DownArrow);
        // Two Down presses reach the met entry, which shows its name, description and a sprite.
        Assert.Equal("Feral Wolf:", Controller.descriptionHeaderText.text);
        Assert.Equal("Strong, towering, and untamable, this hunter acts to kill", Controller.descriptionBodyText.text);
        Assert.NotNull(MenuListBlocksController.menuListBlocksController.currentBlocks[2].GetComponent<BlockController>().blockImage.sprite);
        // Encyclopedia entries show no control hint.
        Assert.Empty(menu.ControlLines[0].text);
    }
}
