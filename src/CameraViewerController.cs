using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "Camera" scene: the photos the game has taken, new and saved. Left and right choose one; at
/// the computer Z prints it for the diary; X goes back to where the player stood.
/// </summary>
public class CameraViewerController : MonoBehaviour
{
    public Text photoName;

    private List<string> photos = new List<string>();
    private int index;

    void Start()
    {
        string folder = Application.persistentDataPath + "/" + Game.current.photoDirectoryName;
        foreach (string photo in Directory.GetFiles(folder))
            photos.Add(Path.GetFileName(photo));
        foreach (string photo in Directory.GetFiles(folder + "S"))
            if (!photos.Contains(Path.GetFileName(photo)))
                photos.Add(Path.GetFileName(photo));
        photos.Sort();
        ShowPhoto();
    }

    void Update()
    {
        if (photos.Count > 0 && Input.GetKeyDown(KeyCode.RightArrow))
        {
            index = (index + 1) % photos.Count;
            ShowPhoto();
        }
        if (photos.Count > 0 && Input.GetKeyDown(KeyCode.LeftArrow))
        {
            index = (index + photos.Count - 1) % photos.Count;
            ShowPhoto();
        }
        if (photos.Count > 0 && Input.GetKeyDown(KeyCode.Z) && Game.current.usingComputer)
        {
            // Photos are named <n>_<location>.png; the diary looks for the location.
            string file = Path.GetFileNameWithoutExtension(photos[index]);
            Game.current.printedImageSceneName = file.Substring(file.IndexOf('_') + 1);
            Game.current.selectedPrint = true;
        }
        if (Input.GetKeyDown(KeyCode.X))
        {
            Game.current.usingComputer = false;
            SceneLoader.Instance.StartCoroutine("LoadSceneReturnFromFight");
        }
    }

    private void ShowPhoto()
    {
        photoName.text = photos.Count > 0 ? photos[index] : string.Empty;
    }
}
