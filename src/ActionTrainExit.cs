/*
 * Leaves the train: stores the clock minute on Game.current, then loads Credits from the Outro
 * scene, or otherwise the scene for InsideTrainController's current stop.
 */
using UnityEngine;

public class ActionTrainExit : MonoBehaviour
{
    public void Action()
    {
        // The cast truncates the minute, e.g. 12.8 is stored as 12.
        Game.current.recentTimeForGame = (int)AnalogClock.Instance.curMinute;

        // In the Outro the stop switch is skipped entirely.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Outro")
        {
            SceneLoader.Instance.LoadIntoScene("Credits");
            return;
        }
        switch (InsideTrainController.Instance.currentStop)
        {
            case TrainStops.WorldsEnd:
                SceneLoader.Instance.LoadSceneWhenPlayerGetOutAtStationHelper("World's End Station", TrainStops.WorldsEnd);
                break;
            case TrainStops.SnowVillage:
                SceneLoader.Instance.LoadSceneWhenPlayerGetOutAtStationHelper("Snow Village", TrainStops.SnowVillage);
                break;
            // Both forest stops load the same Forest scene; only the stop value passed along tells
            // them apart.
            case TrainStops.ForestSouth:
                SceneLoader.Instance.LoadSceneWhenPlayerGetOutAtStationHelper("Forest", TrainStops.ForestSouth);
                break;
            case TrainStops.ForestNorth:
                SceneLoader.Instance.LoadSceneWhenPlayerGetOutAtStationHelper("Forest", TrainStops.ForestNorth);
                break;
            case TrainStops.CrystalCaverns:
                SceneLoader.Instance.LoadSceneWhenPlayerGetOutAtStationHelper("Crystal Flowers Cavern - Entrance", TrainStops.CrystalCaverns);
                break;
            // A stop not listed here loads no scene, so the player stays on the train.
            default:
                break;
        }
    }
}
