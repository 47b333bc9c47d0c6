/*
 * Tests walking, interaction and dialogue in the overworld by building a scene with
 * World.Overworld plus extra objects, then stepping frames with keys held or pressed. Enter makes
 * a game if none exists, runs the optional objects action inside the scene builder so those
 * objects exist when the scene loads, and keeps the World in w. The tests point the player at a
 * target by writing input_x and input_y on the player's animator, and the alert and Z act on what
 * lies in that direction. Dialogue is advanced with Z presses or read out with ReadAll, and the
 * tests then check Game.current for what an interaction gave.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OverworldTests : SceneTest
{
    World w;

    void Enter(string scene, System.Action objects = null)
    {
        if (Game.current == null)
            World.NewGame();
        Scene(scene, () =>
        {
            w = World.Overworld(Vector3.zero);
            if (objects != null)
                objects();
        });
        Load(scene);
        Step();
    }

    /// <summary>
    /// Holds the key for the given number of frames and counts footsteps. A frame counts when the
    /// footstep source is playing and its time equals that frame's delta, meaning a clip that
    /// started within the frame. The key is released before returning.
    /// </summary>
    int FootstepsWhileHolding(KeyCode key, int frames)
    {
        int steps = 0;
        Input.SetKey(key, true);
        for (int i = 0; i < frames; i++)
        {
            Step();
            if (w.PlayerAudio.isPlaying && w.PlayerAudio.time == Time.deltaTime)
                steps++;
        }
        Input.SetKey(key, false);
        return steps;
    }

    [Fact]
    public void ArrowKeysWalkThePlayerWithFootstepsOnTheGround()
    {
        Enter("Forest");
        int steps = FootstepsWhileHolding(KeyCode.RightArrow, 60);

        // Sixty frames of holding Right move the player 2 units, checked to 3 decimal places, with
        // four footsteps.
        Assert.Equal(2f, w.Player.transform.position.x, 3);
        Assert.True(w.PlayerAnim.GetBool("iswalking"));
        Assert.Equal(1f, w.PlayerAnim.GetFloat("input_x"));
        Assert.Equal(Directions.East, w.Movement.movingDirection);
        Assert.Equal(4, steps);
        // Outdoors the footstep clip comes from the grass set.
        Assert.Same(w.Movement.grass[0], w.PlayerAudio.clip);

        // One frame after the key is released, walking stops and the direction returns to None.
        Step();
        Assert.False(w.PlayerAnim.GetBool("iswalking"));
        Assert.Equal(Directions.None, w.Movement.movingDirection);
    }

    [Fact]
    public void DiagonalsAreAsFastAsStraightLinesAndIndoorsStepsSoundOnTheFloor()
    {
        Enter("Station Hall");
        // W is held for the whole 30 frames that D is held, which gives a diagonal.
        Input.SetKey(KeyCode.W, true);
        Hold(KeyCode.D, 30);
        Input.SetKey(KeyCode.W, false);

        // Thirty diagonal frames cover 1 unit from the origin, the same distance per frame as 2
        // units in 60 straight frames.
        Assert.Equal(1f, w.Player.transform.position.magnitude, 3);
        Assert.Equal(Directions.NorthEast, w.Movement.movingDirection);
        Assert.Same(w.Movement.floor[0], w.PlayerAudio.clip);
        // Indoors, in Station Hall, the clip comes from the floor set at volume 0.8.
        Assert.Equal(0.8f, w.PlayerAudio.volume);
    }

    [Fact]
    public void NothingMovesDuringTextCutscenesFadesOrTheMenu()
    {
        Enter("Forest");
        // Each blocker is tried with 10 frames of Right held, and the player must end where it
        // began.
        w.Movement.inCutscene = true;
        Hold(KeyCode.RightArrow, 10);
        w.Movement.inCutscene = false;

        w.Dialogue.DisplayText("* Hello", w.DialogueBox);
        Hold(KeyCode.RightArrow, 10);
        ReadAll(w);

        w.Fader.StartCoroutine("FadeToBlack");
        Hold(KeyCode.RightArrow, 10);
        Step(30);

        // Escape opens the menu, and the following hold must not move the player while the menu is
        // open.
        Press(KeyCode.Escape);
        Hold(KeyCode.RightArrow, 10);

        Assert.Equal(Vector3.zero, w.Player.transform.position);
        Assert.False(w.PlayerAnim.GetBool("iswalking"));
    }

    [Fact]
    public void WalkingIntoALocationZoneShowsItsName()
    {
        Enter("Forest", () =>
        {
            // The zone is a trigger box tagged LocationZone at x 1.5. At the speed seen above, 30
            // frames of walking carry the player about 1 unit to the right, into the zone.
            GameObject zone = World.Obj("Old Bridge", new Vector3(1.5f, 0, 0));
            zone.tag = "LocationZone";
            zone.AddComponent<BoxCollider2D>().isTrigger = true;
        });
        Hold(KeyCode.RightArrow, 30);

        Assert.Equal("Old Bridge", w.LocationText.text);
        Assert.True(w.LocationBox.GetComponent<Animator>().GetBool("Show"));
        // Within 2.1 seconds the name box's Show flag is cleared again.
        Seconds(2.1f);
        Assert.False(w.LocationBox.GetComponent<Animator>().GetBool("Show"));
    }

    [Fact]
    public void ZOnAPersonShowsTheirLineAndTheClosingZStartsNothingNew()
    {
        Enter("Forest", () =>
        {
            // The villager stands 0.8 to the right, so input_x 1 puts it in front of the player.
            GameObject villager = World.Interactable("Villager", new Vector3(0.8f, 0, 0));
            World.Add<ActionDialogue>(villager, a => a.dialogueRepoVariable = "SNAKE_GOD_BLOCKAGE");
        });
        w.PlayerAnim.SetFloat("input_x", 1);
        Step();
        // The alert shows one step after a talkable object is in front.
        Assert.True(w.Alert.enabled);

        // The first Z starts the line typing; the second finishes it at once while the box stays
        // open.
        Press(KeyCode.Z);
        Assert.True(w.Dialogue.showingText);
        Assert.True(w.Dialogue.printingText);
        Press(KeyCode.Z);
        Assert.Equal("* The way is clear now.", w.Line.text);
        Assert.True(w.Dialogue.showingText);

        // The third Z closes the box, and the five steps after it check that the same press did
        // not start the dialogue again.
        Press(KeyCode.Z);
        Assert.False(w.Dialogue.showingText);
        Assert.Equal("", w.Line.text);
        Step(5);
        Assert.False(w.Dialogue.showingText);

        // Facing away hides the alert.
        w.PlayerAnim.SetFloat("input_x", -1);
        Step();
        Assert.False(w.Alert.enabled);
    }

    [Fact]
    public void TheAlertShowsOnlyWhenTheNearestThingInFrontCanBeTalkedTo()
    {
        Enter("Forest", () =>
        {
            // A thin wall on the interact layer at 0.5 stands between the player and the villager
            // at 0.8, and the wall has no action component.
            GameObject wall = World.Obj("Wall", new Vector3(0.5f, 0, 0));
            wall.layer = World.InteractLayer;
            wall.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 2);
            World.Interactable("Villager", new Vector3(0.8f, 0, 0)).AddComponent<ActionVNDialogue>();
            World.Interactable("Far Villager", new Vector3(0, 3, 0)).AddComponent<ActionVNDialogue>();
        });
        w.PlayerAnim.SetFloat("input_x", 1);
        Step();
        // With the wall nearest in front, no alert shows and Z opens nothing.
        Assert.False(w.Alert.enabled);
        Press(KeyCode.Z);
        Assert.False(w.Dialogue.showingText);

        // Facing up, the far villager 3 units away still gets no alert.
        w.PlayerAnim.SetFloat("input_x", 0);
        w.PlayerAnim.SetFloat("input_y", 1);
        Step();
        Assert.False(w.Alert.enabled);
    }

    [Fact]
    public void ASpeakerIsNamedAndTheirLineBracketed()
    {
        Enter("Forest", () =>
        {
            World.Add<ActionVNDialogue>(World.Interactable("Soph", new Vector3(0.8f, 0, 0)), a =>
            {
                a.dialogueText = "Welcome.";
                a.characterName = "Soph";
                a.brackets = true;
            });
        });
        w.PlayerAnim.SetFloat("input_x", 1);
        // Two Z presses start the line and then finish it.
        Press(KeyCode.Z);
        Press(KeyCode.Z);
        // With brackets set, the line is wrapped in the corner brackets U+300C and U+300D, and the
        // name goes in the speaker box, which is cleared once the text is read.
        Assert.Equal("\u300CWelcome.\u300D", w.Line.text);
        Assert.Equal("Soph", w.Speaker.text);
        ReadAll(w);
        Assert.Equal("", w.Speaker.text);
    }

    [Fact]
    public void ATwoChoicePromptRepliesToTheChosenAnswer()
    {
        GameObject option1 = null, option2 = null;
        // Two separate sprite objects let Assert.Same tell the highlighted option from the other.
        Sprite active = new Sprite(), inactive = new Sprite();
        Enter("Forest", () =>
        {
            option1 = World.OptionBox("Option 1");
            option2 = World.OptionBox("Option 2");
            World.Add<ActionDialogueWith2Choices>(World.Interactable("Altar", new Vector3(0.8f, 0, 0)), a =>
            {
                a.Option1Box = option1;
                a.Option2Box = option2;
                a.activeBox = active;
                a.inactiveBox = inactive;
                a.dialogueText = "* An altar.";
                a.Option1 = "Pray";
                a.Option2 = "Leave";
            });
        });
        w.PlayerAnim.SetFloat("input_x", 1);
        Press(KeyCode.Z);
        Press(KeyCode.Z);
        // Once the prompt is typed and finished, both option boxes show with Option 1 highlighted.
        Assert.True(w.Dialogue.showingChoices);
        Assert.True(option1.GetComponent<Image>().enabled);
        Assert.Equal("Leave", option2.GetComponentInChildren<Text>().text);
        Assert.Same(active, option1.GetComponent<Image>().sprite);

        // Right moves the highlight to Option 2, and Z picks it, hiding the boxes before the
        // reply.
        Press(KeyCode.RightArrow);
        Assert.Same(active, option2.GetComponent<Image>().sprite);
        Assert.Same(inactive, option1.GetComponent<Image>().sprite);
        Press(KeyCode.Z);
        Assert.False(option1.GetComponent<Image>().enabled);
        Assert.Equal(new List<string> { "* You feel an ominous presence beneath your feet as you turn to walk away." }, ReadAll(w));

        // Two Z presses bring the prompt back, Left returns to Option 1, and Z picks Pray.
        Press(KeyCode.Z);
        Press(KeyCode.Z);
        Press(KeyCode.LeftArrow);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* You kneel before the altar. And offer a prayer for the fallen." }, ReadAll(w));
    }

    [Fact]
    public void TheBartenderTopsWeakPotionsUpToEight()
    {
        World.NewGame();
        Game.current.consumables.Clear();
        // One strong and three weak potions; only weak potions are topped up.
        Game.current.consumables.Add(new Consumable(consumableTypes.strongPotion));
        for (int i = 0; i < 3; i++)
            Game.current.consumables.Add(new Consumable(consumableTypes.weakPotion));
        Enter("Forest", () => World.Interactable("Bartender", new Vector3(0.8f, 0, 0)).AddComponent<ActionBartender>());
        w.PlayerAnim.SetFloat("input_x", 1);

        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* The doll-like bartender hands you a tray of potions" }, ReadAll(w));
        // Five weak potions are added to reach eight, which makes 9 items with the strong one.
        Assert.Equal(8, Game.current.consumables.FindAll(c => c.type == consumableTypes.weakPotion).Count);
        Assert.Equal(9, Game.current.consumables.Count);

        // With eight weak potions already held, a second talk gives nothing.
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* The doll-like bartender stands motionless unwilling to provide you with more items" }, ReadAll(w));
        Assert.Equal(9, Game.current.consumables.Count);
    }

    [Fact]
    public void ChestsAndPickUpsGiveTheirItemOnceAndTheRoomRemembers()
    {
        GameObject chest = null, questChest = null, camera = null;
        // The same builder is used again for the reload below. It assigns the captured variables,
        // so the assertions after the reload read whatever it assigned last.
        System.Action objects = () =>
        {
            chest = World.Interactable("Chest", new Vector3(0.8f, 0, 0));
            chest.AddComponent<Animator>();
            chest.AddComponent<AudioSource>();
            World.Add<ActionChest>(chest, c =>
            {
                c.item = consumableTypes.potion;
                c.chest = new[] { World.Clip() };
            });
            // Only the quest chest sits under the World's Locator and carries a SerializedObject,
            // whose state is checked after it opens.
            questChest = World.Interactable("Glass Chest", new Vector3(-0.8f, 0, 0), w.Locator.transform);
            questChest.AddComponent<Animator>();
            questChest.AddComponent<AudioSource>();
            questChest.AddComponent<SerializedObject>();
            World.Add<ActionChestQuestItem>(questChest, c =>
            {
                c.item = questItemTypes.Glass;
                c.chest = new[] { World.Clip() };
            });
            camera = World.Interactable("Camera", new Vector3(0, 0.8f, 0));
            World.Add<ActionItemDialogue>(camera, a =>
            {
                a.dialogueText = "* An old camera lies on the desk.";
                a.item = questItemTypes.YoukaiCamera;
            });
        };
        Enter("Apartment", objects);
        // The count before opening is also the index at which the new potion is expected.
        int potions = Game.current.consumables.Count;

        w.PlayerAnim.SetFloat("input_x", 1);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* You have received the Regular Potion" }, ReadAll(w));
        // A second Z on the opened chest shows nothing and gives nothing more.
        Press(KeyCode.Z);
        Assert.False(w.Dialogue.showingText);
        Assert.Equal(potions + 1, Game.current.consumables.Count);
        Assert.Equal(consumableTypes.potion, Game.current.consumables[potions].type);
        Assert.True(chest.GetComponent<Animator>().GetBool("Open"));

        w.PlayerAnim.SetFloat("input_x", -1);
        Press(KeyCode.Z);
        Assert.Equal(new List<string> { "* You have received the Crystal Glass" }, ReadAll(w));
        // Opening the quest chest sets initialState on its serialized state to false.
        Assert.False(questChest.GetComponent<SerializedObject>().state.initialState);

        w.PlayerAnim.SetFloat("input_x", 0);
        w.PlayerAnim.SetFloat("input_y", 1);
        Press(KeyCode.Z);
        // The camera shows its own line, then the item received, and sets triggerCameraObtained.
        Assert.Equal(new List<string> { "* An old camera lies on the desk.", "* You have received the Youkai Camera" }, ReadAll(w));
        Assert.True(Game.current.triggerCameraObtained);
        Assert.Equal(new[] { questItemTypes.Glass, questItemTypes.YoukaiCamera }, Game.current.questItems.ConvertAll(q => q.type));
        Press(KeyCode.Z);
        Assert.False(w.Dialogue.showingText);
        Assert.Equal(2, Game.current.questItems.Count);

        // Leaving for Hallway and loading Apartment again checks what the room remembers.
        Scene("Hallway", () => World.Overworld(Vector3.zero));
        Load("Hallway");
        Load("Apartment");
        Step();
        // The quest chest comes back open, the camera object is hidden, and Z on the chest gives
        // nothing more.
        Assert.True(questChest.GetComponent<ActionChestQuestItem>().open);
        Assert.True(questChest.GetComponent<Animator>().GetBool("Open"));
        Assert.False(camera.activeSelf);
        w.PlayerAnim.SetFloat("input_x", -1);
        Press(KeyCode.Z);
        Assert.False(w.Dialogue.showingText);
        Assert.Equal(2, Game.current.questItems.Count);
    }
}
