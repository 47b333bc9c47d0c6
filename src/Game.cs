using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The whole save is written with BinaryFormatter, so every field type here must also be
/// serializable.
/// </summary>
[System.Serializable]
public class Game
{
    /// <summary>
    /// This is the game being played, set by CreateNewGame or by picking a save. It is static, so
    /// it is not part of any saved game.
    /// </summary>
    public static Game current;
    public string name;

    //for mod json struct      player stats
    public int level;

    public int maxHealth;
    public int currentHealth;
    public int recentTimeForGame;

    //equiped Abilities not pictures
    public List<Shard> shards;
    /// <summary>
    /// Shard.TryToEquip and TryToUnequip keep this in step with the isEquipped flags, and it never
    /// goes above 4.
    /// </summary>
    public int totalShardsEquipped;

    //consumables
    public List<Consumable> consumables;

    //quest items
    public List<QuestItem> questItems;

    //memory convesion
    public int totalMemoriesCollected;
    public List<TrainStops> unlockedStops;
    public TrainStops currentStop;
    public TrainDirection currentTrainDirection;

    public SceneState currentSceneState;
    public string currentSceneName;
    /// <summary>
    /// Keyed by scene name.
    /// </summary>
    public Dictionary<string, SceneState> currentSceneStates;

    public ObjectState playerPreBattlePosition;

    //info about a enemy a player is fighting so the program knows what to load in the battle scene
    public string enemyName;

    public string enemyLevelOfOrigin;

    //Bestiary
    public List<EnemyTypes> bestiaryInfo;

    public int deathCount;

    //chapter tiggers
    public bool triggerWorldsEndIntroCutscene;      //to know to play the cutscene with the ashen eyes in Worlds End process of eliminateing
    public bool triggerWorldsEndIntro;              //to know when the player leaves sune the cutscene and play the glitch version
    public bool triggerCameraObtained;              //to know when the player got the camera and destroyed the ashen eye so the police man can open the path to the train
    public bool triggerFirstDiary;                  //to know when the player got the first diary page so we know when to add it to journal
    public bool triggerSecondDiary;                 //to know when the player got the second diary page so we know when to add it to journal
    public bool triggerThirdDiary;                  //to know when the player got the third diary page so we know when to add it to journal
    public bool triggerCompletedDiary;              //to know when the player got the completted diary page so we know when to add it to journal

    public bool triggerFinishedAllPuzzles;          //to know when the enemy at the waterfall is to spwan
    public bool triggerSnakeGodStarted;

    public bool triggerBlockage1;                   //to know when the player got the snake one bone piece to the challenge so that can spawn and so we know when to add it to journal
    public bool triggerBlockage2;                   //to know when the player got the snake two bone piece to the challenge so that can spawn and so we know when to add it to journal
    public bool triggerBone1;                       //to know when the player got the snake one bone piece to the challenge so that can spawn and so we know when to add it to journal
    public bool triggerBone2;                       //to know when the player got the snake two bone piece to the challenge so that can spawn and so we know when to add it to journal
    public bool triggerBone3;                       //to know when the player got the snake three bone piece to the challenge so that can spawn and so we know when to add it to journal

    public bool triggerSnakeGodFinished;

    #region Forest
    #endregion
    #region Snow Village
    public bool snowVillageStarted;                 //All puzzles complete
    public bool snowVillageFinishedScene1;          //Complete first puzzle in scene 1
    public bool snowVillageFinishedScene2;          //Complete second puzzle in scene 2
    public bool snowVillageFinishedScene3;          //Complete first puzzle in scene 3
    //Check scene 4 BoatPuzzle dialogue            //Complete second puzzle in scene 4
    public bool snowVillageFinishedScene6;          //Complete second puzzle in scene 4
    public bool snowVillageCompleted;
    #endregion
    #region Crystal Caverns
    #endregion
    #region Cherry Blossom
    public bool cherryBlossomStarted;
    /// <summary>
    /// The constructor gives this five entries, one flag per wisp, all false.
    /// </summary>
    public bool[] cherryBlossomWispsFound;
    //Talked to Cherry Blossom Witch 1 after battling both big joss and harra and telling the Jellies where they are
    public bool cherryBlossomCompleted;
    #endregion
    #region UntendedTheatre
    public bool triggerUntendedTheatreIntroCutscene;      //to know to play the cutscene with the ashen eyes in Untended Theatre 
    public bool triggerUntendedTheatreIntro;              //to know when the player leaves sune the cutscene and play the glitch version
    public bool triggerUntendedTheatrePrison;             //when the player met the knight in prison
    public bool triggerUntendedTheatreApology;            //when the player refused  the knight in the second time
    public bool triggerUntendedTheatreBellTower;          //when the player went to the bell tower
    public bool triggerUntendedTheatreCompleted;          //when the player completed untended theatre

    #endregion

    //journal
    //info used to store the pictures created or reorganized
    public string photoDirectoryName;
    public bool usingComputer;
    public bool selectedPrint;
    public string printedImageSceneName;

    public bool triggerOutro;

    /// <summary>
    /// Every new game also creates two photo folders on disk, so building a Game has file side
    /// effects.
    /// </summary>
    public Game()
    {
        name = string.Empty;

        level = 1;

        // A new game starts at full health, 200 of 200.
        currentHealth = 200;
        maxHealth = 200;
        recentTimeForGame = 365;

        shards = new List<Shard>();

        totalShardsEquipped = 0;

        consumables = new List<Consumable>();
        // A new game starts with eleven weak potions.
        consumables.Add(new Consumable(consumableTypes.weakPotion));
        consumables.Add(new Consumable(consumableTypes.weakPotion));
        consumables.Add(new Consumable(consumableTypes.weakPotion));
        consumables.Add(new Consumable(consumableTypes.weakPotion));
        consumables.Add(new Consumable(consumableTypes.weakPotion));
        consumables.Add(new Consumable(consumableTypes.weakPotion));
        consumables.Add(new Consumable(consumableTypes.weakPotion));
        consumables.Add(new Consumable(consumableTypes.weakPotion));
        consumables.Add(new Consumable(consumableTypes.weakPotion));
        consumables.Add(new Consumable(consumableTypes.weakPotion));
        consumables.Add(new Consumable(consumableTypes.weakPotion));

        questItems = new List<QuestItem>();
        totalMemoriesCollected = 0;
        unlockedStops = new List<TrainStops>();
        // The starting stops leave out FirstStopMarker and FinalStopMarker.
        unlockedStops.Add(TrainStops.WorldsEnd);
        unlockedStops.Add(TrainStops.ForestSouth);
        unlockedStops.Add(TrainStops.ForestNorth);
        unlockedStops.Add(TrainStops.SnowVillage);
        unlockedStops.Add(TrainStops.CrystalCaverns);
        currentStop = TrainStops.WorldsEnd;
        currentTrainDirection = TrainDirection.GoingRightOnEnumList;
        currentSceneStates = new Dictionary<string, SceneState>();
        playerPreBattlePosition = new ObjectState();

        bestiaryInfo = new List<EnemyTypes>();

        // The count starts at 1, not 0.
        deathCount = 1;

        #region Chapters
        #region Worlds End
        triggerWorldsEndIntroCutscene = false;
        triggerWorldsEndIntro = false;

        triggerCameraObtained = false;

        triggerFirstDiary = false;
        triggerSecondDiary = false;
        triggerThirdDiary = false;
        triggerCompletedDiary = false;

        triggerFinishedAllPuzzles = false;

        triggerSnakeGodStarted = false;
        triggerBlockage1 = false;
        triggerBlockage2 = false;
        triggerBone1 = false;
        triggerBone2 = false;
        triggerBone3 = false;

        triggerSnakeGodFinished = false;
        #endregion
        #region Forest
        #endregion
        #region Snow Village
        snowVillageCompleted = false;
        #endregion
        #region Crystal Caverns
        #endregion
        #region Cherry Blossom
        cherryBlossomStarted = false;
        cherryBlossomWispsFound = new bool[5];
        cherryBlossomCompleted = false;
        #endregion
        #region UntendedTheatre
        triggerUntendedTheatreIntroCutscene = false;
        triggerUntendedTheatreIntro = false;

        triggerUntendedTheatrePrison = false;
        triggerUntendedTheatreApology = false;
        triggerUntendedTheatreBellTower = false;
        triggerUntendedTheatreCompleted = false;
        #endregion
        #endregion

        // Journal Init
        photoDirectoryName = System.Guid.NewGuid().ToString();
        // This is the working folder that new pictures go into during play.
        Directory.CreateDirectory(Application.persistentDataPath + "/" + photoDirectoryName);
        // The "S" folder holds pictures as of the last save. SaveLoad.Save moves pictures into it,
        // and MainMenu copies them back when a save is continued.
        Directory.CreateDirectory(Application.persistentDataPath + "/" + photoDirectoryName + "S"); //for quicker seve

        Debug.Log("@@@@@@@@@@@@@@@@@@   " + Application.persistentDataPath + "/" + photoDirectoryName);
        usingComputer = true;
        selectedPrint = false;
        printedImageSceneName = null;

        triggerOutro = false;
    }

    //this method returns a list of shards if they are equipped so they can be used to upgrade resistances
    public Shard[] GetEquippedShards()
    {
        // There are four slots, matching the equip cap in Shard.TryToEquip. With fewer equipped
        // shards the trailing entries stay null, so callers must skip nulls.
        Shard[] equippedShards = new Shard[4];

        int arrayLoc = 0;
        foreach (Shard shard in shards)
        {
            if (shard.isEquipped)
            {
                // Slots fill in the order of the shards list.
                equippedShards[arrayLoc] = shard;
                arrayLoc++;
            }
        }

        return equippedShards;
    }
}
