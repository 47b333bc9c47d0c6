using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Types lines out into a dialogue box. The first Text under the box gets the line and a second
/// Text, when there is one, the speaker's name; the box's Image is shown while a line is up. The
/// box object itself stays active, since scripts find it by tag.
/// </summary>
public class DialogueText : MonoBehaviour
{
    public static DialogueText Instance;

    /// <summary>
    /// True from the moment a line is displayed until Z dismisses it; the player and the menus wait
    /// on it.
    /// </summary>
    public bool showingText;
    public bool printingText;
    /// <summary>
    /// Set once a two-choice line is typed out; the script asking the question clears it on Z, and
    /// the line then closes.
    /// </summary>
    public bool showingChoices;

    // Characters typed per second.
    private const float typingSpeed = 60f;

    private GameObject box;
    private string line = string.Empty;
    private float typed;
    private bool blocking;
    private bool withChoices;
    private int openedFrame = -1;
    private KeyPressDelegate onDismiss;

    void Awake()
    {
        Instance = this;
    }

    public void DisplayText(string text)
    {
        DisplayText(text, gameObject);
    }

    public void DisplayText(string text, GameObject box)
    {
        Open(text, string.Empty, box, true, false, null);
    }

    public void DisplayText(string text, KeyPressDelegate onDismiss, GameObject box)
    {
        Open(text, string.Empty, box, true, false, onDismiss);
    }

    public void DisplayVNText(string text, string speaker, GameObject box, bool brackets)
    {
        Open(brackets ? "\u300C" + text + "\u300D" : text, speaker, box, true, false, null);
    }

    public void DisplayVNTextBattle(string text, string speaker, bool brackets)
    {
        DisplayVNText(text, speaker, gameObject, brackets);
    }

    public void DisplayTextWith2Choices(string text, GameObject box)
    {
        Open(text, string.Empty, box, true, true, null);
    }

    /// <summary>
    /// Types a battle menu line; it does not hold anything up, so showingText stays false.
    /// </summary>
    public void DisplayMenuText(string text)
    {
        Open(text, string.Empty, gameObject, false, false, null);
    }

    /// <summary>
    /// Shows the train's stop line without holding the player, so the doors can be used at once.
    /// </summary>
    public void DisplayInsideTrainText(string text, GameObject box)
    {
        Open(text, string.Empty, box, false, false, null);
    }

    public void SetText(string text)
    {
        Open(text, string.Empty, gameObject, false, false, null);
        typed = line.Length;
        printingText = false;
        Write(line);
    }

    public void Clear()
    {
        line = string.Empty;
        printingText = false;
        Write(line);
    }

    private void Open(string text, string speaker, GameObject newBox, bool blocks, bool choices, KeyPressDelegate dismissed)
    {
        box = newBox;
        line = text ?? string.Empty;
        typed = 0;
        blocking = blocks;
        withChoices = choices;
        onDismiss = dismissed;
        openedFrame = Time.frameCount;
        printingText = true;
        showingChoices = false;
        showingText = blocks;
        Text[] texts = box.GetComponentsInChildren<Text>();
        if (texts.Length > 1)
            texts[1].text = speaker;
        ShowBox(true);
        Write(string.Empty);
    }

    // Dismissing happens after every Update, so the Z that closes a line is not seen again by the
    // player's own Update in the same frame, and the Z that opened a line never closes it.
    void LateUpdate()
    {
        if (box == null)
            return;
        bool z = Input.GetKeyDown(KeyCode.Z) && Time.frameCount != openedFrame;
        if (printingText)
        {
            typed = z ? line.Length : typed + Time.deltaTime * typingSpeed;
            if (typed >= line.Length)
            {
                typed = line.Length;
                printingText = false;
                showingChoices = withChoices;
            }
            Write(line.Substring(0, (int)typed));
        }
        else if (withChoices)
        {
            if (!showingChoices)
                Close();
        }
        else if (z && blocking && showingText)
        {
            Close();
        }
    }

    private void Close()
    {
        KeyPressDelegate dismissed = onDismiss;
        onDismiss = null;
        showingText = false;
        showingChoices = false;
        withChoices = false;
        blocking = false;
        line = string.Empty;
        Write(line);
        Text[] texts = box.GetComponentsInChildren<Text>();
        if (texts.Length > 1)
            texts[1].text = string.Empty;
        ShowBox(false);
        if (dismissed != null)
            dismissed();
    }

    private void Write(string text)
    {
        if (box == null)
            box = gameObject;
        Text[] texts = box.GetComponentsInChildren<Text>();
        if (texts.Length > 0)
            texts[0].text = text;
    }

    private void ShowBox(bool shown)
    {
        Image image = box.GetComponent<Image>();
        if (image != null)
            image.enabled = shown;
    }
}
