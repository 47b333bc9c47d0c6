/*
 * Runs the songstress's quest line in the theatre. Each interaction picks dialogue from the save
 * flags, checked from the latest stage back to the first, and some stages run a coroutine that
 * waits for each line to finish before showing the next. The first talk sets the intro flag, and
 * the talk after the prison stage sets the apology flag that the bell keeper reads. Once the bell
 * tower flag is set, the ending grants the quest rewards, wipes the screen through the transition
 * material and loads the end-of-world scene.
 */
using UnityEngine;
using System.Collections;

public class ActionCrowSinger: MonoBehaviour {
    private DialogueText Dialogue;
    private GameObject DialogueBox;
    /// <summary>
    /// Material whose _Cutoff value the ending raises from 0 to just past 1 to wipe the screen; it
    /// is assigned in the inspector.
    /// </summary>
    public Material battleTransMat;
    float cutoff;
    GameObject camera;

    // Use this for initialization
    private void Start() {
        camera = GameObject.FindGameObjectWithTag("MainCamera");
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }

    public void Action() {
        // Flags are tested from the final stage backwards, so when several are set at once the
        // latest stage wins.
        if (Game.current.triggerUntendedTheatreCompleted) {
            //dialogue for after completion
            DialogueText.Instance.DisplayVNText("Aahh a traveler. I'm sorry but I'm too tired now to put on a performance. Come back tomorrow.", "Tenma", DialogueBox, true);
        } else if (Game.current.triggerUntendedTheatreBellTower) {
            StartCoroutine("End");
        }else if (Game.current.triggerUntendedTheatrePrison) {
            // Reached with the prison flag set but neither the completed nor the bell tower flag.
            StartCoroutine("AfterPrisonDialogue");
        } else if (Game.current.triggerUntendedTheatreIntro) {
            DialogueText.Instance.DisplayVNText("Would you mind helping me prepare the theatre? Extinguish the candles for my kin cannot handle the light well.", "Tenma", DialogueBox, true);
        } else {
            StartCoroutine("FirstDialogue");
        }
    }

    IEnumerator FirstDialogue() {
        DialogueText.Instance.DisplayVNText("Aaah a new face but you are not of my flock. I am Tenma the Songstress.", "??????", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Once this theatre was full of my kin but now only a few remain.", "Tenma", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("I'd like to put on one final concert but the Bell Tower has stopped ringing and the stage is a mess.", "Tenma", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Would you mind helping me prepare the theatre? Extinguish the candles for my kin cannot handle the light well.", "Tenma", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);

        // The flag is set only after the last line closes; until then, talking again takes the
        // else branch and starts this conversation over.
        Game.current.triggerUntendedTheatreIntro = true;
    }

    IEnumerator AfterPrisonDialogue() {
        DialogueText.Instance.DisplayVNText("H-How did you escape? I still have the key to the cell....", "Tenma", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("No matter! BACK TO THE CELL WITH YOU! The show must go on!", "Tenma", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Wait.....you're not the one in charge of the bell tower?", "Tenma", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("W-Well y-you should of said something sooner. My apologies...", "Tenma", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Would you mind going to the bell tower to the west and seeing what the problem is then?", "Tenma", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);

        // The bell keeper checks this flag to start its own three-line exchange.
        Game.current.triggerUntendedTheatreApology = true;
    }

    IEnumerator End() {
        // Player movement stays locked through every message and the wipe, and is released just
        // before the scene load starts.
        PlayerMovement.Instance.inCutscene = true;
        DialogueText.Instance.DisplayVNText("Thank you traveler. Now I can put on the greatest performance as we await the end of the world.", "Tenma", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("You are welcome to join us. I promise my flock shall no longer attack you.", "Tenma", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);

        DialogueText.Instance.DisplayText("* You decide to join Tenma and the Ashen Eyes in their World's End Concert until midnight", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);

        DialogueText.Instance.DisplayText("* You've obtained the Essence of Longing", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        // Completion, the essence and the memory count are recorded only after the essence message
        // has closed.
        Game.current.triggerUntendedTheatreCompleted = true;
        Game.current.questItems.Add(new QuestItem(questItemTypes.EssenceOfLonging));
        Game.current.totalMemoriesCollected += 1;

        DialogueText.Instance.DisplayText("* You've obtained the Shard of Longing", DialogueBox);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        Game.current.shards.Add(new Shard(shardTypes.longing));

        cutoff = 0;
        // Adding 0.01 per frame takes roughly 100 frames, and the loop ends once cutoff passes 1.
        while (cutoff <= 1f) {
            cutoff += 0.01f;
            battleTransMat.SetFloat("_Cutoff", cutoff);
            yield return new WaitForEndOfFrame();
        }

        // Reset to 0 so the material does not stay at its fully covered value.
        battleTransMat.SetFloat("_Cutoff", 0);
        PlayerMovement.Instance.inCutscene = false;
        Game.current.currentHealth = Game.current.maxHealth;

        Game.current.deathCount++;
        // The load coroutine is started by name on the scene loader, so it runs on that object
        // rather than on this one.
        SceneLoader.Instance.StartCoroutine("LoadIntoScene", "End Of World");
    }
}
