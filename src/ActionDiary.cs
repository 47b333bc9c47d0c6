/*
 * Plays the diary's four entries in order, one per interaction, using stage flags on Game.current
 * to pick which entry to show. Action checks the flags from newest to oldest and starts one
 * coroutine by name. Each coroutine shows its lines one at a time through DialogueText.Instance,
 * waiting for each to be closed before showing the next. The first entry always advances the
 * stage, while later entries advance only when Game.current.printedImageSceneName equals the scene
 * that entry asks for. The last stage also hands out the quest item, a memory count and a shard,
 * and after that every interaction shows a single closing line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionDiary : MonoBehaviour
{
    DialogueText Dialogue;

    /// <summary>
    /// Found once by the "Dialogue Box" tag in Start and passed to every display call; if no object
    /// carries that tag it stays null.
    /// </summary>
    GameObject DialogueBox;
    GameObject camera;

    void Start(){
        camera = GameObject.FindGameObjectWithTag("MainCamera");
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }

    /// <summary>
    /// Chooses one branch by checking flags from the latest stage down, so only the next unread
    /// entry plays even when several flags are set; for example, with the first and second flags
    /// set and the third unset, it starts ThirdDialogue.
    /// </summary>
    public void Action(){
        // The completed state is checked first and shows one line directly, with no coroutine, no
        // waiting and no change to any state.
        if(Game.current.triggerCompletedDiary){
            DialogueText.Instance.DisplayText("* A dusty diary lies on the table, its been filled with memories", DialogueBox);
        }else if(Game.current.triggerThirdDiary){
            // Coroutines are started by name string, so the string must match the method name
            // exactly; a renamed method is not caught at compile time.
            StartCoroutine("FourthDialogue");
        }else if(Game.current.triggerSecondDiary){
            StartCoroutine("ThirdDialogue");
        }else if(Game.current.triggerFirstDiary){
            StartCoroutine("SecondDialogue");
        }else{
            // No flag set yet means no entry has been finished, so the first entry plays.
            StartCoroutine("FirstDialogue");
        }
    }

    private IEnumerator FirstDialogue(){
        DialogueText.Instance.DisplayText("* A dusty diary lies on the table, its been a while since it was last used", DialogueBox);
        // WaitUntil checks its condition once per frame, so the next line only appears after the
        // player has closed the current one; the same wait follows every line below.
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayText("* You open it and decide to read the first entry", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        // Diary lines are attributed to "Diary" and pass true for the brackets argument in every
        // entry.
        DialogueText.Instance.DisplayVNText("Mother and Father suggested that I start a diary. But a diary? What would I even write? I don't really ahve anything to share.", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("I woke up went to school and now I'm here but that's it.", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Agh rereading this is just making me feel embarassed I'll stop for now.", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayText("* There's another entry on the page after this", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        // The flag is set only after the last line closes; if the coroutine stops earlier, for
        // instance because this object is deactivated, the stage does not advance and the first
        // entry plays again next time.
        Game.current.triggerFirstDiary = true;
    }

    private IEnumerator SecondDialogue(){
        DialogueText.Instance.DisplayText("* A dusty diary lies on the table, its been a while since it was last used", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayText("* You open it and decide to read the second entry", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Today I heard about a theatre filled with crows. Apparently a white bird sings beautiful songs there.", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("I don't think I could go but I'd like to someday.", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Maybe I could have some friends go with me. That'd be fun I think? Its been a while since the last time.", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayText("* You see a spot where a picture was meant to be placed of the inside of the theatre", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        // Exact, case-sensitive comparison with the printed photo's scene name; any other value,
        // including null, ends the coroutine here with the flag unset, so the next interaction
        // replays this second entry from the start.
        if(Game.current.printedImageSceneName == "Audience of Statues"){
            DialogueText.Instance.DisplayText("* You place a photo of the Audience of Statues on the page thinking its what the author would of wanted", DialogueBox);
            yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
            DialogueText.Instance.DisplayText("* You notice there's another entry on the page after this", DialogueBox);
            yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
            // Makes Action pick ThirdDialogue on the next interaction.
            Game.current.triggerSecondDiary = true;
        }
    }

    private IEnumerator ThirdDialogue(){
        DialogueText.Instance.DisplayText("* A dusty diary lies on the table, its been a while since it was last used", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayText("* You open it and decide to read the third entry", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("I don't understand why I continue to fill this out. I don't really have much to say.", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("But apparently an exercise like this is helpful in becoming socialable.", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Anyways I always thought that Cherry Blossoms were pretty. I think they'd smell nice if I could see them in person. But none are near where I live.", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("I'd like Mother and Father to see them with me if I could though. We could make it a picnic! I heard the Saigyou Ayakashi is the biggest around.", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayText("* Instead of a picture there is an old crayon drawing of cherry blossoms and a family", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayText("* You want to again fill the memory in with a photo by finding the Saigyou Ayakashi", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        // Same gate as the second entry, but the required scene is now "Saigyou Ayakashi"; this
        // code only reads printedImageSceneName and never clears it.
        if(Game.current.printedImageSceneName == "Saigyou Ayakashi"){
            DialogueText.Instance.DisplayText("* You place a photo of the Saigyou Ayakashi on the page thinking its what the author would of wanted", DialogueBox);
            yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
            DialogueText.Instance.DisplayText("* You notice there's another entry on the page after this", DialogueBox);
            yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
            // Makes Action route to FourthDialogue on the next interaction.
            Game.current.triggerThirdDiary = true;
        }
    }

    private IEnumerator FourthDialogue(){
        DialogueText.Instance.DisplayText("* A dusty diary lies on the table, its been a while since it was last used", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayText("* You open it and decide to read the last entry you can find", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("I don't think I'll continue to write in this anymore.", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Recently I've only been using the Internet and other things on my computer. But anything else...is a bit too much for me.", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("I'm just not a socialable type. Even online I find myself unable to communicate. And even this is too troublesome", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("I think I'll leave my room though. I'd like to see the corpse of that White Snake God. They say that it grants blessings.", "Diary", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayText("* You see a spot where room was left for a picture of the White Snake God", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        // Final gate: the printed scene name must be exactly "Naraka - Former Snake God".
        if(Game.current.printedImageSceneName == "Naraka - Former Snake God"){
            DialogueText.Instance.DisplayText("* You place a photo of the Former Snake God on the page thinking its what the author would of wanted", DialogueBox);
            yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
            DialogueText.Instance.DisplayText("* You close the diary, the memories of the diary have been completed", DialogueBox);
            yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
            DialogueText.Instance.DisplayText("* You've obtained the Essence of Loneliness", DialogueBox);
            yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
            // Rewards are applied in order, each one only after its announcing line is closed: the
            // quest item and the memory count first, then the shard, and finally the completion
            // flag.
            Game.current.questItems.Add(new QuestItem(questItemTypes.EssenceOfLoneliness));
            Game.current.totalMemoriesCollected++;
            DialogueText.Instance.DisplayText("* You've obtained the Shard of Loneliness", DialogueBox);
            yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
            Game.current.shards.Add(new Shard(shardTypes.loneliness));
            // Set last, after the rewards are added; once it is true, Action only shows the
            // closing line, so this diary cannot grant the rewards again.
            Game.current.triggerCompletedDiary = true;
        }
    }
}
