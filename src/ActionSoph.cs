/*
 * Runs the station master's introduction the first time and a single farewell line on every later
 * interaction, with a flag on Game.current deciding which. The intro coroutine shows each line
 * through DialogueText.Instance and waits for it to close before showing the next. It then marks
 * the intro as seen and saves the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionSoph : MonoBehaviour
{
    DialogueText Dialogue;

    GameObject DialogueBox;

    void Start(){
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }
    public void Action(){
        // Once the intro flag is set, only this one line is shown, with no coroutine and no save.
        if(Game.current.triggerWorldsEndIntro){
            DialogueText.Instance.DisplayVNText("I pray you find what you are searching for in the dying world, traveler.", "Soph", DialogueBox, true);
        }else{
            StartCoroutine("FirstDialogue");
        }
    }

    private IEnumerator FirstDialogue(){
        // The speaker is shown as "??????" until this first line has introduced Soph by name.
        DialogueText.Instance.DisplayVNText("I am Soph. I serve as the master of the station.", "??????", DialogueBox, true);
        // WaitUntil polls once per frame, so each line stays up until the player closes it.
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("However, I regret to inform you that your destined train hasn't arrived yet.", "Soph", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Feel free to use any others that arrive. Though I do have to caution you, the world is nearing its end.", "Soph", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("So please enjoy the last moments of it all.", "Soph", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("But before you board a train, I strongly urge you traveler to speak to the Bartender to the southwest of here.", "Soph", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("He'll be able to provide you with some supplies to assist in your journey.", "Soph", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Also, know that the in the world's ever increasing chaos, things have become rather dangerous.", "Soph", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Prepare yourself by visiting the training bot by the fountain southeast of here.", "Soph", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        // The flag is set before SaveLoad.Save so that the saved state records the finished intro;
        // if the coroutine stops before this point, neither happens and the full intro plays again
        // on the next interaction.
        Game.current.triggerWorldsEndIntro = true;
        SaveLoad.Save();
    }
}
