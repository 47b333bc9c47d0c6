/*
 * Gives the player one consumable of the type chosen in the inspector the first time the chest is
 * used, with the open animation and a random chest sound.
 */
using UnityEngine;

public class ActionChest: MonoBehaviour {
    public bool open;
    private DialogueText Dialogue;
    private GameObject DialogueBox;
    Animator anim;
    public consumableTypes item;
    private Consumable newItem;
    private AudioSource audio;
    public AudioClip[] chest;

    // Use this for initialization
    public void Start() {
        anim = GetComponent<Animator>();
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
        audio = GetComponent<AudioSource>();
    }

    public void Action() {
        // The open flag makes the reward one-time per instance; since it is public, a chest
        // already marked open in the inspector gives nothing.
        if (open != true) {
            open = true;
            anim.SetBool("Open", true);
            audio.clip = chest[UnityEngine.Random.Range(0, chest.Length)];
            audio.volume = 1f;
            audio.Play();
            newItem = new Consumable(item);
            Dialogue.DisplayText("* You have received the " + newItem.GetName(), DialogueBox);
            Game.current.consumables.Add(newItem);
        }
    }
}
