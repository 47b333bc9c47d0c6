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
        // Photo names are the current file count plus one, followed by the shown location text, so
        // deleting a photo can make a later name repeat an older one.
        return string.Format("{0}/{1}/{2}_{3}.png",
                Application.persistentDataPath, Game.current.photoDirectoryName,
                Directory.GetFiles(Application.persistentDataPath + "/" + Game.current.photoDirectoryName).Length + 1,
                               LocationBoxController.Instance.GetComponentInChildren<Text>().text);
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
        var filename = ScreenShotName();

        // The file written is a capture of the screen, not the bytes encoded just above.
        Application.CaptureScreenshot(filename);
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
