// The start: what Unity does for the game's first scene. It builds the "Main Menu" scene's objects,
// loads it and steps 60 frames a second of game time, and feeds in the scene's controls from
// standard input, one line at a time:
//   Name, NewGame, Continue, Cancel, Quit   the menu's buttons
//   type <text>                             puts text into the name field
//   <label>                                 clicks a button the Continue screen draws
//   <KeyCode>                               presses that key for one frame (Z, X, Escape, UpArrow...)
// It ends on Quit or at the end of input.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

MainMenu menu = null;

Engine.RegisterScene("Main Menu", () =>
{
    menu = new GameObject("Main Menu").AddComponent<MainMenu>();
    menu.MainMenuScreen = new GameObject("MainMenuScreen");
    menu.NameScreen = new GameObject("NameScreen");
    menu.nameField = new GameObject("NameField").AddComponent<InputField>();
    menu.nameField.transform.SetParent(menu.NameScreen.transform);
    menu.NameScreen.SetActive(false);
    menu.ContinueScreen = new GameObject("ContinueScreen");
    menu.ContinueScreen.SetActive(false);
    new GameObject("SceneLoader").AddComponent<SceneLoader>();
});

List<string> shown = new List<string>();
void Run(int frames)
{
    for (int i = 0; i < frames; i++)
    {
        Engine.Step(1f / 60f);
        foreach (string label in GUILayout.Buttons)
            if (!shown.Contains(label))
                Console.WriteLine("[button] " + label);
        shown = new List<string>(GUILayout.Buttons);
    }
}

SceneManager.LoadScene("Main Menu");
Run(60);

string line;
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line == "Name") menu.Name();
    else if (line == "NewGame") menu.NewGame();
    else if (line == "Continue") menu.Continue();
    else if (line == "Cancel") menu.Cancel();
    else if (line == "Quit") menu.Quit();
    else if (line.StartsWith("type ")) menu.nameField.text = line.Substring(5);
    else if (shown.Contains(line)) GUILayout.Click(line);
    else if (Enum.TryParse(line, out KeyCode key))
    {
        Input.SetKey(key, true);
        Run(1);
        Input.SetKey(key, false);
    }
    else
    {
        Console.WriteLine("? " + line);
        continue;
    }
    Run(60);
}
