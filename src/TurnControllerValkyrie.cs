/*
 * Runs the battle against the Unborn Valkyrie on the shared TurnController flow. Start labels the
 * four attack slots, sets the battle's texts and opens the main menu; Update then reads keys each
 * frame according to currentBattleState. Menu choices move between MainMenu, Fight, Act, Item and
 * Flee. FIGHT confirms, ACT choices and failed flees set PrepareAttack or PrepareEnemyAttack,
 * whose attacks start once the dialogue box stops showing text. Using up the third ACT option's
 * lines starts the Mercy coroutine instead of an enemy turn.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnControllerValkyrie : TurnController
{
	/// <summary>
	/// Per-option cursor into the four ACT dialogue arrays; each stops at its option's last line,
	/// which then repeats.
	/// </summary>
	public int[] ACTOptionIndex = new int[4] { 0, 0, 0, 0 };
	string[] ACTOption1Dialogue = new string[] { "* A soulless being that send the souls of the dead to the afterlife\n* Origin: Death" };
	string[] ACTOption2Dialogue = new string[] { "* You attempt to run away yet the Valkyrie catches you", "* You continue to run but it has no effect" };
	/// <summary>
	/// This option has three lines, and picking it a third time is what ends the fight by mercy.
	/// </summary>
	string[] ACTOption3Dialogue = new string[] { "* You charge straight towards death!", "* The Unborn Valkyrie is caught offguard by your strike", "* Once more you charge into battle\n* The Unborn Valkyrie is excited by your fervor!" };
	string[] ACTOption4Dialogue = new string[] { "* You prepare to defend against the next attack\n* The Unborn Valkyrie seems unfazed" };

	// Use this for initialization
	void Start()
	{
		// Fills each attack slot label with its equipped shard's name, or with an empty string.
		for (int i = 0; i < 4; i++)
		{
			if (GetComponent<PlayerFightSequence>().equippedShards[i] != null)
				PlayerAttacks[i].GetComponent<Text>().text = GetComponent<PlayerFightSequence>().equippedShards[i].GetName();
			else
				PlayerAttacks[i].GetComponent<Text>().text = "";
		}

		AttackScreen.SetActive(false);
		actionBoxAnim = actionBox.GetComponent<Animator>();

		// Texts the base class shows for the menu, the enemy attack, a flee, a loss, a victory and
		// mercy.
		dialogueText = "* The scent of death surrounds you\n* The Unborn Valkyrie prepares to strike";
		enemyAttackDialogue = "* The Unborn Valkyrie readies her spear and charges in!";
		fleeText = "* The Valkyrie misses her attack and you find an oppurtunity to escape";
		loseText = "* The Unborn Valkyrie's spear pierces your heart";
		victoryText = "* With an expression of pain the Unborn Valkyrie falls to her knees and collapses";
		mercyText = "* Impressed with your tenacity to live, the Unborn Valkyrie ends her assault";

		DialogueBox.DisplayMenuText(dialogueText);
		currentBattleState = BattleState.MainMenu;
		UpdateMenu();
	}
	
	// Update is called once per frame
	void Update()
	{
		// Input is ignored while the action box animator is transitioning or in one of these named
		// states.
		if (actionBoxAnim.IsInTransition(0) ||
			actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu") ||
			actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Battle") ||
			actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge") ||
			actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Reduce") ||
			actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge to Battle") ||
			actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu"))
			return;

		#region MainMenu
		// The main menu is a 2x2 grid (1 2 / 3 4) and responds only once text has finished
		// printing.
		if (currentBattleState == BattleState.MainMenu && !(DialogueBox.printingText))
		{
			if (Input.GetKeyDown(KeyCode.RightArrow) ||
			Input.GetKeyDown(KeyCode.LeftArrow))
			{
				if (selectionMainMenu == 1)
					selectionMainMenu = 2;
				else if (selectionMainMenu == 2)
					selectionMainMenu = 1;
				else if (selectionMainMenu == 3)
					selectionMainMenu = 4;
				else if (selectionMainMenu == 4)
					selectionMainMenu = 3;
				UpdateMenu();
			}
			else if (Input.GetKeyDown(KeyCode.UpArrow) ||
			Input.GetKeyDown(KeyCode.DownArrow))
			{
				if (selectionMainMenu == 1)
					selectionMainMenu = 3;
				else if (selectionMainMenu == 2)
					selectionMainMenu = 4;
				else if (selectionMainMenu == 3)
					selectionMainMenu = 1;
				else if (selectionMainMenu == 4)
					selectionMainMenu = 2;
				UpdateMenu();
			}
			if (Input.GetKeyDown(KeyCode.Z))
			{
				// Z always opens the highlighted sub-menu; current options are hidden and the
				// dialogue is cleared first.
				DisableOptions();
				DialogueBox.Clear();
				DialogueBox.showingText = false;
				if (selectionMainMenu == 1)
				{
					FIGHTOptions.SetActive(true);
					currentBattleState = BattleState.Fight;
				}
				else if (selectionMainMenu == 2)
				{
					ACTOptions.SetActive(true);
					currentBattleState = BattleState.Act;
				}
				else if (selectionMainMenu == 3)
				{
					ITEMOptions.SetActive(true);
					currentBattleState = BattleState.Item;
				}
				else if (selectionMainMenu == 4)
				{
					FLEEOptions.SetActive(true);
					currentBattleState = BattleState.Flee;
				}
				EnterFAIM();
				UpdateMenu();
			}
		}
		#endregion

		#region Fight
		else if (currentBattleState == BattleState.Fight)
		{
			if (Input.GetKeyDown(KeyCode.RightArrow) ||
			Input.GetKeyDown(KeyCode.LeftArrow))
			{
				// Fight moves need enough equipped shards: with 2 only 1 and 2 swap, and slot 4
				// needs more than 3.
				if (selectionFight == 1 && Game.current.totalShardsEquipped > 1)
					selectionFight = 2;
				else if (selectionFight == 2 && Game.current.totalShardsEquipped > 1)
					selectionFight = 1;
				else if (selectionFight == 3 && Game.current.totalShardsEquipped > 3)
					selectionFight = 4;
				else if (selectionFight == 4 && Game.current.totalShardsEquipped > 3)
					selectionFight = 3;
				UpdateMenu();
			}
			else if (Input.GetKeyDown(KeyCode.UpArrow) ||
			Input.GetKeyDown(KeyCode.DownArrow))
			{
				if (selectionFight == 1 && Game.current.totalShardsEquipped > 2)
					selectionFight = 3;
				else if (selectionFight == 2 && Game.current.totalShardsEquipped > 3)
					selectionFight = 4;
				else if (selectionFight == 3 && Game.current.totalShardsEquipped > 2)
					selectionFight = 1;
				else if (selectionFight == 4 && Game.current.totalShardsEquipped > 3)
					selectionFight = 2;
				UpdateMenu();
			}

			if (Input.GetKeyDown(KeyCode.Z))
			{
				FIGHTOptions.SetActive(false);
				currentBattleState = BattleState.PrepareAttack;
			}
			else if (Input.GetKeyDown(KeyCode.X))
			{
				FIGHTOptions.SetActive(false);
				currentBattleState = BattleState.MainMenu;
				EnterMainMenu();
				DialogueBox.DisplayMenuText(this.dialogueText);
			}
		}
		#endregion

		#region Act
		else if (currentBattleState == BattleState.Act)
		{
			if (Input.GetKeyDown(KeyCode.RightArrow) ||
			Input.GetKeyDown(KeyCode.LeftArrow))
			{
				// ACT options form a full 2x2 grid here.
				if (selectionAct == 1)
					selectionAct = 2;
				else if (selectionAct == 2)
					selectionAct = 1;
				else if (selectionAct == 3)
					selectionAct = 4;
				else if (selectionAct == 4)
					selectionAct = 3;
				UpdateMenu();
			}
			else if (Input.GetKeyDown(KeyCode.UpArrow) ||
			Input.GetKeyDown(KeyCode.DownArrow))
			{
				if (selectionAct == 1)
					selectionAct = 3;
				else if (selectionAct == 2)
					selectionAct = 4;
				else if (selectionAct == 3)
					selectionAct = 1;
				else if (selectionAct == 4)
					selectionAct = 2;
				UpdateMenu();
			}

			if (Input.GetKeyDown(KeyCode.Z))
			{
				EnterMainMenu();

				if (selectionAct == 1)
				{
					DialogueBox.DisplayText(ACTOption1Dialogue[ACTOptionIndex[0]]);
					if (ACTOptionIndex[0] < ACTOption1Dialogue.Length - 1)
						ACTOptionIndex[0]++;
				}
				else if (selectionAct == 2)
				{
					DialogueBox.DisplayText(ACTOption2Dialogue[ACTOptionIndex[1]]);
					if (ACTOptionIndex[1] < ACTOption2Dialogue.Length - 1)
						ACTOptionIndex[1]++;
				}
				else if (selectionAct == 3)
				{
					DialogueBox.DisplayText(ACTOption3Dialogue[ACTOptionIndex[2]]);
					if (ACTOptionIndex[2] < ACTOption3Dialogue.Length - 1)
						ACTOptionIndex[2]++;
					else
					{
						StartCoroutine("Mercy");
						// The return skips hiding the ACT options and the switch to
						// PrepareEnemyAttack, so no enemy turn follows.
						return;
					}
				}
				else if (selectionAct == 4)
				{
					DialogueBox.DisplayText(ACTOption4Dialogue[ACTOptionIndex[3]]);
					if (ACTOptionIndex[3] < ACTOption4Dialogue.Length - 1)
						ACTOptionIndex[3]++;
				}

				// Every other ACT choice ends the player's turn.
				ACTOptions.SetActive(false);
				currentBattleState = BattleState.PrepareEnemyAttack;
			}
			else if (Input.GetKeyDown(KeyCode.X))
			{
				ACTOptions.SetActive(false);
				currentBattleState = BattleState.MainMenu;
				EnterMainMenu();
				DialogueBox.DisplayMenuText(this.dialogueText);
			}
		}
		#endregion

		#region Item
		else if (currentBattleState == BattleState.Item)
		{
			// The item menu is reopened on any frame it is not open while in the Item state.
			if (!(ItemMenuController.menuController.inMenu))
				ItemMenuController.menuController.ShowMenu();

			if (Input.GetKeyDown(KeyCode.X))
			{
				ItemMenuController.menuController.HideMenu();
				currentBattleState = BattleState.MainMenu;
				EnterMainMenu();
				DialogueBox.DisplayMenuText(this.dialogueText);
			}
		}
		#endregion

		#region Flee
		else if (currentBattleState == BattleState.Flee)
		{
			if (Input.GetKeyDown(KeyCode.Z))
			{
				// Random.Range with ints excludes the max, so rand is 1 or 2, which gives a 50%
				// chance to flee.
				int rand = Random.Range(1, 3);
				if (rand == 2)
					StartCoroutine("FleeSuccess");
				else
				{
					// A failed flee costs the turn, and the Valkyrie attacks next.
					DialogueBox.DisplayText("* You fail to flee the fight");
					FLEEOptions.SetActive(false);
					currentBattleState = BattleState.PrepareEnemyAttack;
				}
			}
			else if (Input.GetKeyDown(KeyCode.X))
			{
				FLEEOptions.SetActive(false);
				currentBattleState = BattleState.MainMenu;
				EnterMainMenu();
				DialogueBox.DisplayMenuText(this.dialogueText);
			}
		}
		#endregion

		#region Player Attack
		else if (currentBattleState == BattleState.PrepareAttack && !(DialogueBox.showingText))
		{
			// The player's attack starts once the dialogue box stops showing text.
			PlayerAttack();
		}
		#endregion

		#region Enemy Attack
		else if (currentBattleState == BattleState.PrepareEnemyAttack && !(DialogueBox.showingText))
		{
			// The Valkyrie's attack likewise waits for the dialogue box to finish.
			EnemyAttack();
		}
		#endregion
	}
}
