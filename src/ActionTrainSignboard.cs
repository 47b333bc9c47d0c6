/*
 * Shows the next train time from the linked TrainStationController when the signboard is used.
 */
using UnityEngine;

public class ActionTrainSignboard : MonoBehaviour
{
    DialogueText Dialogue;

    GameObject DialogueBox;
    public TrainStationController tsc;

    // Start is called before the first frame update
    void Start()
    {
        Dialogue = DialogueText.Instance;
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }

    public void Action()
    {
        // Minutes are padded to two digits but the hour is not, so hour 9 and minute 5 read
        // "9:05".
        Dialogue.DisplayText("* The next train will arrive at " + tsc.nextTrainHour + ":" + tsc.nextTrainMinute.ToString("00"), DialogueBox);
    }
}
