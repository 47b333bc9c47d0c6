/*
 * Reads the Resources text asset Dialogue on the first use of Instance into a key-to-text table;
 * unknown keys are logged and give an empty string.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dialogue table, read once from Resources/Dialogue.txt: one KEY=text a line.
/// </summary>
public class DialogueRepo
{
    private static DialogueRepo instance;

    public static DialogueRepo Instance
    {
        get
        {
            if (instance == null)
                instance = new DialogueRepo();
            return instance;
        }
    }

    private Dictionary<string, string> dialogue = new Dictionary<string, string>();

    private DialogueRepo()
    {
        foreach (string line in Resources.Load<TextAsset>("Dialogue").text.Split('\n'))
        {
            int split = line.IndexOf('=');
            // Only the first '=' splits, so text may contain '='; lines without one or starting
            // with it are skipped, and a repeated key keeps its last text.
            if (split > 0)
                dialogue[line.Substring(0, split)] = line.Substring(split + 1).TrimEnd('\r');
        }
    }

    public string GetDialogue(string key)
    {
        string text;
        if (!dialogue.TryGetValue(key, out text))
        {
            Debug.Log("ERROR: No dialogue with key \"" + key + "\" in Resources/Dialogue.txt");
            return string.Empty;
        }
        return text;
    }
}
