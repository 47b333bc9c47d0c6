/*
 * Drives the bell keeper. On load it starts a looping bell sound if the bell tower flag is already
 * set. On interaction it picks a line from the save flags, and only once the theatre apology flag
 * is set does it run a three-line exchange that sets the tower flag and starts the bell.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ActionBellRinger: MonoBehaviour {
    private DialogueText Dialogue;
    private GameObject DialogueBox;
    public AudioClip[] bell;
    private AudioSource audio;

    // Use this for initialization
    private void Start() {
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
        audio = GetComponent<AudioSource>();

        //ring the bell if need be
        if (Game.current.triggerUntendedTheatreBellTower) {
            RingBell();
        }
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so any index from 0 to bell.Length
    /// - 1 can be picked, and the array must not be empty.
    /// </summary>
    private void RingBell() {
        audio.clip = bell[UnityEngine.Random.Range(0, bell.Length)];
        audio.volume = 1f;
        audio.loop = true;
        audio.Play();
    }

    public void Action() {
        // The tower flag is checked first, so once the bell is ringing this line is shown even
        // though the apology flag stays set.
        if (Game.current.triggerUntendedTheatreBellTower) {
            DialogueText.Instance.DisplayVNText("No worries I won't stop ringing th ebell until the end of the world!", "Bell Keeper", DialogueBox, true);
        } else if (Game.current.triggerUntendedTheatreApology) {
            StartCoroutine("FirstDialogue");
        } else {
            DialogueText.Instance.DisplayVNText("Ehhh what's the point in continuing to ring the bell...", "Bell Keeper", DialogueBox, true);
        }
        
    }

    IEnumerator FirstDialogue() {
        DialogueText.Instance.DisplayVNText("Ehhh what's the point in continuing to ring the bell...", "Bell Keeper", DialogueBox, true);
        // Each wait holds the next line back until the dialogue box reports that the current one
        // has finished showing.
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("W-Wait! The mistress...she still wants to perform?", "Bell Keeper", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);
        DialogueText.Instance.DisplayVNText("Very well, then I shall ring this bell until the end of the world!", "Bell Keeper", DialogueBox, true);
        yield return new WaitUntil(() => DialogueText.Instance.showingText == false);

        // The flag is set only after the last line closes; the songstress's ending branch and the
        // auto-ring in Start both read it.
        Game.current.triggerUntendedTheatreBellTower = true;
        RingBell();
    }


}
