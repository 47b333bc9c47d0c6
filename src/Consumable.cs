/*
 * Holds one consumable item kind and applies it when the player uses it. UseItem checks the enum
 * order and the current scene name, applies the effect to Game.current, removes this entry from
 * the player's consumables, then shows the GetUsedText line in a dialogue box. The other methods
 * map the type to display strings and to an icon loaded from Resources.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Consumable 
{
	public consumableTypes type;

	public Consumable(consumableTypes type)
	{
		this.type = type;
	}

	public void UseItem()
	{
		GameObject textbox = MenuController.Instance.DialogueBox;
		
		// If outside battle and trying to use consumable that can be used outisde or if inside battle 
		if((type >= consumableTypes.attackUp && SceneLoader.Instance.GetCurrentSceneName().Contains("Battle")) || type < consumableTypes.attackUp)
		{
			// Types ordered at or after attackUp pass only when the scene name contains "Battle";
			// types before it pass in any scene, so a new enum member's position sets where it can
			// be used.
			switch(type)
			{
				// Heals
				case consumableTypes.weakPotion:
					// Example: with 80 of 100 health, 80 + 50 = 130, which the check below caps at
					// 100.
					Game.current.currentHealth += 50;
					if(Game.current.currentHealth > Game.current.maxHealth)
					{
						Game.current.currentHealth = Game.current.maxHealth;
					}
					break;
				case consumableTypes.potion:
					Game.current.currentHealth += 100;
					if(Game.current.currentHealth > Game.current.maxHealth)
					{
						Game.current.currentHealth = Game.current.maxHealth;
					}
					break;
				case consumableTypes.strongPotion:
					Game.current.currentHealth += 200;
					if(Game.current.currentHealth > Game.current.maxHealth)
					{
						Game.current.currentHealth = Game.current.maxHealth;
					}
					break;					
				// Buffs
				case consumableTypes.attackUp:
					break;
				case consumableTypes.defenseUp:
					break;
				default:
					Debug.Log("Item had no effect specified (Consumable.UseItem())");
					break;
			}
			// Removal happens only after the effect is applied and only on this success path, so a
			// refused item stays in the inventory.
			Game.current.consumables.Remove(this);
			Debug.Log("REMOVED");

			// If item used in battle
			if(SceneLoader.Instance.GetCurrentSceneName().Contains("Battle"))
			{
				textbox = ItemMenuController.menuController.DialogueBox;
				ItemMenuController.menuController.HideMenu();
				ItemMenuController.menuController.Dialogue.DisplayText(GetUsedText(), textbox);
				// Setting this state hands the turn to the enemy, so using an item takes up the
				// player's turn.
				TurnController.Instance.currentBattleState = BattleState.PrepareEnemyAttack;	
			}
			else // If item used outside battle
			{
				MenuController.Instance.HideMenu();
				// Both handlers are combined into one delegate that runs when the text is
				// dismissed, calling ShowMenu first and then ChangeToConsumables, so the player
				// returns to the consumables page.
				KeyPressDelegate showMenu = MenuController.Instance.ShowMenu;
				showMenu += MenuController.Instance.ChangeToConsumables;
				DialogueText.Instance.DisplayText(GetUsedText(), showMenu, textbox);
			}
		}
		else // Error Message
		{
			MenuController.Instance.HideMenu();
			KeyPressDelegate showMenu = MenuController.Instance.ShowMenu;
			showMenu += MenuController.Instance.ChangeToConsumables;
			DialogueText.Instance.DisplayText("Can't use that item outside of battle.", showMenu, textbox);

		}
	}

	public string GetName()
	{
		switch(type)
		{
			case consumableTypes.weakPotion:
				return "Weak Potion";
			case consumableTypes.potion:
				return "Regular Potion";
			case consumableTypes.strongPotion:
				return "Strong Potion";
			case consumableTypes.attackUp:
				return "Attack Up";
			case consumableTypes.defenseUp:
				return "Defense Up";
			default:
				return "Name not assigned";
		}
	}

	public string GetDescription()
	{
		switch(type)
		{
			case consumableTypes.weakPotion:
				return "Restores a small amount of health";
			case consumableTypes.potion:
				return "Restores some health";
			case consumableTypes.strongPotion:
				return "Restores a large amount of health";
			case consumableTypes.attackUp:
				return "Increases attack power for TBD_AMOUNT_OF_TURNS";
			case consumableTypes.defenseUp:
				return "Increases defense for TBD_AMOUNT_OF_TURNS";
			default:
				return "Description not assigned";
		}
	}
	
	private string GetUsedText()
	{
		switch(type)
		{
			case consumableTypes.weakPotion:
				return "* Used weak potion to restore a bit health";
			case consumableTypes.potion:
				return "* Used potion to restore some health";
			case consumableTypes.strongPotion:
				return "* Used strong potion to restore a lot of health";
			case consumableTypes.attackUp:
				return "* Used Attack Up to boost attack";
			case consumableTypes.defenseUp:
				return "* Used Defense Up to boost defense";
			default:
				return "ERROR: item's GetUsedText not set";
		}
	}

	public Sprite GetIcon()
	{
		// The path uses the enum member's name, so weakPotion loads
		// Sprites/ConsumableSprites/weakPotion; a missing sprite is logged and null is returned to
		// the caller.
		Sprite icon = Resources.Load<Sprite>("Sprites/ConsumableSprites/" + type.ToString());

		if(icon == null)
			{
				Debug.Log("ERROR: No Sprite for Consumable of type \"" + type.ToString() + "\" in Resources/Sprites/ConsumableSprites folder");
			}

		return icon;
	}
}
