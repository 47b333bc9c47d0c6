/*
 * Runs a scripted tutorial battle against a dance machine, built on the shared TurnController
 * flow. Start saves the player's consumables, shards, current health and equipped-shard count. It
 * then gives the player one strong potion, one death shard and full health, and starts
 * TutorialEventRoutine; OnDestroy puts the saved values back. The routine walks TutorialEventList
 * in step with TutorialDialogueText, showing each hint and waiting until ExpectedEventOccured
 * reports that step done. Update drives the menus like a normal battle, but it accepts a menu
 * choice only when IsExpectedEvent matches it, and records that choice in recentEvent for the
 * routine to see.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class TurnControllerTutorialMachine : TurnController
{
	/// <summary>
	/// Label that shows the current tutorial hint; it is written by the routine and by the rewind
	/// in the EnemyDead case.
	/// </summary>
	public Text tutorialText;

	/// <summary>
	/// Shared index into TutorialEventList and TutorialDialogueText; the routine advances it and
	/// the EnemyDead case can move it back by two.
	/// </summary>
	public int currentTutorialIndex = 0;
	/// <summary>
	/// Step the routine is waiting on; Update compares each menu choice against it.
	/// </summary>
	public TutorialEvent expectedEvent;
	/// <summary>
	/// Last menu action Update accepted; menu-type steps pass when it equals expectedEvent. It is
	/// never cleared, so a repeated step such as the second MenuToAct needs a fresh selection,
	/// because Act2 is recorded in between.
	/// </summary>
	public TutorialEvent recentEvent;

	/// <summary>
	/// Copies of the player's own inventory and stats taken in Start so OnDestroy can restore them.
	/// </summary>
	List<Consumable> consumables;
	List<Shard> shards;
	int prevHealth;
	int prevTotalShardsEquipped;

	/// <summary>
	/// Latched true once a DDR attack is seen running, so the HP steps pass only after the machine
	/// has actually attacked; each case that passes resets it.
	/// </summary>
	public bool recentlyAttacking = false;

	/// <summary>
	/// Per-ACT-option cursor into its dialogue array; it stops at the last line, so Power On shows
	/// the 'flickers to life' line first and the 'already powered on' line on every later pick.
	/// </summary>
	int[] ACTOptionIndex = new int[3] { 0, 0, 0 };
	string[] ACTOption1Dialogue = new string[] { "* A rhythm-based dancing game" };
	string[] ACTOption2Dialogue = new string[] { "* The machine flickers to life as you switch it on", "* The game is already powered on" };
	string[] ACTOption3Dialogue = new string[] { "* You turn down the machine's difficulty settings knob", "* The game is already calibrated" };

	/// <summary>
	/// Hint for each tutorial step, matched by index to TutorialEventList.
	/// </summary>
	string[] TutorialDialogueText = {
		"To activate the machine, select the 'ACT' option with the arrow keys and press 'Z'.",
		"Now select 'Power On' with the arrow keys and press 'Z'.",
		"Defend from the game's attacks by using the arrow keys to hit the white arrows when they enter the purple targets.",
		"The game is a LITTLE too difficult, lower it with the 'ACT' calibration option.",
		"The game is a LITTLE too difficult, lower it with the 'ACT' calibration option.",
		"Again, defend from it's arrows by using the arrow keys.",
		"Your health is rather low, use a potion from the 'ITEM' menu.",
		"Select the potion with the 'Z' key.",
		"The game is attacking with a different one of it's attacks this time, defend yourself!",
		"Finish off the game with a move of your own in the 'FIGHT' menu",
		"Different attacks you've equipped outside of battle will show up here",
		"Aim to hit the oncoming arrows as they overlap the purple targets by pressing the arrow keys",
		""
	};

	/// <summary>
	/// Ordered events the player must trigger; entry i pairs with TutorialDialogueText[i].
	/// Menu-type entries are recorded by Update, while the HP and state entries are polled in
	/// ExpectedEventOccured.
	/// </summary>
	TutorialEvent[] TutorialEventList = new TutorialEvent[] {
		TutorialEvent.MenuToAct,
		TutorialEvent.Act2,
		TutorialEvent.Player75PercentHP,
		TutorialEvent.MenuToAct,
		TutorialEvent.Act3,
		TutorialEvent.Player50PercentHPOrAttackOver,
		TutorialEvent.MenuToItem,
		TutorialEvent.UsedItem,
		TutorialEvent.Player50PercentHPOrAttackOver,
		TutorialEvent.MenuToFight,
		TutorialEvent.EnterFight,
		TutorialEvent.EnemyDead
	};

	/// <summary>
	/// Started by name from Start, so renaming it breaks that call. The loop ends once the index
	/// reaches TutorialEventList.Length, which is 12.
	/// </summary>
	IEnumerator TutorialEventRoutine()
	{
		while (currentTutorialIndex != TutorialEventList.Length) 
		{
			tutorialText.text = TutorialDialogueText[currentTutorialIndex];
			expectedEvent = TutorialEventList[currentTutorialIndex];

			// WaitUntil re-evaluates the predicate every frame, so ExpectedEventOccured runs once
			// per frame while waiting and can itself change battle state.
			yield return new WaitUntil(() => ExpectedEventOccured());

			// When EnemyDead has rewound the index to 9 (MenuToFight), this step moves it to 10
			// once FIGHT is chosen again, replaying the last three steps.
			currentTutorialIndex++;
		}
	}

	/// <summary>
	/// Puts back the inventory, health and equipped-shard count saved in Start, so the tutorial's
	/// items and damage do not stay in Game.current.
	/// </summary>
	void OnDestroy()
	{
		Debug.Log("reseting player stuff");
		Game.current.consumables.Clear();
		Game.current.consumables.AddRange(consumables);
		Game.current.shards.Clear();
		Game.current.shards.AddRange(shards);
		Game.current.currentHealth = prevHealth;
		Game.current.totalShardsEquipped = prevTotalShardsEquipped;
	}

	/// <summary>
	/// Polled each frame by the routine's WaitUntil and returns true when the current step is
	/// satisfied; some cases also stop the attack timer or move the battle along as they pass.
	/// </summary>
	bool ExpectedEventOccured()
	{
		switch (expectedEvent)
		{
			case TutorialEvent.MenuToFight:
			case TutorialEvent.MenuToAct:
			case TutorialEvent.MenuToItem:
			case TutorialEvent.MenuToFlee:
			case TutorialEvent.ReturnToMenu:
			case TutorialEvent.EnterFight:
			case TutorialEvent.Act1:
			case TutorialEvent.Act2:
			case TutorialEvent.Act3:
			case TutorialEvent.Act4:
				// Menu-type steps only compare against the last action Update recorded.
				if (recentEvent == expectedEvent)
					return true;
				break;
			case TutorialEvent.Player75PercentHP:
				UpdateRecentlyAttacking();
				// With maxHealth 100, health must fall below 75 and an attack must have been seen;
				// then the machine's attack phase advances and its timer stops.
				if (Game.current.currentHealth < Game.current.maxHealth * 0.75f && recentlyAttacking)
				{
					EnemyFightSequence.Instance.currentAttackPhase++;
					recentlyAttacking = false;
					DDRGeneration.Instance.StopAttackTimer();
					return true;
				}
				break;
			case TutorialEvent.Player50PercentHPOrAttackOver:
				UpdateRecentlyAttacking();
				// Passes when health is below half or the battle is back at the main menu, but
				// only after an attack was seen, so the main menu shown before the attack does not
				// count.
				if (Game.current.currentHealth < Game.current.maxHealth * 0.5f || currentBattleState == BattleState.MainMenu)
				{
					if (recentlyAttacking)
					{
						recentlyAttacking = false;
						// The timer is stopped only if the attack is still running.
						if (DDRGeneration.Instance.attacking)
							DDRGeneration.Instance.StopAttackTimer();
						return true;
					}
				}
				break;
			case TutorialEvent.UsedItem:
				// Only the battle state is read here: reaching PrepareEnemyAttack counts as the
				// item step being done.
				if (currentBattleState == BattleState.PrepareEnemyAttack)
					return true;
				break;
			case TutorialEvent.EnemyDead:
				UpdateRecentlyAttacking();
				if (currentBattleState == BattleState.EnemyDead)
					return true;
				// A player attack that ends without killing the machine sends the tutorial back:
				// once an attack was seen and DDR has stopped attacking, the attack screen closes
				// and the main menu returns.
				if (currentBattleState == BattleState.PlayerAttack)
				{
					if (recentlyAttacking && !DDRGeneration.Instance.attacking)
					{
						recentlyAttacking = false;
						AttackScreen.SetActive(false);
						currentBattleState = BattleState.MainMenu;
						EnterMainMenu();
						DialogueBox.DisplayMenuText(this.dialogueText);
						// Example: at step 11 (EnemyDead) this moves to 9 (MenuToFight) and shows
						// its hint again; the false return keeps the routine waiting, now on the
						// new step.
						currentTutorialIndex = currentTutorialIndex - 2;
						tutorialText.text = TutorialDialogueText[currentTutorialIndex];
						expectedEvent = TutorialEventList[currentTutorialIndex];
					}
				}
				break;
			default:
				Debug.Log(string.Format("ERROR: Checking IsExpectedEvent of event: '{0}'", recentEvent.ToString()));
				break;
		}
		return false;
	}

	/// <summary>
	/// Gate used by Update so a key press acts only when its event is the step being waited on.
	/// </summary>
	bool IsExpectedEvent(TutorialEvent tEvent)
	{
		if (tEvent == expectedEvent)
			return true;
		return false;
	}

	/// <summary>
	/// Only ever sets the latch; the callers clear it when their step passes.
	/// </summary>
	void UpdateRecentlyAttacking()
	{
		if (DDRGeneration.Instance.attacking)
			recentlyAttacking = true;
	}

	// Use this for initialization
	void Start()
	{
		AttackScreen.SetActive(false);
		actionBoxAnim = actionBox.GetComponent<Animator>();

		dialogueText = "* A rhythm-based dance game sits idly";
		enemyAttackDialogue = "* The game lights up and arrows descend across the screen";
		victoryText = "* You beat the machine so badly, it shuts off again";

		DialogueBox.DisplayMenuText(dialogueText);
		currentBattleState = BattleState.MainMenu;
		UpdateMenu();

		// Saves the player's consumables, then leaves a single strong potion as the only item for
		// the ITEM steps.
		consumables = new List<Consumable>();
		consumables.AddRange(Game.current.consumables);
		Game.current.consumables.Clear();
		Game.current.consumables.Add(new Consumable(consumableTypes.strongPotion));

		// Shards get the same treatment: the list and the equipped count are saved, then a single
		// death shard is given.
		shards = new List<Shard>();
		shards.AddRange(Game.current.shards);
		prevTotalShardsEquipped = Game.current.totalShardsEquipped;
		Game.current.shards.Clear();
		Game.current.shards.Add(new Shard(shardTypes.death));

		// Health is saved and then raised to maxHealth, so the 75% and 50% thresholds are measured
		// from full.
		prevHealth = Game.current.currentHealth;
		Game.current.currentHealth = Game.current.maxHealth;

		// Labels the four attack slots from PlayerFightSequence's equipped shards; empty slots get
		// an empty label.
		for (int i = 0; i < 4; i++)
		{
			if (GetComponent<PlayerFightSequence>().equippedShards[i] != null)
				PlayerAttacks[i].GetComponent<Text>().text = GetComponent<PlayerFightSequence>().equippedShards[i].GetName();
			else
				PlayerAttacks[i].GetComponent<Text>().text = "";
		}

		// Starts the step loop, which shows step 0's hint right away.
		StartCoroutine("TutorialEventRoutine");
	}
	
	// Update is called once per frame
	void Update()
	{
		// No input is read while the action box animator is transitioning or playing one of these
		// named animations, so keys cannot act mid-animation.
		if (actionBoxAnim.IsInTransition(0) ||
			actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu") ||
			actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Battle") ||
			actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge") ||
			actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Reduce") ||
			actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge to Battle") ||
			actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu"))
			return;

		#region MainMenu
		// The main menu responds only after text has finished printing; its options form a 2x2
		// grid, 1 2 on top and 3 4 below.
		if (currentBattleState == BattleState.MainMenu && !(DialogueBox.printingText))
		{
			if (Input.GetKeyDown(KeyCode.RightArrow) ||
			Input.GetKeyDown(KeyCode.LeftArrow))
			{
				// Left and right swap within a row.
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
				// Up and down swap rows within the same column.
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
				// A Z press on an option that is not the expected step is ignored entirely.
				if (selectionMainMenu == 1 && IsExpectedEvent(TutorialEvent.MenuToFight))
				{
					recentEvent = TutorialEvent.MenuToFight;
					DisableOptions();
					DialogueBox.Clear();
					DialogueBox.showingText = false;
					FIGHTOptions.SetActive(true);
					currentBattleState = BattleState.Fight;
					EnterFAIM();
					UpdateMenu();
				}
				else if (selectionMainMenu == 2 && IsExpectedEvent(TutorialEvent.MenuToAct))
				{
					recentEvent = TutorialEvent.MenuToAct;
					DisableOptions();
					DialogueBox.Clear();
					DialogueBox.showingText = false;
					ACTOptions.SetActive(true);
					currentBattleState = BattleState.Act;
					EnterFAIM();
					UpdateMenu();
				}
				else if (selectionMainMenu == 3 && IsExpectedEvent(TutorialEvent.MenuToItem))
				{
					recentEvent = TutorialEvent.MenuToItem;
					DisableOptions();
					DialogueBox.Clear();
					DialogueBox.showingText = false;
					ITEMOptions.SetActive(true);
					currentBattleState = BattleState.Item;
					EnterFAIM();
					UpdateMenu();
				}
				else if (selectionMainMenu == 4 && IsExpectedEvent(TutorialEvent.MenuToFlee))
				{
					recentEvent = TutorialEvent.MenuToFlee;
					DisableOptions();
					DialogueBox.Clear();
					DialogueBox.showingText = false;
					FLEEOptions.SetActive(true);
					currentBattleState = BattleState.Flee;
					EnterFAIM();
					UpdateMenu();
				}
			}
		}
		#endregion

		#region Fight
		else if (currentBattleState == BattleState.Fight)
		{
			if (Input.GetKeyDown(KeyCode.RightArrow) ||
			Input.GetKeyDown(KeyCode.LeftArrow))
			{
				// Fight moves are limited by totalShardsEquipped: with 2 only 1 and 2 swap; with
				// 3, 1 also reaches 3; slot 4 needs more than 3.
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

			// Confirming an attack only sets PrepareAttack; PlayerAttack runs once the dialogue is
			// no longer showing.
			if (Input.GetKeyDown(KeyCode.Z) && IsExpectedEvent(TutorialEvent.EnterFight))
			{
				recentEvent = TutorialEvent.EnterFight;
				FIGHTOptions.SetActive(false);
				currentBattleState = BattleState.PrepareAttack;
			}
			else if (Input.GetKeyDown(KeyCode.X) && IsExpectedEvent(TutorialEvent.ReturnToMenu))
			{
				recentEvent = TutorialEvent.ReturnToMenu;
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
				// ACT layout is 1 2 on top and 3 alone below, so 3 has no horizontal neighbour and
				// both 1 and 2 go down to 3.
				if (selectionAct == 1)
					selectionAct = 2;
				else if (selectionAct == 2)
					selectionAct = 1;
				else if (selectionAct == 3)
					selectionAct = 3;
				UpdateMenu();
			}
			else if (Input.GetKeyDown(KeyCode.UpArrow) ||
			Input.GetKeyDown(KeyCode.DownArrow))
			{
				if (selectionAct == 1)
					selectionAct = 3;
				else if (selectionAct == 2)
					selectionAct = 3;
				else if (selectionAct == 3)
					selectionAct = 1;
				UpdateMenu();
			}

			if (Input.GetKeyDown(KeyCode.Z))
			{
				// Each ACT choice shows its next dialogue line, then hands the turn to the machine
				// through PrepareEnemyAttack.
				if (selectionAct == 1 && IsExpectedEvent(TutorialEvent.Act1))
				{
					recentEvent = TutorialEvent.Act1;
					EnterMainMenu();
					DialogueBox.DisplayText(ACTOption1Dialogue[ACTOptionIndex[0]]);
					if (ACTOptionIndex[0] < ACTOption1Dialogue.Length - 1)
						ACTOptionIndex[0]++;
					ACTOptions.SetActive(false);
					currentBattleState = BattleState.PrepareEnemyAttack;
				}
				else if (selectionAct == 2 && IsExpectedEvent(TutorialEvent.Act2))
				{
					recentEvent = TutorialEvent.Act2;
					EnterMainMenu();
					DialogueBox.DisplayText(ACTOption2Dialogue[ACTOptionIndex[1]]);
					if (ACTOptionIndex[1] < ACTOption1Dialogue.Length - 1)
						ACTOptionIndex[1]++;
					ACTOptions.SetActive(false);
					currentBattleState = BattleState.PrepareEnemyAttack;
				}
				else if (selectionAct == 3 && IsExpectedEvent(TutorialEvent.Act3))
				{
					recentEvent = TutorialEvent.Act3;
					EnterMainMenu();
					DialogueBox.DisplayText(ACTOption3Dialogue[ACTOptionIndex[2]]);
					if (ACTOptionIndex[2] < ACTOption3Dialogue.Length - 1)
						ACTOptionIndex[2]++;
					ACTOptions.SetActive(false);
					currentBattleState = BattleState.PrepareEnemyAttack;
				}
			}
			else if (Input.GetKeyDown(KeyCode.X) && IsExpectedEvent(TutorialEvent.ReturnToMenu))
			{
				recentEvent = TutorialEvent.ReturnToMenu;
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
			// The item menu is reopened on any frame it is not open while the battle is in the
			// Item state.
			if (!(ItemMenuController.menuController.inMenu))
				ItemMenuController.menuController.ShowMenu();

			if (Input.GetKeyDown(KeyCode.X) && IsExpectedEvent(TutorialEvent.ReturnToMenu))
			{
				recentEvent = TutorialEvent.ReturnToMenu;
				ItemMenuController.menuController.HideMenu();
				currentBattleState = BattleState.MainMenu;
				EnterMainMenu();
				DialogueBox.DisplayMenuText(this.dialogueText);
			}
		}
		#endregion

		#region Player Attack
		else if (currentBattleState == BattleState.PrepareAttack && !(DialogueBox.showingText))
		{
			// PrepareAttack is set only by the FIGHT confirm above; the attack begins once the
			// dialogue stops showing.
			PlayerAttack();
		}
		#endregion

		#region Enemy Attack
		else if (currentBattleState == BattleState.PrepareEnemyAttack && !(DialogueBox.showingText))
		{
			// Reached after an ACT choice sets PrepareEnemyAttack; the machine attacks once the
			// dialogue box is done.
			EnemyAttack();
		}
		#endregion
	}
}
