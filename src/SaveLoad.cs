/*
 * Keeps every save slot in one static list, persisted to savedGames.hymn with BinaryFormatter.
 * CreateNewGame appends a slot and makes it current; Save copies Game.current into its slot, moves
 * its photos into the save directory, then writes the whole list.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SaveLoad
{
    public static int currentGameIndex;
    public static List<Game> savedGames = new List<Game>();
    public static void Save()
    {
      
        // Requires currentGameIndex to point at an existing slot, as set by CreateNewGame or the
        // continue menu.
        savedGames[currentGameIndex] = Game.current;

        //move all pictures to save directory
        foreach (string photo in Directory.GetFiles(Application.persistentDataPath + "/" + Game.current.photoDirectoryName))
        {           
            File.Copy(photo, Application.persistentDataPath + "/" + Game.current.photoDirectoryName + "S" + '/' + Path.GetFileName(photo), true);
            File.Delete(photo);
        }

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/savedGames.hymn");
        bf.Serialize(file, SaveLoad.savedGames);
        file.Close();
    }

    public static void Load()
    {
        // With no file, savedGames keeps its current contents, an empty list on first launch.
        if (File.Exists(Application.persistentDataPath + "/savedGames.hymn"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/savedGames.hymn", FileMode.Open);
            try
            {
                savedGames = (List<Game>)bf.Deserialize(file);
            }
            finally
            {
                // Closing in finally releases the file even when deserialization throws.
                file.Close();
            }
        }
    }

    public static void CreateNewGame(string name)
    {
        Game game = new Game();
        game.name = name;
        Game.current = game;
        // The index equals Count, so the insert appends; with two saves the new game gets index 2.
        currentGameIndex = SaveLoad.savedGames.Count;

        savedGames.Insert(currentGameIndex, game);
    }
}
