/*
 * Each modifier registers itself by type in a shared static array, which lets the instances read
 * each other's state. Initialize loads the unlocked flag from CustomPlayerPrefs and sets the icon
 * and title. Toggle flips the active flag and icon, and GetDescription picks its text from the
 * unlocked state, the active state and the paired modifier's state.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameModifier : MonoBehaviour
{
	public enum ModifierType
	{
		LimitedLives,
		Campfires,
		DoubleJump,
		InfiniteAmmo,
		RhinoArmor,
		Count
	}

	public ModifierType modifierType;
	public string description;
	public string lockedDescription;
	public string specialDescription1;
	public string specialDescription2;
	public string titleLocked;
	public string titleUnlocked;
	public Sprite lockedImage;
	public Sprite unlockedImage;
	public Sprite inactiveImage;
	public Image icon;
	public Text title;
	public GameObject selection;

	[System.NonSerialized]
	public bool isUnlocked;
	[System.NonSerialized]
	public bool isActive;

	/// <summary>
	/// One slot per ModifierType, sized by the Count entry; a later instance of the same type
	/// overwrites the slot.
	/// </summary>
	public static GameModifier[] gameModifiers = new GameModifier[(int)ModifierType.Count];

	void Awake()
	{
		gameModifiers[(int)modifierType] = this;
	}

	public void Initialize()
	{
		// The preference key is the prefix plus the enum number, so DoubleJump reads
		// GameModifierUnlocked2.
		isUnlocked = CustomPlayerPrefs.GetInt("GameModifierUnlocked" + (int)modifierType, 0) != 0;
		gameModifiers[(int)modifierType] = this;
		icon.sprite = isUnlocked ? (isActive ? unlockedImage : inactiveImage) : lockedImage;
		title.text = isUnlocked ? titleUnlocked : titleLocked;
	}

	public void Select(bool select = true)
	{
		selection.SetActive(select);
	}

	public void Toggle()
	{
		isActive = !isActive;
		icon.sprite = isActive ? unlockedImage : inactiveImage;
	}

	public string GetDescription()
	{
		if (!isUnlocked)
		{
			return lockedDescription;
		}

		// LimitedLives and Campfires are described as a pair: specialDescription1 when this one is
		// on and the other off, specialDescription2 when the other is on and this one off. When
		// both are on or both are off, the plain description is used.
		if (modifierType == ModifierType.LimitedLives && isActive && !gameModifiers[(int)ModifierType.Campfires].isActive)
		{
			return specialDescription1;
		}
		if (modifierType == ModifierType.LimitedLives && !isActive && gameModifiers[(int)ModifierType.Campfires].isActive)
		{
			return specialDescription2;
		}
		if (modifierType == ModifierType.Campfires && isActive && !gameModifiers[(int)ModifierType.LimitedLives].isActive)
		{
			return specialDescription1;
		}
		if (modifierType == ModifierType.Campfires && !isActive && gameModifiers[(int)ModifierType.LimitedLives].isActive)
		{
			return specialDescription2;
		}
		// DoubleJump and RhinoArmor use specialDescription1 only while active.
		if ((modifierType == ModifierType.DoubleJump || modifierType == ModifierType.RhinoArmor) && isActive)
		{
			return specialDescription1;
		}
		return description;
	}
}
