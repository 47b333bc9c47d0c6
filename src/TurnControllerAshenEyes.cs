/*
 * Runs one enemy's turn-based battle as a per-frame state machine over the inherited
 * TurnController fields. Start fills the four attack labels from the equipped shards, sets the
 * enemy's text lines and opens the main menu. Update then reads the arrow keys, Z and X according
 * to currentBattleState, moves the menu selection and switches between the FIGHT, ACT, ITEM and
 * FLEE submenus. Choosing an action sets PrepareAttack or PrepareEnemyAttack, and the matching
 * PlayerAttack or EnemyAttack call waits until DialogueBox.showingText is false. The ACT options
 * keep per-option progress in ACTOptionIndex, and one sequence of them starts the Mercy coroutine.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnControllerAshenEyes : TurnController {

	// Use this for initialization
	void Start () {
	    // Each of the four attack labels shows the name of the shard in the same position of
	    // equippedShards, or is emptied when that slot is null, so an unused slot shows nothing.
	    for (int i = 0; i < 4; ++i) {
			if (GetComponent<PlayerFightSequence> ().equippedShards [i] != null) {
				PlayerAttacks [i].GetComponent<Text> ().text =
					GetComponent<PlayerFightSequence> ().equippedShards [i].GetName ();
			} else {
				PlayerAttacks [i].GetComponent<Text> ().text = string.Empty;
			}
		}

		AttackScreen.SetActive (false);

		// actionBoxAnim has to be set here because every frame of Update queries it before doing
		// anything else.
		actionBoxAnim = actionBox.GetComponent<Animator>();

		// dialogueText is shown now and again whenever X returns to the main menu; the other lines
		// are not read anywhere in this class.
		dialogueText = "* A harsh melody echoes around as the Ashen Eyes approaches you";
		enemyAttackDialogue = "* The Ashen Eyes shrieks in song as it flashes its talons";
		fleeText = "* Light pours under the Ashen Eyes' cloak causing it to scream in terror";
		loseText = "* The talons of the Ashen Eyes pierce your body and your body collapses";
		victoryText = "* The Ashen Eyes makes eye contact with you for the first time before collapsing";
		mercyText = "* Tired of everything the Ashen Eyes flees from the encounter";

		DialogueBox.DisplayMenuText (dialogueText);

		// Starting in MainMenu lets Update accept menu input as soon as the dialogue box stops
		// printing.
		currentBattleState = BattleState.MainMenu;
		UpdateMenu ();
	}

	/// <summary>
	/// Each ACT option has its own list of lines, and the matching entry of ACTOptionIndex picks
	/// which one is shown; only the second option has more than one line.
	/// </summary>
	string[] ACTOption1Dialogue = { "* A crow-like abomination that fears the sunlight and others\n* Origin: Darkness" };
	string[] ACTOption2Dialogue = { "* You attempt to echo the melody of the Ashen Eyes but cannot remember it correctly", "* You sing the melody to the Ashen Eyes and it grows docile" };
	string[] ACTOption3Dialogue = { "* You take time to remember the melody the Ashen Eyes screams" };
	string[] ACTOption4Dialogue = {"* You sit in silence as the Ashen Eyes howls a song"};

	/// <summary>
	/// Holds one progress pointer per ACT option, starting at zero (entry 0 for option 1, and so
	/// on). The Z handler keeps each pointer at or below its array's last index, so repeating an
	/// option keeps showing its last line.
	/// </summary>
	public int[] ACTOptionIndex = new int[4];

	// Update is called once per frame
	void Update () {

		// While the action box animator is in a transition or playing any of the listed resize or
		// return states, the empty branch skips all input for the frame, so keys pressed during
		// the animation are ignored.
		if (actionBoxAnim.IsInTransition(0) ||
		    actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu") || 
		    actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Battle") ||
		    actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge") ||
		    actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Reduce") ||
		    actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Enlarge to Battle") ||
		    actionBoxAnim.GetCurrentAnimatorStateInfo(0).IsName("Return to Menu")) {
			
		}
		else if (currentBattleState == BattleState.MainMenu && !DialogueBox.printingText) {
			// The main menu is a 2x2 grid with 1 and 2 on top and 3 and 4 below. Left or right
			// swaps the column (1<->2, 3<->4), and up or down swaps the row (1<->3, 2<->4).
			// Horizontal keys are tested first, so a vertical key pressed in the same frame is
			// dropped.
			if (Input.GetKeyDown (KeyCode.LeftArrow) || Input.GetKeyDown (KeyCode.RightArrow)) {
				if (selectionMainMenu == 1) {
					selectionMainMenu = 2;
				} else if (selectionMainMenu == 2) {
					selectionMainMenu = 1;
				} else if (selectionMainMenu == 3) {
					selectionMainMenu = 4;
				} else if (selectionMainMenu == 4) {
					selectionMainMenu = 3;
				}
				UpdateMenu ();
			} else if (Input.GetKeyDown (KeyCode.UpArrow) || Input.GetKeyDown (KeyCode.DownArrow)) {
				if (selectionMainMenu == 1) {
					selectionMainMenu = 3;
				} else if (selectionMainMenu == 2) {
					selectionMainMenu = 4;
				} else if (selectionMainMenu == 3) {
					selectionMainMenu = 1;
				} else if (selectionMainMenu == 4) {
					selectionMainMenu = 2;
				}
				UpdateMenu ();
			}

			// The dialogue box is cleared and showingText reset before the chosen submenu opens.
			// Both prepare branches at the end of Update run only while showingText is false.
			if (Input.GetKeyDown (KeyCode.Z)) {
				DisableOptions ();
				DialogueBox.Clear ();
				DialogueBox.showingText = false;

				if (selectionMainMenu == 1) {
					FIGHTOptions.SetActive (true);
					currentBattleState = BattleState.Fight;
				} else if (selectionMainMenu == 2) {
					ACTOptions.SetActive (true);
					currentBattleState = BattleState.Act;
				} else if (selectionMainMenu == 3) {
					ITEMOptions.SetActive (true);
					currentBattleState = BattleState.Item;
				} else if (selectionMainMenu == 4) {
					FLEEOptions.SetActive (true);
					currentBattleState = BattleState.Flee;
				}
				
				EnterFAIM (0.35f);
				UpdateMenu ();
			}
		} else if (currentBattleState == BattleState.Fight) {
			// Moves depend on Game.current.totalShardsEquipped: 1<->2 needs more than 1 shard,
			// 1<->3 needs more than 2, and any move to or from 4 needs more than 3. For example,
			// with 3 shards, slots 1, 2 and 3 are reachable but 4 is not; with 1 shard the
			// selection never moves.
			if (Input.GetKeyDown (KeyCode.LeftArrow) || Input.GetKeyDown (KeyCode.RightArrow)) {
				if (selectionFight == 1 && Game.current.totalShardsEquipped > 1) {
					selectionFight = 2;
				} else if (selectionFight == 2 && Game.current.totalShardsEquipped > 1) {
					selectionFight = 1;
				} else if (selectionFight == 3 && Game.current.totalShardsEquipped > 3) {
					selectionFight = 4;
				} else if (selectionFight == 4 && Game.current.totalShardsEquipped > 3) {
					selectionFight = 3;
				}
				UpdateMenu ();
			} else if (Input.GetKeyDown (KeyCode.UpArrow) || Input.GetKeyDown (KeyCode.DownArrow)) {
				if (selectionFight == 1 && Game.current.totalShardsEquipped > 2) {
					selectionFight = 3;
				} else if (selectionFight == 2 && Game.current.totalShardsEquipped > 3) {
					selectionFight = 4;
				} else if (selectionFight == 3 && Game.current.totalShardsEquipped > 2) {
					selectionFight = 1;
				} else if (selectionFight == 4 && Game.current.totalShardsEquipped > 3) {
					selectionFight = 2;
				}
				UpdateMenu ();
			}

			// Z only hides the list and sets PrepareAttack. PlayerAttack is called from the last
			// branches of Update on a later frame.
			if (Input.GetKeyDown (KeyCode.Z)) {
				FIGHTOptions.SetActive (false);

				currentBattleState = BattleState.PrepareAttack;
			} else if (Input.GetKeyDown (KeyCode.X)) {
				FIGHTOptions.SetActive (false);
				currentBattleState = BattleState.MainMenu;
				EnterMainMenu (0.35f);
				DialogueBox.DisplayMenuText(dialogueText);
			}
		} else if (currentBattleState == BattleState.Act) {
			if (Input.GetKeyDown (KeyCode.LeftArrow) || Input.GetKeyDown (KeyCode.RightArrow)) {
				if (selectionAct == 1) {
					selectionAct = 2;
				} else if (selectionAct == 2) {
					selectionAct = 1;
				} else if (selectionAct == 3) {
					selectionAct = 4;
				} else if (selectionAct == 4) {
					selectionAct = 3;
				}
				UpdateMenu ();
			} else if (Input.GetKeyDown (KeyCode.UpArrow) || Input.GetKeyDown (KeyCode.DownArrow)) {
				if (selectionAct == 1) {
					selectionAct = 3;
				} else if (selectionAct == 2) {
					selectionAct = 4;
				} else if (selectionAct == 3) {
					selectionAct = 1;
				} else if (selectionAct == 4) {
					selectionAct = 2;
				}
				UpdateMenu ();
			}

			// EnterMainMenu runs before the ACT line is shown. The turn then passes to the enemy
			// through PrepareEnemyAttack.
			if (Input.GetKeyDown (KeyCode.Z)) {
				EnterMainMenu (0.35f);

				if (selectionAct == 1) {
					DialogueBox.DisplayText (ACTOption1Dialogue [ACTOptionIndex [0]]);
					if (ACTOptionIndex [0] < ACTOption1Dialogue.Length - 1) {
						ACTOptionIndex [0]++;
					}
				} else if (selectionAct == 2) {
					// At index 0 this shows the failed attempt and the turn continues. Once option
					// 3 has raised ACTOptionIndex[1] to 1, it shows the docile line, starts the
					// Mercy coroutine by name and returns, leaving ACTOptions and
					// currentBattleState unchanged. Example: option 2 (fails), option 3 (index
					// becomes 1), option 2 (Mercy).
					DialogueBox.DisplayText (ACTOption2Dialogue [ACTOptionIndex [1]]);

					if (ACTOptionIndex [1] == ACTOption2Dialogue.Length - 1) {
						StartCoroutine ("Mercy");
						return;
					}
				} else if (selectionAct == 3) {
					DialogueBox.DisplayText (ACTOption3Dialogue [ACTOptionIndex [2]]);

					// Option 3 does not advance its own entry. It advances ACTOptionIndex[1],
					// capped at 1, which unlocks the second line of option 2. ACTOptionIndex[2]
					// stays 0, so its single line is always shown.
					if (ACTOptionIndex [1] < ACTOption2Dialogue.Length - 1) {
						ACTOptionIndex [1]++;
					}
				} else if (selectionAct == 4) {
					DialogueBox.DisplayText (ACTOption4Dialogue [ACTOptionIndex [3]]);

					if (ACTOptionIndex [3] < ACTOption4Dialogue.Length - 1) {
						ACTOptionIndex [3]++;
					}
				}

				ACTOptions.SetActive (false);
				currentBattleState = BattleState.PrepareEnemyAttack;
			} else if (Input.GetKeyDown (KeyCode.X)) {
				ACTOptions.SetActive (false);
				currentBattleState = BattleState.MainMenu;
				EnterMainMenu (0.35f);
				DialogueBox.DisplayMenuText (dialogueText);
			}
		} else if (currentBattleState == BattleState.Item) {
			// The item menu is reopened on any frame where it is not showing, and only X leaves
			// this state here.
			if (!ItemMenuController.menuController.inMenu) {
				ItemMenuController.menuController.ShowMenu ();
			}

			if (Input.GetKeyDown (KeyCode.X)) {
				ItemMenuController.menuController.HideMenu ();
				currentBattleState = BattleState.MainMenu;
				EnterMainMenu (0.35f);
				DialogueBox.DisplayMenuText (dialogueText);
			}
		} else if (currentBattleState == BattleState.Flee) {
			if (Input.GetKeyDown (KeyCode.Z)) {
				// With int arguments, Random.Range excludes the upper bound, so randNum is 1 or 2
				// and fleeing succeeds half the time. On success only the FleeSuccess coroutine is
				// started, and this method leaves the state and FLEEOptions as they are.
				int randNum = Random.Range (1, 3);

				if (randNum == 2) {
					StartCoroutine ("FleeSuccess");
				} else {
					DialogueBox.DisplayText ("* You fail to flee the fight");
					FLEEOptions.SetActive (false);
					currentBattleState = BattleState.PrepareEnemyAttack;
				}
			} else if (Input.GetKeyDown (KeyCode.X)) {
				FLEEOptions.SetActive (false);

				currentBattleState = BattleState.MainMenu;
				EnterMainMenu (0.35f);
				DialogueBox.DisplayMenuText(dialogueText);
			}
		} else if (currentBattleState == BattleState.PrepareAttack && !DialogueBox.showingText) {
			PlayerAttack ();
		} else if (currentBattleState == BattleState.PrepareEnemyAttack && !DialogueBox.showingText) {
			EnemyAttack ();
		}
	}
}
