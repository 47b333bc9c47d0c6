/*
 * Describes one quest item kind and maps its type to a display name, description and icon. For
 * YoukaiCamera it also supplies three parallel arrays of keys, key handlers and control labels,
 * matched by index; every other type gets null from all three, so callers must check for null
 * before reading them.
 */
using UnityEngine;

[System.Serializable]
public class QuestItem
{
	public questItemTypes type;
	/// <summary>
	/// Not set by the constructor, so a new item starts with a count of 0 until something else
	/// assigns it.
	/// </summary>
	public int count;

	public QuestItem(questItemTypes type)
	{
		this.type = type;
	}

	public string GetName()
	{
		switch(type)
		{
			case questItemTypes.UnbornEssence:
				return "Unborn Essence";
			case questItemTypes.YoukaiCamera:
				return "Youkai Camera";
			case questItemTypes.Glass:
				return "Crystal Glass";
			case questItemTypes.SnakeFragment:
				return "Fragment of the White Snake God";
			case questItemTypes.EssenceOfDenial:
				return "Essence of Denial";
			case questItemTypes.EssenceOfHate:
				return "Essence of Hate";
			case questItemTypes.EssenceOfDespair:
				return "Essence of Despair";
			case questItemTypes.EssenceOfBoredom:
				return "Essence of Boredom";
			case questItemTypes.EssenceOfLonging:
				return "Essence of Longing";
			case questItemTypes.EssenceOfLoneliness:
				return "Essence of Loneliness";
			default:
				return "Name not assigned";
		}
	}

	public string GetDescription()
	{
		switch(type)
		{
			case questItemTypes.UnbornEssence:
				return "The essence of a fallen Unborn Valkyrie. It has been said that it holds the memories of those that see the lines of death that mark the world.";
			case questItemTypes.YoukaiCamera:
				return "Found in an Abandoned Apartment. Once used to fill up a journal, its been unused for a while. Press F9 to take a picture!";
			case questItemTypes.Glass:
				return "A piece of glass that reflects an infinite amount of light. It's so bright it is uncomfortable to stare at.";
			case questItemTypes.SnakeFragment:
				return "Some of the only remains of the deceased White Snake God. The former worshippers have long forgotten the reason they pray.";
			case questItemTypes.EssenceOfDenial:
				return "Condensed form of memories of denial. Melancholy fills your body with a cold warmth.";
			case questItemTypes.EssenceOfHate:
				return "Condensed form of memories of hatred. Holding it, you feel as if it wants to attack you.";
			case questItemTypes.EssenceOfDespair:
				return "Condensed form of memories of despair. Shimmering essence of a young girl's forgotten past.";
			case questItemTypes.EssenceOfBoredom:
				return "Condensed form of memories of boredom. The sight reminds you of fun days spent with others.";
			case questItemTypes.EssenceOfLonging:
				return "Condensed form of memories of longing. Even as you waited out the end of the world you felt happy.";
			case questItemTypes.EssenceOfLoneliness:
				return "Condensed form of memories of loneliness. Although you never met the girl you still feel a connection.";
			default:
				return "Description not assigned";
		}
	}

	public KeyCode[] GetKeyCodes()
	{
		// Only YoukaiCamera has controls; a new controllable type needs a case in all three key
		// methods, with arrays of equal length.
		switch(type)
		{
			case questItemTypes.YoukaiCamera:
				// Index 0 pairs Z with taking a picture and index 1 pairs X with viewing pictures;
				// this order must match GetKeyDelegates and GetKeyControlLines.
				return new KeyCode[]{KeyCode.Z, KeyCode.X};
			default:
				return null;
		}
	}

	public KeyPressDelegate[] GetKeyDelegates()
	{
		switch(type)
		{
			case questItemTypes.YoukaiCamera:
				// The delegates bind to the current ScreenCapture and SceneLoader instances when
				// this runs, so both must exist at that moment.
				return new KeyPressDelegate[]{ScreenCapture.Instance.TakeHiResShotHelper, SceneLoader.Instance.LoadIntoCameraViewer};
			default:
				return null;
		}
	}

	public string[] GetKeyControlLines()
	{
		switch(type)
		{
			case questItemTypes.YoukaiCamera:
				return new string[]{"Take Picture", "View Pictures"};
			default:
				return null;
		}
	}
	
	public Sprite GetIcon()
	{
		// The path uses the enum member's name, so YoukaiCamera loads
		// Sprites/QuestItemSprites/YoukaiCamera; a missing sprite is logged and null is returned.
		Sprite icon = Resources.Load<Sprite>("Sprites/QuestItemSprites/" + type.ToString());

		if(icon == null)
			{
				Debug.Log("ERROR: No Sprite for QuestItem of type \"" + type.ToString() + "\" in Resources/Sprites/QuestItemSprites folder");
			}

		return icon;
	}
}
