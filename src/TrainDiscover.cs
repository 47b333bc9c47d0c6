using UnityEngine;

/// <summary>
///  All trains stop stations to have a trigger. This will call that station to become unlocked
/// </summary>
public class TrainDiscover : MonoBehaviour
{
    public DialogueText Dialogue; // Text dialogue scriptObject
    public GameObject DialogueBox; // Text box GameObject
    void OnTriggerEnter2D(Collider2D col) {
        if (col.gameObject.tag == "TrainStop") {
            
            // Duplicate check compares enum names as strings, so each stop is added and announced
            // only on its first trigger, however often the player re-enters it.
            bool alreadyUnlocked = false;
            TrainStops curStop = col.gameObject.GetComponent<TrainStationController>().trainStop;
            foreach (TrainStops stop in Game.current.unlockedStops) {
                if (stop.ToString() == curStop.ToString()) {
                    alreadyUnlocked = true;
                }
            }
            if (alreadyUnlocked == false) {
                Game.current.unlockedStops.Add(curStop);
                // The message is shown only for a newly added stop, never on revisits.
                Dialogue.DisplayText("* You've discovered the " + curStop.ToString() + " Train Stop", DialogueBox);
            }
            

        }

    }
}
