using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.SceneManagement;

public class ScreenCapture : MonoBehaviour
{
    public static ScreenCapture Instance;

    public int resWidth = 2550;
    public int resHeight = 3300;
    private bool takeHiResShot;

    Camera camera;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        camera = Camera.main;
    }

    public static string ScreenShotName()
    {
        // Photo names are a number followed by the shown location text. The number starts at the
        // file count plus one and moves past any name taken here or among the saved photos, so a
        // new photo never overwrites an older one.
        string folder = Application.persistentDataPath + "/" + Game.current.photoDirectoryName;
        string location = LocationBoxController.Instance.GetComponentInChildren<Text>().text;
        int number = Directory.GetFiles(folder).Length + 1;
        string name = string.Format("{0}_{1}.png", number, location);
        while (File.Exists(folder + "/" + name) || File.Exists(folder + "S/" + name))
        {
            name = string.Format("{0}_{1}.png", ++number, location);
        }
        return folder + "/" + name;
    }

    public void TakeHiResShotHelper()
    {
        StartCoroutine("TakeHiResShot");
    }

    private IEnumerator TakeHiResShot()
    {
        // Blocks player movement during the shot.
        PlayerMovement.Instance.inCutscene = true;

        // The menu is hidden first so it does not appear in the capture.
        MenuController.Instance.HideMenu();

        //instantiate a new render texture, attach to target texture of the camera, then render
        RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
        camera.targetTexture = rt;
        Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
        camera.Render();

        //Copy over to the screenshot and erase the texture
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
        camera.targetTexture = null;
        RenderTexture.active = null;
        // The render texture is released once its pixels are read, after unbinding it from camera
        // and active target.
        Destroy(rt);

        //save the bytes of the screenshot
        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
        var filename = ScreenShotName();

        File.WriteAllBytes(filename, bytes);
        Debug.Log(string.Format("Took screenshot to: {0}", filename));

        //Wait for animations to play
        yield return new WaitForSeconds(0.1f);
        // The trigger fires 0.1 seconds after capture, and the menu returns 0.4 seconds later.
        Instance.GetComponent<Animator>().SetTrigger("TakePicture");

        yield return new WaitForSeconds(0.4f);

        //show screen again
        MenuController.Instance.ShowMenu();
        MenuController.Instance.ChangeToQuestItems();

        PlayerMovement.Instance.inCutscene = false;
    }

}
