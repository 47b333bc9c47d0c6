/*
 * Drives the battle against one enemy as a per-frame state machine built on the inherited
 * TurnController fields. Start fills the four attack labels from the equipped shards, sets the
 * opening, enemy-attack, loss and victory lines, and opens the main menu. Update reads the arrow
 * keys, Z and X for the current BattleState and moves between the main menu and the FIGHT, ACT,
 * ITEM and FLEE submenus. Picking an action sets PrepareAttack or PrepareEnemyAttack, and the
 * matching PlayerAttack or EnemyAttack call waits until DialogueBox.showingText is false. Every
 * ACT option shows one line and passes the turn, and confirming FLEE always fails.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnControllerGrandValkyrie : TurnController {

	// Use this for initialization
	void Start () {
		// Each of the four attack labels shows the name of the shard in the same position of
		// equippedShards, or is emptied when that slot is null.
		for (int i = 0; i < 4; ++i) {
			if (GetComponent<PlayerFightSequence> ().equippedShards [i] != null) {
				PlayerAttacks [i].GetComponent<Text> ().text =
					GetComponent<PlayerFightSequence> ().equippedShards [i].GetName ();
			} else {
				PlayerAttacks [i].GetComponent<Text> ().text = string.Empty;
			}
		}

		AttackScreen.SetActive (false);

		// Update queries this animator at the start of every frame, so it must be assigned here.
		actionBoxAnim = actionBox.GetComponent<Animator>();

		// Only these four lines are assigned here. Neither the flee handling nor the ACT handling
		// below leads to a flee or mercy ending.
		dialogueText = "* The Valkyrie's gaze seems to focus solely on the girl";
		enemyAttackDialogue = "* The Unborn Valkyrie readies her spear and charges at you!";
		loseText = "* As you fall, the girl runs off into the woods\nA horde of Valkyries chase after";
		victoryText = "* With an expression of pain the Unborn Valkyrie falls to her knees and collapses";

		DialogueBox.DisplayMenuText (dialogueText);

		// Starting in MainMenu lets Update take menu input once the dialogue box stops printing.
		currentBattleState = BattleState.MainMenu;
		UpdateMenu ();
	}

	/// <summary>
	/// Each ACT option has exactly one line, so its ACTOptionIndex entry stays at 0 and the option
	/// always shows the same text.
	/// </summary>
	string[] ACTOption1Dialogue = { "* A soulless being that send the souls of the dead to the afterlife\n* Origin: Death" };
	string[] ACTOption2Dialogue = { "* You both attempt to run but the snow is too deep" };
	string[] ACTOption3Dialogue = { "* You lunge at the Valkyrie but it ignores you" };
	string[] ACTOption4Dialogue = {"* You prepare to defend against the next attack\n* The Unborn Valkyrie's attack decreases as she grows more cautious"};

	/// <summary>
	/// Holds one progress pointer per ACT option, starting at zero. The Z handler only advances an
	/// entry while it is below its array's last index.
	/// </summary>
	public int[] ACTOptionIndex = new int[4];

	// Update is called once per frame
	void Update () {

		// While the action box animator is in a transition or in any of the listed resize or
		// return states, the empty branch skips all input for the frame.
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
			// swaps the column, and up or down swaps the row. Horizontal keys win if both are
			// pressed in the same frame.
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

			// The dialogue box is cleared and showingText reset so the prepare branches at the end
			// of Update can run after the action is chosen.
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
			// Moves depend on Game.current.totalShardsEquipped: 1<->2 needs more than 1, 1<->3
			// needs more than 2, and any move to or from 4 needs more than 3. For example, with 2
			// shards only 1 and 2 are reachable.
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

			// Each option shows the line at its own index, then advances that index only if it is
			// below the last entry. With one-line arrays nothing advances, and the turn passes to
			// the enemy through PrepareEnemyAttack.
			if (Input.GetKeyDown (KeyCode.Z)) {
				EnterMainMenu (0.35f);

				if (selectionAct == 1) {
					DialogueBox.DisplayText (ACTOption1Dialogue [ACTOptionIndex [0]]);
					if (ACTOptionIndex [0] < ACTOption1Dialogue.Length - 1) {
						ACTOptionIndex [0]++;
					}
				} else if (selectionAct == 2) {
					DialogueBox.DisplayText (ACTOption2Dialogue [ACTOptionIndex [1]]);

					if (ACTOptionIndex [1] < ACTOption2Dialogue.Length - 1) {
						ACTOptionIndex [1]++;
					}
				} else if (selectionAct == 3) {
					DialogueBox.DisplayText (ACTOption3Dialogue [ACTOptionIndex [2]]);

					if (ACTOptionIndex [2] < ACTOption3Dialogue.Length - 1) {
						ACTOptionIndex [2]++;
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
			// Confirming FLEE never succeeds here: it always shows the failure line and hands the
			// turn to the enemy.
			if (Input.GetKeyDown (KeyCode.Z)) {
				DialogueBox.DisplayText ("* You fail to flee the fight");
				FLEEOptions.SetActive (false);
				currentBattleState = BattleState.PrepareEnemyAttack;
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
