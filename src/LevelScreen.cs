/*
 * Represents one room. It collects the enemies, pickups, respawnable objects and respawn points
 * registered with it. It compares its position with the camera's old and new screen positions to
 * reset the room on leave, and on entering it reveals the minimap cell, updates icons and music
 * and enables respawn points. It marks itself completed once its fog is cleared and its
 * collectibles are gathered. In the editor it assigns itself the lowest unused id, and it saves
 * that id and the visited flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class LevelScreen : MonoBehaviour
{
	public List<Damager> enemies;
	public List<Bullets> bullets;
	public List<Respawnable> respawnObjects;
	public List<Collectible> collectibles;
	public int levelId = -1;
	public Collectible[] extraCollectibles;
	public List<RespawnPoint> respawns;
	public GameObject minimapCellFog;

	public bool visited = false;
	public Chest chest = null;
	public GameObject chestIcon = null;
	public bool hasCompletedIcon = true;
	public GameObject completedIcon = null;
	public MusicManager.MusicTag[] musicTags;
	public bool forceFadeOutMusic = false;
	public bool lockedId = false;

	public GameProgress.GameMode levelType = GameProgress.GameMode.Original;
	public Vector3 playerIconOffset = Vector3.zero;

	protected Vector2 myPos;
	public bool completed = false;

	private void Awake()
	{
		// Subscribes in Awake and unsubscribes in OnDestroy, so a destroyed room never receives
		// screen changes.
		CameraFollow.ScreenChange += OnScreenChange;

		myPos = new Vector2(transform.position.x, transform.position.y);
		enemies = new List<Damager>();
		bullets = new List<Bullets>();
		respawnObjects = new List<Respawnable>();
		collectibles = new List<Collectible>();
		respawns = new List<RespawnPoint>();
	}

	private void Start()
	{
		if (completedIcon != null)
		{
			if (hasCompletedIcon)
			{
				completedIcon = Instantiate(completedIcon);

				if(levelType == GameProgress.GameMode.Neo)
					completedIcon.transform.SetParent(GUIManager.Instance.completedIconsContainerNeo.transform);
				else if (levelType == GameProgress.GameMode.Morpheus)
					completedIcon.transform.SetParent(GUIManager.Instance.completedIconsContainerMorpheus.transform);
				else
					completedIcon.transform.SetParent(GUIManager.Instance.completedIconsContainer.transform);
				
				// Places the completed icon on the room's minimap cell with a fixed offset of 4
				// right and 3 down.
				completedIcon.GetComponent<Image>().rectTransform.position = minimapCellFog.GetComponent<Image>().rectTransform.position + new Vector3(4f, -3f, 0f);
				completedIcon.SetActive(false);
			}

			StartCoroutine(DelayedUpdateGUIIcons());
		}
		else
		{
			Debug.LogWarning("Missing completed icon from level screen: " + name);
			hasCompletedIcon = false;
		}

		GameProgress.Instance.RegisterLevelScreen(this);
	}

	/// <summary>
	/// The Register methods skip duplicates, so an object registering twice is still reset only
	/// once.
	/// </summary>
	public void RegisterEnemy(Damager enemy)
	{
		if (!enemies.Contains(enemy))
		{
			enemies.Add(enemy);
		}
	}

	public void RegisterBulletsCollectible(Bullets bulletsCollectible)
	{
		if (!bullets.Contains(bulletsCollectible))
		{
			bullets.Add(bulletsCollectible);
		}
	}

	public void RegisterRespawnable(Respawnable respawnableObj)
	{
		if (!respawnObjects.Contains(respawnableObj))
		{
			respawnObjects.Add(respawnableObj);
		}
	}

	public void RegisterCollectible(Collectible collectible)
	{
		if (!collectibles.Contains(collectible))
		{
			collectibles.Add(collectible);
		}
	}

	public void RegisterRespawn(RespawnPoint respawn)
	{
		if (!respawns.Contains(respawn))
		{
			respawns.Add(respawn);
		}
	}

	protected void OnScreenChange(Vector2 oldPos, Vector2 newPos)
	{

		// A room counts as the old or new screen only if its position is within about 0.32 units
		// of it (squared distance under 0.1).
		if ((myPos - oldPos).SqrMagnitude() < 0.1f)
		{
			OnLeaveScreen(oldPos);
		}

		if ((myPos - newPos).SqrMagnitude() < 0.1f)
		{
			OnEnterScreen();
		}

	}

	private void OnEnterScreen()
	{
		visited = true;
		GameProgress.Instance.VisitLevelScreen(this);

		if (minimapCellFog != null)
		{
			minimapCellFog.SetActive(false);
		}

		foreach (Respawnable respawnableObj in respawnObjects)
		{
			respawnableObj.OnLevelScreenEnter();
		}

		UpdateGUIIcons(true);

		MusicManager.Instance.currentTags = musicTags;

		if (forceFadeOutMusic)
		{
			MusicManager.Instance.ForceFadeOutSong();
		}

		ActivateRespawns(true);
	}

	/// <summary>
	/// A room is complete when its fog cell is hidden and every collectible is collected, except
	/// Bullets pickups, which respawn. Extra collectibles must also be collected. Once complete,
	/// the room is counted only once for its game mode.
	/// </summary>
	public void UpdateGUIIcons(bool updatePlayerIcon = false)
	{
		if (updatePlayerIcon)
		{
			GUIManager.Instance.playerIcon.GetComponent<Image>().rectTransform.position = minimapCellFog.GetComponent<Image>().rectTransform.position + playerIconOffset;
		}

		if (chest != null)
		{
			if (chestIcon != null)
			{
				chestIcon.SetActive(!chest.collected);

				if (updatePlayerIcon && !chest.collected && chestIcon.transform.parent.gameObject.activeSelf)
				{
					// When a visible, uncollected chest icon shares the cell, the player icon
					// moves 3 units left so the two do not overlap.
					GUIManager.Instance.playerIcon.GetComponent<Image>().rectTransform.position = GUIManager.Instance.playerIcon.GetComponent<Image>().rectTransform.position + new Vector3(-3f, 0f, 0f);
				}
			}
		}
		
		if (!completed)
		{
			bool completedRoom = !minimapCellFog.activeSelf;

			foreach (Collectible collectible in collectibles)
			{
				if (!collectible.collected && collectible.GetType() != typeof(Bullets))
				{
					completedRoom = false;
					break;
				}
			}

			foreach (Collectible collectible in extraCollectibles)
			{
				if (!collectible.collected)
				{
					completedRoom = false;
					break;
				}
			}

			if (hasCompletedIcon)
				completedIcon.SetActive(completedRoom);
			
			if (completedRoom)
			{
				if (!completed)
				{
					completed = true;
					GameProgress.Instance.currentRooms[(int)levelType]++;
				}

				GameProgress.Instance.CheckAllMapChecked();
			}
		}
	}

	/// <summary>
	/// Waits four frames and then until the save has loaded, so the icons reflect loaded
	/// collectible state.
	/// </summary>
	private IEnumerator DelayedUpdateGUIIcons()
	{
		for (int i = 0; i < 4; i++)
		{
			yield return null;
		}

		while (!GameProgress.Instance.gameLoaded)
		{
			yield return null;
		}
		
		UpdateGUIIcons();
	}

	/// <summary>
	/// On leaving, enemies and ammo pickups respawn so the room is fresh on the next visit.
	/// </summary>
	private void OnLeaveScreen(Vector2 oldPos)
	{
		foreach (Damager enemy in enemies)
		{
			enemy.Respawn();
		}

		foreach (Bullets bulletsCollectible in bullets)
		{
			bulletsCollectible.Respawn();
		}

		foreach (Respawnable respawnableObj in respawnObjects)
		{
			respawnableObj.OnLevelScreenExit();
		}

		ActivateRespawns(false);
	}

	public void ActivateRespawns(bool activate)
	{
		foreach (RespawnPoint respawn in respawns)
		{
			respawn.gameObject.SetActive(activate);
		}
	}

	private void OnDestroy()
	{
		CameraFollow.ScreenChange -= OnScreenChange;
	}

	#region Id

	private void OnValidate()
	{
		GenerateId();
	}

	private void Reset()
	{
		GenerateId();
	}

	/// <summary>
	/// Picks the lowest id not used by any room. This room's id is set to -1 first so it does not
	/// block its own id. Example: with ids 0, 1 and 3 in use, it picks 2. A locked id is never
	/// changed.
	/// </summary>
	private void GenerateId()
	{
		if (lockedId)
			return;

		levelId = -1;

		LevelScreen[] levels = FindObjectsOfType<LevelScreen>();
		int i = 0;

		while (levelId == -1)
		{
			bool idFound = false;

			foreach (LevelScreen level in levels)
			{
				if (i == level.levelId)
				{
					idFound = true;
					break;
				}
			}

			if (!idFound)
			{
				levelId = i;
				break;
			}

			i++;
		}
	}

	#endregion

	#region Save

	public void Save(BinaryWriter writer)
	{
		writer.Write(levelId);
		writer.Write(visited);
	}

	/// <summary>
	/// Reads only the visited flag, so the reader must already be past the id that Save wrote
	/// before it.
	/// </summary>
	public void Load(BinaryReader reader)
	{
		if ((int)levelType != GameProgress.noLoadOnReset)
		{
			visited = reader.ReadBoolean();
		}
		else
		{
			// The flag is still read and thrown away, so the following rooms' data stays aligned.
			reader.ReadBoolean();
		}

		if (visited)
		{
			if (minimapCellFog != null)
			{
				minimapCellFog.SetActive(false);
			}

			GameProgress.Instance.VisitLevelScreen(this, false);
		}
	}

	#endregion
}
