/*
 * Tops the player's weak potions back up to eight when the bartender is used, and shows a refusal
 * line once eight or more are already held.
 */
using UnityEngine;

public class ActionBartender: MonoBehaviour {
    private DialogueText Dialogue;
    private GameObject DialogueBox;
    Animator anim;

    // Use this for initialization
    public void Start() {
        anim = GetComponent<Animator>();
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }

    public void Action() {
        int currentPotions = 0;

        // Only weak potions count toward the total; other consumables in the shared list are
        // ignored.
        foreach (Consumable item in Game.current.consumables) {
            if (item.type == consumableTypes.weakPotion) {
                currentPotions++;
            }
        }

        if (currentPotions < 8) {

            // The loop starts from the counted total, so holding 3 adds 5 potions and the player
            // ends with exactly 8.
            for (; currentPotions < 8;currentPotions++) {
                Game.current.consumables.Add(new Consumable(consumableTypes.weakPotion));
            }
            Dialogue.DisplayText("* The doll-like bartender hands you a tray of potions", DialogueBox);
        } else {
            Dialogue.DisplayText("* The doll-like bartender stands motionless unwilling to provide you with more items", DialogueBox);
        }

    }
}
