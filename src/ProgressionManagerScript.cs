/*
 * Tracks which game scenes and ships are still locked, and stores both as Base64 strings of 0/1
 * bytes through SecurePlayerPrefs. Awake loads scene locks, then ship locks. Any missing or
 * malformed save is replaced by an all-locked default that is written straight back. After a run,
 * ApplySceneUnlock and ApplyShipUnlock compare the score against per-mode thresholds, clear one
 * flag, save, and show a notification through GameManager; all but the PHANTOM ship unlock then
 * raise OnSceneLocksSaved. Throughout, true means locked, and the tutorial checks at the end use
 * plain PlayerPrefs keys to show each tutorial once.
 */
using UnityEngine;
using System.Collections;

public class ProgressionManagerScript : MonoBehaviour 
{
	/// <summary>
	/// One flag per scene, true while the scene is locked. The field order here matches the array
	/// indices in SceneLocksToArray and ArrayToSceneLocks, which is the stored order. Adding or
	/// moving a field means changing both methods and the length check of 18 in LoadSceneLocksInfo.
	/// </summary>
	[System.Serializable]
	public struct SceneLocks
	{
		public bool SOLO_SURVIVAL_NORMAL;
		public bool SOLO_SURVIVAL_HARD;
		public bool SOLO_SURVIVAL_NEXUS;
		public bool SOLO_COLLECT_NORMAL;
		public bool SOLO_COLLECT_HARD;
		public bool SOLO_COLLECT_NEXUS;
		public bool SOLO_LIFE_COUNT_NORMAL;
		public bool SOLO_LIFE_COUNT_HARD;
		public bool SOLO_LIFE_COUNT_NEXUS;
		public bool COOP_SURVIVAL_NORMAL;
		public bool COOP_SURVIVAL_HARD;
		public bool COOP_SURVIVAL_NEXUS;
		public bool COOP_COLLECT_NORMAL;
		public bool COOP_COLLECT_HARD;
		public bool COOP_COLLECT_NEXUS;
		public bool COOP_LIFE_COUNT_NORMAL;
		public bool COOP_LIFE_COUNT_HARD;
		public bool COOP_LIFE_COUNT_NEXUS;
	};

	public delegate void ProgressionDelegate();

	/// <summary>
	/// Ship lock flags indexed by the ShipLocks enum, true while locked. Loading and initializing
	/// leave exactly 4 entries. ApplyShipUnlock reads index 3 (ARK), so a list set through
	/// ShipLocksInfoList needs at least 4 entries.
	/// </summary>
	private System.Collections.Generic.List<bool>	_shipLocksInfoList;
	/// <summary>
	/// Current scene lock flags as one struct value. It is replaced whole on load, initialize and
	/// unlock-all, and ApplySceneUnlock clears single fields.
	/// </summary>
	private SceneLocks _sceneLocksInfoList;

	/// <summary>
	/// Used only to reach NotificationManager when an unlock or tutorial fires, so it must be
	/// assigned before any of those calls.
	/// </summary>
	private GameManagerScript _gameManager;

	/// <summary>
	/// Raised after a scene unlock is saved, after UnlockAllScenes, and after the STRYDE, BUSHIN
	/// and ARK ship unlocks; PHANTOM and UnlockAllShips do not raise it. Every call site checks for
	/// null, so having no subscriber is fine.
	/// </summary>
	public ProgressionDelegate OnSceneLocksSaved;

	/// <summary>
	/// Replacing the list here does not persist it; the new contents are written only on the next
	/// SaveShipLocksInfo call.
	/// </summary>
	public System.Collections.Generic.List<bool> ShipLocksInfoList
	{
		get
		{
			return _shipLocksInfoList;
		}
		set
		{
			_shipLocksInfoList = value;
		}
	}

	public GameManagerScript GameManager
	{
		get
		{
			return _gameManager;
		}
		set 
		{
			_gameManager = value;			
		}
	}

	/// <summary>
	/// Both loads run here, so lock state is in memory before other scripts' Start methods query
	/// it; neither load touches GameManager.
	/// </summary>
	void Awake()
	{
		LoadSceneLocksInfo();
		LoadShipLocksInfo();
	}

	/// <summary>
	/// The values double as list indices: PHANTOM 0, STRYDE 1, BUSHIN 2, ARK 3, matching the 4
	/// entries the ship list holds.
	/// </summary>
	public enum ShipLocks { PHANTOM, STRYDE, BUSHIN, ARK};

	#region SceneLocks
	/// <summary>
	/// Returns the stored flag for the scene, so true means the scene is still locked.
	/// </summary>
	public bool CheckIfSceneIsLocked(GameplayManagerScript.Scene_Name Scene)
	{
		switch (Scene)
		{
			case GameplayManagerScript.Scene_Name.SOLO_SURVIVAL_NORMAL:
				return _sceneLocksInfoList.SOLO_SURVIVAL_NORMAL;
			case GameplayManagerScript.Scene_Name.SOLO_SURVIVAL_HARD:
				return _sceneLocksInfoList.SOLO_SURVIVAL_HARD;
			case GameplayManagerScript.Scene_Name.SOLO_SURVIVAL_NEXUS:
				return _sceneLocksInfoList.SOLO_SURVIVAL_NEXUS;
			case GameplayManagerScript.Scene_Name.SOLO_COLLECT_NORMAL:
				return _sceneLocksInfoList.SOLO_COLLECT_NORMAL;
			case GameplayManagerScript.Scene_Name.SOLO_COLLECT_HARD:
				return _sceneLocksInfoList.SOLO_COLLECT_HARD;
			case GameplayManagerScript.Scene_Name.SOLO_COLLECT_NEXUS:
				return _sceneLocksInfoList.SOLO_COLLECT_NEXUS;
			case GameplayManagerScript.Scene_Name.SOLO_LIFE_COUNT_NORMAL:
				return _sceneLocksInfoList.SOLO_LIFE_COUNT_NORMAL;
			case GameplayManagerScript.Scene_Name.SOLO_LIFE_COUNT_HARD:
				return _sceneLocksInfoList.SOLO_LIFE_COUNT_HARD;
			case GameplayManagerScript.Scene_Name.SOLO_LIFE_COUNT_NEXUS:
				return _sceneLocksInfoList.SOLO_LIFE_COUNT_NEXUS;
			case GameplayManagerScript.Scene_Name.COOP_SURVIVAL_NORMAL:
				return _sceneLocksInfoList.COOP_SURVIVAL_NORMAL;
			case GameplayManagerScript.Scene_Name.COOP_SURVIVAL_HARD:
				return _sceneLocksInfoList.COOP_SURVIVAL_HARD;
			case GameplayManagerScript.Scene_Name.COOP_SURVIVAL_NEXUS:
				return _sceneLocksInfoList.COOP_SURVIVAL_NEXUS;
			case GameplayManagerScript.Scene_Name.COOP_COLLECT_NORMAL:
				return _sceneLocksInfoList.COOP_COLLECT_NORMAL;
			case GameplayManagerScript.Scene_Name.COOP_COLLECT_HARD:
				return _sceneLocksInfoList.COOP_COLLECT_HARD;
			case GameplayManagerScript.Scene_Name.COOP_COLLECT_NEXUS:
				return _sceneLocksInfoList.COOP_COLLECT_NEXUS;
			case GameplayManagerScript.Scene_Name.COOP_LIFE_COUNT_NORMAL:
				return _sceneLocksInfoList.COOP_LIFE_COUNT_NORMAL;
			case GameplayManagerScript.Scene_Name.COOP_LIFE_COUNT_HARD:
				return _sceneLocksInfoList.COOP_LIFE_COUNT_HARD;
			case GameplayManagerScript.Scene_Name.COOP_LIFE_COUNT_NEXUS:
				return _sceneLocksInfoList.COOP_LIFE_COUNT_NEXUS;
		}
		// Any Scene_Name not listed above falls through to false, which callers read as unlocked.
		return false;
	}

	/// <summary>
	/// Writes all 18 flags, in SceneLocksToArray order, as one Base64 string under the SceneLocks
	/// key.
	/// </summary>
	public void SaveSceneLocksInfo()
	{
		if (!_sceneLocksInfoList.Equals(null))
		{	
			SecurePlayerPrefs.SetString("SceneLocks", EncodeFlags(SceneLocksToArray(_sceneLocksInfoList)), "password");
		}
		else
		{
			InitializeSceneLocksInfo();
		}
	}

	/// <summary>
	/// Resets every scene to locked and saves at once, so a missing or rejected save is overwritten
	/// by a valid 18-flag entry.
	/// </summary>
	public void InitializeSceneLocksInfo()
	{
		_sceneLocksInfoList = new SceneLocks
		{
			SOLO_SURVIVAL_NORMAL = true,
			SOLO_SURVIVAL_HARD = true,
			SOLO_SURVIVAL_NEXUS = true,
			SOLO_COLLECT_NORMAL = true, 
			SOLO_COLLECT_HARD = true,
			SOLO_COLLECT_NEXUS = true,
			SOLO_LIFE_COUNT_NORMAL = true,
			SOLO_LIFE_COUNT_HARD = true,
			SOLO_LIFE_COUNT_NEXUS = true,
			COOP_SURVIVAL_NORMAL = true,
			COOP_SURVIVAL_HARD = true,
			COOP_SURVIVAL_NEXUS = true, 
			COOP_COLLECT_NORMAL = true, 
			COOP_COLLECT_HARD = true, 
			COOP_COLLECT_NEXUS = true, 
			COOP_LIFE_COUNT_NORMAL = true, 
			COOP_LIFE_COUNT_HARD = true, 
			COOP_LIFE_COUNT_NEXUS = true
		};
		SaveSceneLocksInfo();
	}

	/// <summary>
	/// Restores the scene flags from storage. It falls back to InitializeSceneLocksInfo when the
	/// key is absent or the stored text cannot be used.
	/// </summary>
	public void LoadSceneLocksInfo()
	{
		string tempString = SecurePlayerPrefs.GetString("SceneLocks", "password");
		// An absent key comes back empty here and goes straight to the all-locked default.
		if (!string.IsNullOrEmpty(tempString)) 
		{
			// Text that is not Base64, or bytes above 1, give null.
			bool[] flags = DecodeFlags(tempString);

			// 18 is the SceneLocks field count. A decoded array of any other length, such as the 4
			// bytes of a ship entry, is rejected and replaced with all locked.
			if (flags != null && flags.Length == 18)
			{
				_sceneLocksInfoList = ArrayToSceneLocks(flags);
			}
			else
			{
				InitializeSceneLocksInfo();
			}
		}
		else
		{
			InitializeSceneLocksInfo();
		}
	}

	/// <summary>
	/// Checks one finished run against its scene's unlock threshold. Difficulty is one step behind
	/// the flag it clears: EASY clears the *_NORMAL flag, NORMAL the *_HARD flag and HARD the
	/// *_NEXUS flag. A flag that is already false is skipped, so each unlock, notification and
	/// event happens only once until the flags are reset.
	/// </summary>
	public void ApplySceneUnlock(GameplayManagerScript.Current_Game_Type Type, GameplayManagerScript.Current_Game_Mode Mode, GameplayManagerScript.Current_Game_Difficulty Difficulty, float Score)
	{
		if (Type == GameplayManagerScript.Current_Game_Type.SOLO)
		{
			if (Mode == GameplayManagerScript.Current_Game_Mode.SURVIVAL)
			{
				if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
				{
					if (_sceneLocksInfoList.SOLO_SURVIVAL_NORMAL)
					{
						// Solo survival needs 100 or more. The score is a float, so 99.9 fails and
						// 100 passes.
						if (Score >= 100)
						{
							// The flag is cleared and saved first, so the stored string already
							// holds the unlock when the notification and event handlers run.
							_sceneLocksInfoList.SOLO_SURVIVAL_NORMAL = false;
							SaveSceneLocksInfo();
							GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.SOLO_SURVIVAL_NORMAL);
							if (OnSceneLocksSaved != null)
							{
								OnSceneLocksSaved();
							}
						}
					}
				}
				else
					if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
				{
						if (_sceneLocksInfoList.SOLO_SURVIVAL_HARD)
						{
							if (Score >= 100)
							{
							_sceneLocksInfoList.SOLO_SURVIVAL_HARD = false;
								SaveSceneLocksInfo();
								GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.SOLO_SURVIVAL_HARD);
								if (OnSceneLocksSaved != null)
								{
								OnSceneLocksSaved();
								}
							}
						}
				}
				else
					if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
				{
						if (_sceneLocksInfoList.SOLO_SURVIVAL_NEXUS)
						{
							if (Score >= 100)
							{
							_sceneLocksInfoList.SOLO_SURVIVAL_NEXUS = false;
								SaveSceneLocksInfo();
								GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.SOLO_SURVIVAL_NEXUS);
								if (OnSceneLocksSaved != null)
								{
								OnSceneLocksSaved();
								}
							}
						}
				}
			}
			else
				if (Mode == GameplayManagerScript.Current_Game_Mode.COLLECT)
			{
				if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
				{
					if (_sceneLocksInfoList.SOLO_COLLECT_NORMAL)
					{
						// Solo collect needs 400 or more at every difficulty.
						if (Score >= 400)
						{
							_sceneLocksInfoList.SOLO_COLLECT_NORMAL = false;
							SaveSceneLocksInfo();
							GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.SOLO_COLLECT_NORMAL);
							if (OnSceneLocksSaved != null)
							{
								OnSceneLocksSaved();
							}
						}
					}
				}
				else
					if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
				{
						if (_sceneLocksInfoList.SOLO_COLLECT_HARD)
						{
							if (Score >= 400)
							{
							_sceneLocksInfoList.SOLO_COLLECT_HARD = false;
								SaveSceneLocksInfo();
								GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.SOLO_COLLECT_HARD);
								if (OnSceneLocksSaved != null)
								{
								OnSceneLocksSaved();
								}
							}
						}
				}
				else
					if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
				{
						if (_sceneLocksInfoList.SOLO_COLLECT_NEXUS)
						{
							if (Score >= 400)
							{
							_sceneLocksInfoList.SOLO_COLLECT_NEXUS = false;
								SaveSceneLocksInfo();
								GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.SOLO_COLLECT_NEXUS);
								if (OnSceneLocksSaved != null)
								{
								OnSceneLocksSaved();
								}
							}
						}
				}

			}

			// This is a separate if rather than an else branch, but Mode equals only one value, so
			// at most one mode block runs.
			if (Mode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
			{
				if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
				{
					if (_sceneLocksInfoList.SOLO_LIFE_COUNT_NORMAL)
					{
						// Solo life count needs 150 or more.
						if (Score >= 150)
						{
							_sceneLocksInfoList.SOLO_LIFE_COUNT_NORMAL = false;
							SaveSceneLocksInfo();
							GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.SOLO_LIFE_COUNT_NORMAL);
							if (OnSceneLocksSaved != null)
							{
								OnSceneLocksSaved();
							}
						}
					}
				}
				else
					if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
				{
						if (_sceneLocksInfoList.SOLO_LIFE_COUNT_HARD)
						{
							if (Score >= 150)
							{
								_sceneLocksInfoList.SOLO_LIFE_COUNT_HARD = false;
								SaveSceneLocksInfo();
								GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.SOLO_LIFE_COUNT_HARD);
								if (OnSceneLocksSaved != null)
								{
									OnSceneLocksSaved();
								}
							}
						}
				}
				else
					if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
				{
						if (_sceneLocksInfoList.SOLO_LIFE_COUNT_NEXUS)
						{
							if (Score >= 150)
							{
							_sceneLocksInfoList.SOLO_LIFE_COUNT_NEXUS = false;
								SaveSceneLocksInfo();
								GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.SOLO_LIFE_COUNT_NEXUS);
								if (OnSceneLocksSaved != null)
								{
								OnSceneLocksSaved();
								}
							}
						}
				}

			}
		}

		// The coop checks mirror the solo ones with their own lower thresholds: 90 for survival,
		// 200 for collect and 60 for life count.
		if (Type == GameplayManagerScript.Current_Game_Type.COOP)
		{
			if (Mode == GameplayManagerScript.Current_Game_Mode.SURVIVAL)
			{
				if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
				{
					if (_sceneLocksInfoList.COOP_SURVIVAL_NORMAL)
					{
						if (Score >= 90)
						{
							_sceneLocksInfoList.COOP_SURVIVAL_NORMAL = false;
							SaveSceneLocksInfo();
							GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.COOP_SURVIVAL_NORMAL);
							if (OnSceneLocksSaved != null)
							{
								OnSceneLocksSaved();
							}
						}
					}
				}
				else
					if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
				{
						if (_sceneLocksInfoList.COOP_SURVIVAL_HARD)
						{
							if (Score >= 90)
							{
							_sceneLocksInfoList.COOP_SURVIVAL_HARD = false;
								SaveSceneLocksInfo();
								GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.COOP_SURVIVAL_HARD);
								if (OnSceneLocksSaved != null)
								{
								OnSceneLocksSaved();
								}
							}
						}
				}
				else
					if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
				{
						if (_sceneLocksInfoList.COOP_SURVIVAL_NEXUS)
						{
							if (Score >= 90)
							{
							_sceneLocksInfoList.COOP_SURVIVAL_NEXUS = false;
								SaveSceneLocksInfo();
								GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.COOP_SURVIVAL_NEXUS);
								if (OnSceneLocksSaved != null)
								{
								OnSceneLocksSaved();
								}
							}
						}
				}
			}
			else
				if (Mode == GameplayManagerScript.Current_Game_Mode.COLLECT)
			{
				if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
				{
					if (_sceneLocksInfoList.COOP_COLLECT_NORMAL)
					{
						if (Score >= 200)
						{
							_sceneLocksInfoList.COOP_COLLECT_NORMAL = false;
							SaveSceneLocksInfo();
							GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.COOP_COLLECT_NORMAL);
							if (OnSceneLocksSaved != null)
							{
								OnSceneLocksSaved();
							}
						}
					}
				}
				else
					if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
				{
						if (_sceneLocksInfoList.COOP_COLLECT_HARD)
						{
							if (Score >= 200)
							{
							_sceneLocksInfoList.COOP_COLLECT_HARD = false;
								SaveSceneLocksInfo();
								GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.COOP_COLLECT_HARD);
								if (OnSceneLocksSaved != null)
								{
								OnSceneLocksSaved();
								}
							}
						}
				}
				else
					if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
				{
						if (_sceneLocksInfoList.COOP_COLLECT_NEXUS)
						{
							if (Score >= 200)
							{
							_sceneLocksInfoList.COOP_COLLECT_NEXUS = false;
								SaveSceneLocksInfo();
								GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.COOP_COLLECT_NEXUS);
								if (OnSceneLocksSaved != null)
								{
								OnSceneLocksSaved();
								}
							}
						}
				}

			}

			if (Mode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
			{
				if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
				{
					if (_sceneLocksInfoList.COOP_LIFE_COUNT_NORMAL)
					{
						// Coop life count has the lowest threshold, so a score of exactly 60
						// already unlocks.
						if (Score >= 60)
						{
							_sceneLocksInfoList.COOP_LIFE_COUNT_NORMAL = false;
							SaveSceneLocksInfo();
							GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.COOP_LIFE_COUNT_NORMAL);
							if (OnSceneLocksSaved != null)
							{
								OnSceneLocksSaved();
							}
						}
					}
				}
				else
					if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
				{
						if (_sceneLocksInfoList.COOP_LIFE_COUNT_HARD)
						{
							if (Score >= 60)
							{
							_sceneLocksInfoList.COOP_LIFE_COUNT_HARD = false;
								SaveSceneLocksInfo();
								GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.COOP_LIFE_COUNT_HARD);
								if (OnSceneLocksSaved != null)
								{
								OnSceneLocksSaved();
								}
							}
						}
				}
				else
					if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
				{
						if (_sceneLocksInfoList.COOP_LIFE_COUNT_NEXUS)
						{
							if (Score >= 60)
							{
							_sceneLocksInfoList.COOP_LIFE_COUNT_NEXUS = false;
								SaveSceneLocksInfo();
								GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.COOP_LIFE_COUNT_NEXUS);
								if (OnSceneLocksSaved != null)
								{
								OnSceneLocksSaved();
								}
							}
						}
				}

			}
		}
	}

	/// <summary>
	/// Marks every scene unlocked, saves, then raises OnSceneLocksSaved once.
	/// </summary>
	public void UnlockAllScenes()
	{
		// A default SceneLocks has every bool false, which here means unlocked.
		_sceneLocksInfoList = new SceneLocks();
		SaveSceneLocksInfo();
		if (OnSceneLocksSaved != null)
		{
			OnSceneLocksSaved();
		}
	}

	/// <summary>
	/// Flattens the struct in the fixed stored order: solo before coop, and NORMAL, HARD, NEXUS
	/// within each mode. Reordering this list would make earlier saves load into the wrong fields.
	/// </summary>
	private static bool[] SceneLocksToArray(SceneLocks locks)
	{
		return new bool[]
		{
			locks.SOLO_SURVIVAL_NORMAL,
			locks.SOLO_SURVIVAL_HARD,
			locks.SOLO_SURVIVAL_NEXUS,
			locks.SOLO_COLLECT_NORMAL,
			locks.SOLO_COLLECT_HARD,
			locks.SOLO_COLLECT_NEXUS,
			locks.SOLO_LIFE_COUNT_NORMAL,
			locks.SOLO_LIFE_COUNT_HARD,
			locks.SOLO_LIFE_COUNT_NEXUS,
			locks.COOP_SURVIVAL_NORMAL,
			locks.COOP_SURVIVAL_HARD,
			locks.COOP_SURVIVAL_NEXUS,
			locks.COOP_COLLECT_NORMAL,
			locks.COOP_COLLECT_HARD,
			locks.COOP_COLLECT_NEXUS,
			locks.COOP_LIFE_COUNT_NORMAL,
			locks.COOP_LIFE_COUNT_HARD,
			locks.COOP_LIFE_COUNT_NEXUS
		};
	}

	/// <summary>
	/// Inverse of SceneLocksToArray. It indexes 0 to 17 directly, so it relies on the caller having
	/// checked that the length is 18.
	/// </summary>
	private static SceneLocks ArrayToSceneLocks(bool[] flags)
	{
		return new SceneLocks
		{
			SOLO_SURVIVAL_NORMAL = flags[0],
			SOLO_SURVIVAL_HARD = flags[1],
			SOLO_SURVIVAL_NEXUS = flags[2],
			SOLO_COLLECT_NORMAL = flags[3],
			SOLO_COLLECT_HARD = flags[4],
			SOLO_COLLECT_NEXUS = flags[5],
			SOLO_LIFE_COUNT_NORMAL = flags[6],
			SOLO_LIFE_COUNT_HARD = flags[7],
			SOLO_LIFE_COUNT_NEXUS = flags[8],
			COOP_SURVIVAL_NORMAL = flags[9],
			COOP_SURVIVAL_HARD = flags[10],
			COOP_SURVIVAL_NEXUS = flags[11],
			COOP_COLLECT_NORMAL = flags[12],
			COOP_COLLECT_HARD = flags[13],
			COOP_COLLECT_NEXUS = flags[14],
			COOP_LIFE_COUNT_NORMAL = flags[15],
			COOP_LIFE_COUNT_HARD = flags[16],
			COOP_LIFE_COUNT_NEXUS = flags[17]
		};
	}

	#endregion

	/// <summary>
	/// Stores each flag as one byte, 1 for true and 0 for false, then Base64-encodes the bytes. For
	/// example, true, false, true, true gives bytes 1, 0, 1, 1 and the string AQABAQ==; 18 scene
	/// flags give 24 characters.
	/// </summary>
	private static string EncodeFlags(System.Collections.Generic.IList<bool> flags)
	{
		byte[] bytes = new byte[flags.Count];

		for (int i = 0; i < flags.Count; i++)
		{
			bytes[i] = (byte)(flags[i] ? 1 : 0);
		}
		return System.Convert.ToBase64String(bytes);
	}

	/// <summary>
	/// Inverse of EncodeFlags. Text that is not Base64, or any byte other than 0 or 1, rejects the
	/// whole string with null, and the callers then fall back to all locked.
	/// </summary>
	private static bool[] DecodeFlags(string encoded)
	{
		byte[] bytes;
		try
		{
			bytes = System.Convert.FromBase64String(encoded);
		}
		catch (System.FormatException)
		{
			return null;
		}
		// The result has one flag per byte. This method does not check the count; the two load
		// methods do.
		bool[] flags = new bool[bytes.Length];

		for (int i = 0; i < bytes.Length; i++)
		{
			if (bytes[i] > 1)
			{
				return null;
			}
			flags[i] = bytes[i] == 1;
		}
		return flags;
	}
	
	#region ShipLocks
	/// <summary>
	/// Writes the ship list as Base64 under ShipLocks. A null list is not written at all, which
	/// leaves any earlier stored value in place.
	/// </summary>
	public void SaveShipLocksInfo()
	{
		if (_shipLocksInfoList != null)
		{	
			SecurePlayerPrefs.SetString("ShipLocks", EncodeFlags(_shipLocksInfoList), "password");
		}
	}

	/// <summary>
	/// Builds 4 locked entries, one per ShipLocks value, and saves them.
	/// </summary>
	public void InitializeShipLocksInfo()
	{
		_shipLocksInfoList = new System.Collections.Generic.List<bool>();

		for (int i = 0; i < 4; i++)
		{
			_shipLocksInfoList.Add(true);
		}
		SaveShipLocksInfo();
	}

	/// <summary>
	/// Mirrors LoadSceneLocksInfo for ships: absent, undecodable or wrongly sized data is replaced
	/// with 4 locked entries and saved.
	/// </summary>
	public void LoadShipLocksInfo()
	{
		string tempString = SecurePlayerPrefs.GetString("ShipLocks", "password");
		if (!string.IsNullOrEmpty(tempString)) 
		{
			bool[] flags = DecodeFlags(tempString);
			// A rejected decode leaves the field null briefly; the count check below replaces it
			// before the method returns.
			_shipLocksInfoList = flags != null ? new System.Collections.Generic.List<bool>(flags) : null;

			// The count must be 4 so that every ShipLocks index used in ApplyShipUnlock is in
			// range.
			if (_shipLocksInfoList == null || _shipLocksInfoList.Count != 4)
			{
				InitializeShipLocksInfo();
			}
		}
		else
		{
			InitializeShipLocksInfo();
		}
	}

	/// <summary>
	/// Each ship has exactly one unlocking combination. PHANTOM needs solo survival on EASY with
	/// 150 or more, STRYDE solo collect on HARD above 700, ARK coop survival on NORMAL above 120,
	/// and BUSHIN coop collect on NORMAL above 700. Any other combination changes nothing.
	/// </summary>
	public void ApplyShipUnlock(GameplayManagerScript.Current_Game_Type Type, GameplayManagerScript.Current_Game_Mode Mode, GameplayManagerScript.Current_Game_Difficulty Difficulty, float Score)
	{
		if (Type == GameplayManagerScript.Current_Game_Type.SOLO)
		{
			if (Mode == GameplayManagerScript.Current_Game_Mode.SURVIVAL)
			{
				if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.EASY)
				{
					if (_shipLocksInfoList[(int)ShipLocks.PHANTOM])
					{
						// PHANTOM uses >=, so exactly 150 unlocks. It saves and notifies without
						// raising OnSceneLocksSaved.
						if (Score >= 150)
						{
							_shipLocksInfoList[(int)ShipLocks.PHANTOM] = false;
							SaveShipLocksInfo();
							GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.PHANTOM);
						}
					}
				}
			}
			else
				if (Mode == GameplayManagerScript.Current_Game_Mode.COLLECT)
			{
				if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.HARD)
				{
					if (_shipLocksInfoList[(int)ShipLocks.STRYDE])
					{
						// This comparison is strict: a score of exactly 700 does not unlock
						// STRYDE, but 700.5 does.
						if (Score > 700)
						{
							_shipLocksInfoList[(int)ShipLocks.STRYDE] = false;
							SaveShipLocksInfo();
							GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.STRYDE);
							if (OnSceneLocksSaved != null)
							{
								OnSceneLocksSaved();
							}
						}
					}
				}
			}
		}

		if (Type == GameplayManagerScript.Current_Game_Type.COOP)
		{
			if (Mode == GameplayManagerScript.Current_Game_Mode.SURVIVAL)
			{
				if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
				{
					if (_shipLocksInfoList[(int)ShipLocks.ARK])
					{
						// ARK needs more than 120, so 120 itself fails.
						if (Score > 120)
						{
							_shipLocksInfoList[(int)ShipLocks.ARK] = false;
							SaveShipLocksInfo();
							GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.ARK);
							if (OnSceneLocksSaved != null)
							{
								OnSceneLocksSaved();
							}
						}
					}
				}
			}
			else
				if (Mode == GameplayManagerScript.Current_Game_Mode.COLLECT)
			{
				if (Difficulty == GameplayManagerScript.Current_Game_Difficulty.NORMAL)
				{
					if (_shipLocksInfoList[(int)ShipLocks.BUSHIN])
					{
						if (Score > 700)
						{ 
							_shipLocksInfoList[(int)ShipLocks.BUSHIN] = false;
							SaveShipLocksInfo();
							GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.BUSHIN);
							if (OnSceneLocksSaved != null)
							{
								OnSceneLocksSaved();
							}
						}
					}
				}
			}
		}	
	}

	/// <summary>
	/// Replaces the list with 4 unlocked entries and saves them.
	/// </summary>
	public void UnlockAllShips()
	{
		_shipLocksInfoList = new System.Collections.Generic.List<bool>();
		
		for (int i = 0; i < 4; i++)
		{
			_shipLocksInfoList.Add(false);
		}

		SaveShipLocksInfo();
	}
	#endregion

	/// <summary>
	/// Shows the life-count tutorial only on the first call ever. The key's presence, not its
	/// value, marks it done, and the key is written right after the notification is requested.
	/// </summary>
	public void CheckLifeCountTutorial()
	{
		if (!PlayerPrefs.HasKey("HaveLaunchedLifeCountTutorial"))
		{
			GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.LIFECOUNT_TUTORIAL);
			PlayerPrefs.SetInt("HaveLaunchedLifeCountTutorial", 1);
		}
	}

	public void CheckCollectTutorial()
	{
		if (!PlayerPrefs.HasKey("HaveLaunchedCollectTutorial"))
		{
			// Same once-only pattern for the collect tutorial, under its own key so each tutorial
			// is tracked separately.
			GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.COLLECT_TUTORIAL1);
			PlayerPrefs.SetInt("HaveLaunchedCollectTutorial", 1);
		}
	}

	/// <summary>
	/// Same pattern for the mods notification; deleting its key from PlayerPrefs makes it show
	/// again.
	/// </summary>
	public void CheckModsTutorial()
	{
		if (!PlayerPrefs.HasKey("HaveLaunchedModsTutorial"))
		{
			GameManager.NotificationManager.ExecuteShowNotification(NotificationManagerScript.Notification_Name.MODS);
			PlayerPrefs.SetInt("HaveLaunchedModsTutorial", 1);
		}
	}
}
