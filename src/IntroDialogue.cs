/*
 * Plays the opening monologue one line at a time under the current game's player name, then grants
 * a death shard and hands off to the Player Death scene. Start caches the dialogue singleton and
 * the tagged box before launching the coroutine, which needs both.
 */
using System.Collections;
using UnityEngine;

public class IntroDialogue : MonoBehaviour
{
    DialogueText Dialogue;
    GameObject DialogueBox;

    void Start()
    {
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");

        StartCoroutine("DialogueStart");
    }

    IEnumerator DialogueStart()
    {
        Dialogue.DisplayVNText("For so long I’ve traveled......", Game.current.name, DialogueBox, true);
        // Polling showingText once per frame keeps each line on screen until DialogueText finishes
        // with it; without this wait the next call would replace it.
        while (Dialogue.showingText)
            yield return new WaitForEndOfFrame();

        Dialogue.DisplayVNText("So long that I had forgotten why I had been traveling to begin with. ", Game.current.name, DialogueBox, true);
        while (Dialogue.showingText)
            yield return new WaitForEndOfFrame();

        Dialogue.DisplayVNText("I had continued not knowing anything.", Game.current.name, DialogueBox, true);
        while (Dialogue.showingText)
            yield return new WaitForEndOfFrame();

        Dialogue.DisplayVNText("Not my purpose. Nor my goal. Was there any meaning to any of this?", Game.current.name, DialogueBox, true);
        while (Dialogue.showingText)
            yield return new WaitForEndOfFrame();

        Dialogue.DisplayVNText("I don’t know.", Game.current.name, DialogueBox, true);
        while (Dialogue.showingText)
            yield return new WaitForEndOfFrame();

        Dialogue.DisplayVNText("I knew nothing, even at the end of it all.", Game.current.name, DialogueBox, true);
        while (Dialogue.showingText)
            yield return new WaitForEndOfFrame();

        // The Shard constructor auto-equips when fewer than four are equipped, so Game.current
        // must already be set.
        Game.current.shards.Add(new Shard(shardTypes.death));

        // The coroutine is started on the SceneLoader instance, so that object runs it rather than
        // this one.
        SceneLoader.Instance.StartCoroutine("LoadIntoScene","Player Death");
    }
}
