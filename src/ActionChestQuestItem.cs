/*
 * Works like the consumable chest but grants a quest item, reading its opened state from the
 * attached SerializedObject at start and clearing that component's initial state once looted.
 */
using UnityEngine;

public class ActionChestQuestItem : MonoBehaviour {
    public bool open;
    private DialogueText Dialogue;
    private GameObject DialogueBox;
    Animator anim;
    public questItemTypes item;
    private QuestItem newItem;
    private AudioSource audio;
    public AudioClip[] chest;

    // Use this for initialization
    public void Start() {
        anim = GetComponent<Animator>();
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
        audio = GetComponent<AudioSource>();
        // An initial state of false means the chest was already looted, so it starts open and
        // Action will not grant the item again.
        open = !GetComponent<SerializedObject>().state.initialState;
        if (open) {
            anim.SetBool("Open",true);
        }
    }

    public void Action() {
        if (open != true) {
            open = true;
            anim.SetBool("Open", true);
            audio.clip = chest[UnityEngine.Random.Range(0, chest.Length)];
            audio.volume = 1f;
            audio.Play();
            newItem = new QuestItem(item);
            Dialogue.DisplayText("* You have received the " + newItem.GetName(), DialogueBox);
            Game.current.questItems.Add(newItem);
            // This is the value Start reads back to decide that the chest is open.
            GetComponent<SerializedObject>().state.initialState = false;
        }
    }
}
