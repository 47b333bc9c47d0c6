/*
 * Drives the pause menu. Escape toggles it unless dialogue is printing or a cutscene is running,
 * and X returns from any submenu to the main page. Every page change goes through ChangeMenu,
 * which records the state, rewrites the header, description and icon panel, sets the control lines
 * and X hint, and then has MenuListBlocksController rebuild the block list. Selecting the first
 * new block refills the control lines. The public ChangeTo methods take no arguments so blocks can
 * bind them as key actions, and ReturnToWorldsEndTrainStation stores the clock minute before
 * loading the station scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//For use in Menu Scene
public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. A read from another object's Awake may happen before this assignment,
    /// since Awake order between objects is not fixed.
    /// </summary>
    public static MenuController Instance;
    /// <summary>
    /// True while the menu canvas is shown. Update uses it to decide whether Escape opens or closes
    /// the menu, and to gate the X key.
    /// </summary>
    public bool inMenu;
    public GameObject menuCanvas;
    public GameObject DialogueBox;

    /// <summary>
    /// Holds the page last passed to ChangeMenu. It is kept when the menu is hidden, but ShowMenu
    /// always resets it to Main.
    /// </summary>
    public MenuState currentState;
    public Text listHeaderText;
    public Text descriptionHeaderText;
    public Text descriptionBodyText;
    public Text iconLeftText;
    public Text iconRightText;
    public Image iconImage;
    public Image iconLeftImage;
    public Image iconRightImage;

    public Sprite mainIcon;
    public Sprite valueCircle;

    public void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Looked up by tag in Start, after the scene's objects have run Awake.
        DialogueBox = GameObject.FindGameObjectWithTag("Dialogue Box");
    }

    // Update is called once per frame
    void Update()
    {
        //Open or close the menu
        if (Input.GetKeyDown(KeyCode.Escape) && !DialogueText.Instance.printingText && !PlayerMovement.Instance.inCutscene) {
            // When the Escape check passes, it closes the menu from any page, not only from Main.
            if (!inMenu) {
                ShowMenu();
            }
            else {
                HideMenu();
            }
        }
        // X is ignored on the main page, so it only steps back from a submenu and never closes the
        // menu.
        if (inMenu && Input.GetKeyDown(KeyCode.X) && currentState != MenuState.Main) {
            ChangeToMain();
        }
    }

    //Place on a button for buttons to do same action
    public void ShowMenu()
    {
        inMenu = true;
        menuCanvas.SetActive(true);
        // Opening always starts from the main page, which also rebuilds the list and selects its
        // first block.
        ChangeMenu(MenuState.Main);
    }

    //Place on a button for buttons to do same action
    public void HideMenu()
    {
        inMenu = false;
        // Hiding only deactivates the canvas. The blocks and currentState stay as they are until
        // the next ShowMenu rebuilds them.
        menuCanvas.SetActive(false);
    }

    /// <summary>
    /// Each case resets the header, description, icon and side-icon fields so nothing from the
    /// previous page stays. Only Main fills the side icons with level and HP, for example
    /// "HP\n7/10", and hides the X-back hint. Each submenu blanks the side icons, clears the
    /// control lines and shows the hint.
    /// </summary>
    private void ChangeMenu(MenuState state)
    {
        currentState = state;
        switch (currentState)
        {
            case MenuState.Main:
                listHeaderText.text = "Main Menu";
                descriptionHeaderText.text = string.Empty;
                descriptionBodyText.text = string.Empty;
                iconImage.sprite = mainIcon;
                iconLeftText.text = "LVL\n" + Game.current.level;
                iconRightText.text = "HP\n" + Game.current.currentHealth + "/" + Game.current.maxHealth;
                iconLeftImage.sprite = valueCircle;
                iconRightImage.sprite = valueCircle;
                iconLeftImage.gameObject.SetActive(true);
                iconRightImage.gameObject.SetActive(true);
                MenuControlLinesController.menuControlLinesController.xLine.gameObject.SetActive(false);
                break;
            case MenuState.Shards:
                listHeaderText.text = "Shards";
                descriptionHeaderText.text = string.Empty;
                descriptionBodyText.text = string.Empty;
                // Submenu icons are loaded by path from a Resources folder, so each sprite asset
                // must keep that name and location.
                iconImage.sprite = Resources.Load<Sprite>("Sprites/MainSprites/Shards");
                iconLeftText.text = string.Empty;
                iconRightText.text = string.Empty;
                iconLeftImage.gameObject.SetActive(false);
                iconRightImage.gameObject.SetActive(false);
                MenuControlLinesController.menuControlLinesController.ClearControlText();
                MenuControlLinesController.menuControlLinesController.xLine.gameObject.SetActive(true);
                break;
            case MenuState.Consumables:
                listHeaderText.text = "Consumables";
                descriptionHeaderText.text = string.Empty;
                descriptionBodyText.text = string.Empty;
                iconImage.sprite = Resources.Load<Sprite>("Sprites/MainSprites/Consumables");
                iconLeftText.text = string.Empty;
                iconRightText.text = string.Empty;
                iconLeftImage.gameObject.SetActive(false);
                iconRightImage.gameObject.SetActive(false);
                MenuControlLinesController.menuControlLinesController.ClearControlText();
                MenuControlLinesController.menuControlLinesController.xLine.gameObject.SetActive(true);
                break;
            case MenuState.QuestItems:
                listHeaderText.text = "Quest Items";
                descriptionHeaderText.text = string.Empty;
                descriptionBodyText.text = string.Empty;
                iconImage.sprite = Resources.Load<Sprite>("Sprites/MainSprites/QuestItems");
                iconLeftText.text = string.Empty;
                iconRightText.text = string.Empty;
                iconLeftImage.gameObject.SetActive(false);
                iconRightImage.gameObject.SetActive(false);
                MenuControlLinesController.menuControlLinesController.ClearControlText();
                MenuControlLinesController.menuControlLinesController.xLine.gameObject.SetActive(true);
                break;
            case MenuState.EnemyEncyclopedia:
                listHeaderText.text = "Enemy Encyclopedia";
                descriptionHeaderText.text = string.Empty;
                descriptionBodyText.text = string.Empty;
                iconImage.sprite = Resources.Load<Sprite>("Sprites/MainSprites/EnemyEncyclopedia");
                iconLeftText.text = string.Empty;
                iconRightText.text = string.Empty;
                iconLeftImage.gameObject.SetActive(false);
                iconRightImage.gameObject.SetActive(false);
                MenuControlLinesController.menuControlLinesController.ClearControlText();
                MenuControlLinesController.menuControlLinesController.xLine.gameObject.SetActive(true);
                break;
            case MenuState.ReturnToStation:
                listHeaderText.text = "Return To Station";
                descriptionHeaderText.text = string.Empty;
                descriptionBodyText.text = string.Empty;
                iconImage.sprite = Resources.Load<Sprite>("Sprites/MainSprites/ReturnToWorldsEndTrainStation");
                iconLeftText.text = string.Empty;
                iconRightText.text = string.Empty;
                iconLeftImage.gameObject.SetActive(false);
                iconRightImage.gameObject.SetActive(false);
                MenuControlLinesController.menuControlLinesController.ClearControlText();
                MenuControlLinesController.menuControlLinesController.xLine.gameObject.SetActive(true);
                break;
            case MenuState.Settings:
                listHeaderText.text = "Settings";
                descriptionHeaderText.text = string.Empty;
                descriptionBodyText.text = string.Empty;
                iconImage.sprite = Resources.Load<Sprite>("Sprites/MainSprites/Settings");
                iconLeftText.text = string.Empty;
                iconRightText.text = string.Empty;
                iconLeftImage.gameObject.SetActive(false);
                iconRightImage.gameObject.SetActive(false);
                MenuControlLinesController.menuControlLinesController.ClearControlText();
                MenuControlLinesController.menuControlLinesController.xLine.gameObject.SetActive(true);
                break;
            case MenuState.Quit:
                listHeaderText.text = "Quit";
                descriptionHeaderText.text = string.Empty;
                descriptionBodyText.text = string.Empty;
                iconImage.sprite = Resources.Load<Sprite>("Sprites/MainSprites/Quit");
                iconLeftText.text = string.Empty;
                iconRightText.text = string.Empty;
                iconLeftImage.gameObject.SetActive(false);
                iconRightImage.gameObject.SetActive(false);
                MenuControlLinesController.menuControlLinesController.ClearControlText();
                MenuControlLinesController.menuControlLinesController.xLine.gameObject.SetActive(true);
                break;
        }
        // This runs after the switch so the rebuild sees the new page. PopulateListBlocks selects
        // the first block, whose OnSelect then fills the control lines that the cases above
        // cleared.
        MenuListBlocksController.menuListBlocksController.PopulateListBlocks(currentState);
    }

    /// <summary>
    /// The ChangeTo methods take no parameters, so they fit KeyPressDelegate and can be stored as a
    /// block's key action.
    /// </summary>
    public void ChangeToMain()
    {
        ChangeMenu(MenuState.Main);
    }

    public void ChangeToShards()
    {
        ChangeMenu(MenuState.Shards);
    }

    public void ChangeToConsumables()
    {
        ChangeMenu(MenuState.Consumables);
    }

    public void ChangeToQuestItems()
    {
        ChangeMenu(MenuState.QuestItems);
    }

    public void ChangeToEnemyEncyclopedia()
    {
        ChangeMenu(MenuState.EnemyEncyclopedia);
    }

    public void ChangeToReturnToStation()
    {
        ChangeMenu(MenuState.ReturnToStation);
    }

    public void ChangeToSettings()
    {
        ChangeMenu(MenuState.Settings);
    }

    public void ChangeToQuit()
    {
        ChangeMenu(MenuState.Quit);
    }

    public void ReturnToWorldsEndTrainStation()
    {
        // The clock minute is cast to int, which truncates: 37.8 becomes 37. It is stored in the
        // game data before the scene load is requested.
        Game.current.recentTimeForGame = (int)AnalogClock.Instance.curMinute;
        SceneLoader.Instance.LoadSceneWhenPlayerGetOutAtStationHelper("World's End Station", TrainStops.WorldsEnd);
    }
}
