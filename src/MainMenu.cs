/*
 * Drives the title screen: switches between the main, name-entry and continue panels, starts a new
 * game from the typed name, and lists saved games for resuming. Awake loads the save file so
 * SaveLoad.savedGames is filled before OnGUI first draws the continue list. Picking a saved game
 * makes it current, restores its photos, records its index for later saves and asks SceneLoader to
 * load it.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public enum Menu { MainMenu, NewGame, Name, Continue};

    public Menu currentMenu;

    public GameObject MainMenuScreen;

    public GameObject NameScreen;
    public InputField nameField;

    public GameObject ContinueScreen;

    private void Awake()
    {
        SaveLoad.Load();
    }

    void OnGUI()
    {
     // The nested flexible spaces centre the button column both horizontally and vertically on
     // screen.
     GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.FlexibleSpace();
                GUILayout.BeginVertical();
                {
                    GUILayout.FlexibleSpace();

                    // Buttons are drawn only while the continue panel is chosen; OnGUI runs on
                    // every GUI event, so this list is rebuilt each time.
                    if (currentMenu == Menu.Continue)
                    {
                        GUILayout.Space(50);
                        foreach (Game savedGame in SaveLoad.savedGames)
                        {
                           if (GUILayout.Button(savedGame.name + " - Level: " + savedGame.level))
                           {
                                Game.current = savedGame;
                                //Tell the new runtime save where the pictures go on export build
                                foreach(String file in Directory.GetFiles(Application.persistentDataPath + "/" + Game.current.photoDirectoryName + "S")) 
                                {                               
                                    // Copies each photo from the save directory (the name plus S)
                                    // back into the working directory, overwriting same-named
                                    // files, because SaveLoad.Save moves photos out of the working
                                    // directory.
                                    File.Copy(file, Application.persistentDataPath + "/" + Game.current.photoDirectoryName + "/" + Path.GetFileName(file), true);
                                }
                                // Save writes Game.current back into this slot, so the index must
                                // match the chosen entry.
                                SaveLoad.currentGameIndex = SaveLoad.savedGames.IndexOf(savedGame);
                                SceneLoader.Instance.StartCoroutine("LoadIntoLastSave",TrainTypes.Save);
                            }
                        }
                        GUILayout.Space(10);
                    }

                    GUILayout.FlexibleSpace();
                }
                GUILayout.EndVertical();
                GUILayout.FlexibleSpace();
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndArea();
    }

    public void Name()
    {
        currentMenu = Menu.Name;
        DisplayMenu();
    }

    public void NewGame()
    {
        // An empty name does nothing, so the player stays on the name screen.
        if (!nameField.text.Equals(string.Empty))
        {
            SaveLoad.CreateNewGame(nameField.text);
            SceneManager.LoadScene("Intro");
        }
    }

    public void Continue()
    {
        currentMenu = Menu.Continue;
        DisplayMenu();
    }

    public void Cancel()
    {
        currentMenu = Menu.MainMenu;
        DisplayMenu();
    }

    void DisplayMenu()
    {
        // Menu.NewGame has no case, so setting it leaves every panel as it was.
        switch (currentMenu)
        {
            case Menu.MainMenu:
                MainMenuScreen.SetActive(true);
                NameScreen.SetActive(false);
                ContinueScreen.SetActive(false);
                break;
            case Menu.Name:
                MainMenuScreen.SetActive(false);
                NameScreen.SetActive(true);
                ContinueScreen.SetActive(false);
                break;
            case Menu.Continue:
                MainMenuScreen.SetActive(false);
                NameScreen.SetActive(false);
                ContinueScreen.SetActive(true);
                break;
        }
    }

    public void Quit()
    {
        Application.Quit();
    }
}
