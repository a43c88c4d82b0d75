using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets each of the eighteen mode and difficulty entries to its locked or unlocked look when the
/// menu loads, and again each time the scene locks are saved while it is enabled.
/// </summary>
[System.Serializable]
public class ScenesLockManagerScript : MonoBehaviour {
	//GAMEPLAY SECTION
	//SOLO

	//SURVIVAL
	[SerializeField]
	private Animator _soloSurvivalNormalAnimator; //Animator for solo survival normal
	[SerializeField]
	private Animator _soloSurvivalHardAnimator; //Animator for solo survival hard
	[SerializeField]
	private Animator _soloSurvivalNexusAnimator; //Animator for solo survival nexus

	[SerializeField]
	private Button _soloSurvivalNormalButton; //Button for solo survival normal
	[SerializeField]
	private Button _soloSurvivalHardButton; //Button for solo survival hard
	[SerializeField]
	private Button _soloSurvivalNexusButton; //Button for solo survival nexus

	[SerializeField]
	private GameObject _soloSurvivalNormalLockImage; //LockImage of lock for solo survival normal
	[SerializeField]
	private GameObject _soloSurvivalHardLockImage; //LockImage of lock for solo survival hard
	[SerializeField]
	private GameObject _soloSurvivalNexusLockImage; //LockImage of lock for solo survival nexus

	//COLLECT
	[SerializeField]
	private Animator _soloCollectNormalAnimator; //Animator for solo collect normal
	[SerializeField]
	private Animator _soloCollectHardAnimator; //Animator for solo collect hard
	[SerializeField]
	private Animator _soloCollectNexusAnimator; //Animator for solo collect nexus

	[SerializeField]
	private Button _soloCollectNormalButton; //Button for solo collect normal
	[SerializeField]
	private Button _soloCollectHardButton; //Button for solo collect hard
	[SerializeField]
	private Button _soloCollectNexusButton; //Button for solo collect nexus

	[SerializeField]
	private GameObject _soloCollectNormalLockImage; //LockImage of lock for solo collect normal
	[SerializeField]
	private GameObject _soloCollectHardLockImage; //LockImage of lock for solo collect hard
	[SerializeField]
	private GameObject _soloCollectNexusLockImage; //LockImage of lock for solo collect nexus

	//LIFECOUNT
	[SerializeField]
	private Animator _soloLifeCountNormalAnimator; //Animator for solo life count normal
	[SerializeField]
	private Animator _soloLifeCountHardAnimator; //Animator for solo life count hard
	[SerializeField]
	private Animator _soloLifeCountNexusAnimator; //Animator for solo life count nexus

	[SerializeField]
	private Button _soloLifeCountNormalButton; //Button for solo life count normal
	[SerializeField]
	private Button _soloLifeCountHardButton; //Button for solo life count hard
	[SerializeField]
	private Button _soloLifeCountNexusButton; //Button for solo life count nexus

	[SerializeField]
	private GameObject _soloLifeCountNormalLockImage; //LockImage of lock for solo life count normal
	[SerializeField]
	private GameObject _soloLifeCountHardLockImage; //LockImage of lock for solo life count hard
	[SerializeField]
	private GameObject _soloLifeCountNexusLockImage; //LockImage of lock for solo life count nexus

	//COOP

	//SURVIVAL
	[SerializeField]
	private Animator _coopSurvivalNormalAnimator; //Animator for coop survival normal
	[SerializeField]
	private Animator _coopSurvivalHardAnimator; //Animator for coop survival hard
	[SerializeField]
	private Animator _coopSurvivalNexusAnimator; //Animator for coop survival nexus

	[SerializeField]
	private Button _coopSurvivalNormalButton; //Button for coop survival normal
	[SerializeField]
	private Button _coopSurvivalHardButton; //Button for coop survival hard
	[SerializeField]
	private Button _coopSurvivalNexusButton; //Button for coop survival nexus

	[SerializeField]
	private GameObject _coopSurvivalNormalLockImage; //LockImage of lock for coop survival normal
	[SerializeField]
	private GameObject _coopSurvivalHardLockImage; //LockImage of lock for coop survival hard
	[SerializeField]
	private GameObject _coopSurvivalNexusLockImage; //LockImage of lock for coop survival nexus

	//COLLECT
	[SerializeField]
	private Animator _coopCollectNormalAnimator; //Animator for coop collect normal
	[SerializeField]
	private Animator _coopCollectHardAnimator; //Animator for coop collect hard
	[SerializeField]
	private Animator _coopCollectNexusAnimator; //Animator for coop collect nexus

	[SerializeField]
	private Button _coopCollectNormalButton; //Button for coop collect normal
	[SerializeField]
	private Button _coopCollectHardButton; //Button for coop collect hard
	[SerializeField]
	private Button _coopCollectNexusButton; //Button for coop collect nexus

	[SerializeField]
	private GameObject _coopCollectNormalLockImage; //LockImage of lock for coop collect normal
	[SerializeField]
	private GameObject _coopCollectHardLockImage; //LockImage of lock for coop collect hard
	[SerializeField]
	private GameObject _coopCollectNexusLockImage; //LockImage of lock for coop collect nexus

	//LIFECOUNT
	[SerializeField]
	private Animator _coopLifeCountNormalAnimator; //Animator for coop life count normal
	[SerializeField]
	private Animator _coopLifeCountHardAnimator; //Animator for coop life count hard
	[SerializeField]
	private Animator _coopLifeCountNexusAnimator; //Animator for coop life count nexus

	[SerializeField]
	private Button _coopLifeCountNormalButton; //Button for coop life count normal
	[SerializeField]
	private Button _coopLifeCountHardButton; //Button for coop life count hard
	[SerializeField]
	private Button _coopLifeCountNexusButton; //Button for coop life count nexus

	[SerializeField]
	private GameObject _coopLifeCountNormalLockImage; //LockImage of lock for coop life count normal
	[SerializeField]
	private GameObject _coopLifeCountHardLockImage; //LockImage of lock for coop life count hard
	[SerializeField]
	private GameObject _coopLifeCountNexusLockImage; //LockImage of lock for coop life count nexus

	/// <summary>
	/// These two controllers are shared by all eighteen entries, so replacing one changes every
	/// entry that uses it. Each entry's whole controller is swapped rather than a parameter being
	/// set, so both controllers must hold the states the buttons expect.
	/// </summary>
	[SerializeField]
	private RuntimeAnimatorController _unlockedAnimator;
	[SerializeField]
	private RuntimeAnimatorController _lockedAnimator;

	private GameManagerScript _gameManager; //Game manager

	/// <summary>
	/// OnEnable runs before any Start, so every entry has its controller and lock icon before the
	/// first frame is drawn. GameManagerScript.Instance must already exist when this runs, because
	/// it is read with no null check.
	/// </summary>
	void OnEnable()
	{
		// Re-reads the locks on every enable, since saves made while disabled are not received.
		_gameManager = GameManagerScript.Instance;
		CheckLocks();
		_gameManager.ProgressionManager.OnSceneLocksSaved += CheckLocks;
	}

	void OnDisable()
	{
		_gameManager.ProgressionManager.OnSceneLocksSaved -= CheckLocks;
	}

	/// <summary>
	/// The loaded flags are in ProgressionManagerScript's saved order: normal, hard and nexus of
	/// solo survival, collect and life count, then of coop survival, collect and life count.
	/// </summary>
	void CheckLocks()
	{
		//Getting locks values
		var _locksParams = _gameManager.ParametersManager.LoadSceneLocksParams();

		//SoloSurvivalNormal
		if(_soloSurvivalNormalAnimator != null)
		{
			//If solo survival normal is locked, change animator params
			if(_locksParams[0])
			{
				// A true flag means locked, and the locked controller always goes with a visible
				// lock icon. The lock image is used without its own null check, so whenever an
				// animator is assigned, its lock image must be assigned too.
				_soloSurvivalNormalAnimator.runtimeAnimatorController = _lockedAnimator;
				// Calling gameObject on a GameObject returns the object itself, so this toggles
				// the lock image's own object, children included.
				_soloSurvivalNormalLockImage.gameObject.SetActive(true);
			}
			else
			{
				// Both branches set the icon's active state, so an entry that has an animator
				// never keeps the state authored in the scene. An entry with no animator is
				// skipped entirely, and its lock image stays as the scene left it.
				_soloSurvivalNormalAnimator.runtimeAnimatorController = _unlockedAnimator;
				_soloSurvivalNormalLockImage.gameObject.SetActive(false);
			}
		}

		//SoloSurvivalHard
		if(_soloSurvivalHardAnimator != null)
		{
			//If solo survival hard is locked, change animator params
			if(_locksParams[1])
			{
				_soloSurvivalHardAnimator.runtimeAnimatorController = _lockedAnimator;
				_soloSurvivalHardLockImage.gameObject.SetActive(true);
			}
			else
			{
				_soloSurvivalHardAnimator.runtimeAnimatorController = _unlockedAnimator;
				_soloSurvivalHardLockImage.gameObject.SetActive(false);
			}
		}

		//SoloSurvivalNexus
		if(_soloSurvivalNexusAnimator != null)
		{
			//If solo survival nexus is locked, change animator params
			if(_locksParams[2])
			{
				_soloSurvivalNexusAnimator.runtimeAnimatorController = _lockedAnimator;
				_soloSurvivalNexusLockImage.gameObject.SetActive(true);
			}
			else
			{
				_soloSurvivalNexusAnimator.runtimeAnimatorController = _unlockedAnimator;
				_soloSurvivalNexusLockImage.gameObject.SetActive(false);
			}
		}

		//SoloCollectNormal
		if(_soloCollectNormalAnimator != null)
		{
			//If solo collect normal is locked, change animator params
			if(_locksParams[3])
			{
				_soloCollectNormalAnimator.runtimeAnimatorController = _lockedAnimator;
				_soloCollectNormalLockImage.gameObject.SetActive(true);
			}
			else
			{
				_soloCollectNormalAnimator.runtimeAnimatorController = _unlockedAnimator;
				_soloCollectNormalLockImage.gameObject.SetActive(false);
			}
		}

		//SoloCollectHard
		if(_soloCollectHardAnimator != null)
		{
			//If solo collect hard is locked, change animator params
			if(_locksParams[4])
			{
				_soloCollectHardAnimator.runtimeAnimatorController = _lockedAnimator;
				_soloCollectHardLockImage.gameObject.SetActive(true);
			}
			else
			{
				_soloCollectHardAnimator.runtimeAnimatorController = _unlockedAnimator;
				_soloCollectHardLockImage.gameObject.SetActive(false);
			}
		}

		//SoloCollectNexus
		if(_soloCollectNexusAnimator != null)
		{
			//If solo collect nexus is locked, change animator params
			if(_locksParams[5])
			{
				_soloCollectNexusAnimator.runtimeAnimatorController = _lockedAnimator;
				_soloCollectNexusLockImage.gameObject.SetActive(true);
			}
			else
			{
				_soloCollectNexusAnimator.runtimeAnimatorController = _unlockedAnimator;
				_soloCollectNexusLockImage.gameObject.SetActive(false);
			}
		}

		//SoloLifeCountNormal
		if(_soloLifeCountNormalAnimator != null)
		{
			//If solo lifecount normal is locked, change animator params
			if(_locksParams[6])
			{
				_soloLifeCountNormalAnimator.runtimeAnimatorController = _lockedAnimator;
				_soloLifeCountNormalLockImage.gameObject.SetActive(true);
			}
			else
			{
				_soloLifeCountNormalAnimator.runtimeAnimatorController = _unlockedAnimator;
				_soloLifeCountNormalLockImage.gameObject.SetActive(false);
			}
		}

		//SoloLifeCountHard
		if(_soloLifeCountHardAnimator != null)
		{
			//If solo lifecount hard is locked, change animator params
			if(_locksParams[7])
			{
				_soloLifeCountHardAnimator.runtimeAnimatorController = _lockedAnimator;
				_soloLifeCountHardLockImage.gameObject.SetActive(true);
			}
			else
			{
				_soloLifeCountHardAnimator.runtimeAnimatorController = _unlockedAnimator;
				_soloLifeCountHardLockImage.gameObject.SetActive(false);
			}
		}

		//SoloLifeCountNexus
		if(_soloLifeCountNexusAnimator != null)
		{
			//If solo lifecount nexus is locked, change animator params
			if(_locksParams[8])
			{
				_soloLifeCountNexusAnimator.runtimeAnimatorController = _lockedAnimator;
				_soloLifeCountNexusLockImage.gameObject.SetActive(true);
			}
			else
			{
				_soloLifeCountNexusAnimator.runtimeAnimatorController = _unlockedAnimator;
				_soloLifeCountNexusLockImage.gameObject.SetActive(false);
			}
		}

		//CoopSurvivalNormal
		if(_coopSurvivalNormalAnimator != null)
		{
			//If coop survival normal is locked, change animator params
			if(_locksParams[9])
			{
				_coopSurvivalNormalAnimator.runtimeAnimatorController = _lockedAnimator;
				_coopSurvivalNormalLockImage.gameObject.SetActive(true);
			}
			else
			{
				_coopSurvivalNormalAnimator.runtimeAnimatorController = _unlockedAnimator;
				_coopSurvivalNormalLockImage.gameObject.SetActive(false);
			}
		}

		//CoopSurvivalHard
		if(_coopSurvivalHardAnimator != null)
		{
			//If coop survival hard is locked, change animator params
			if(_locksParams[10])
			{
				_coopSurvivalHardAnimator.runtimeAnimatorController = _lockedAnimator;
				_coopSurvivalHardLockImage.gameObject.SetActive(true);
			}
			else
			{
				_coopSurvivalHardAnimator.runtimeAnimatorController = _unlockedAnimator;
				_coopSurvivalHardLockImage.gameObject.SetActive(false);
			}
		}

		//CoopSurvivalNexus
		if(_coopSurvivalNexusAnimator != null)
		{
			//If coop survival nexus is locked, change animator params
			if(_locksParams[11])
			{
				_coopSurvivalNexusAnimator.runtimeAnimatorController = _lockedAnimator;
				_coopSurvivalNexusLockImage.gameObject.SetActive(true);
			}
			else
			{
				_coopSurvivalNexusAnimator.runtimeAnimatorController = _unlockedAnimator;
				_coopSurvivalNexusLockImage.gameObject.SetActive(false);
			}
		}

		//CoopCollectNormal
		if(_coopCollectNormalAnimator != null)
		{
			//If coop collect normal is locked, change animator params
			if(_locksParams[12])
			{
				_coopCollectNormalAnimator.runtimeAnimatorController = _lockedAnimator;
				_coopCollectNormalLockImage.gameObject.SetActive(true);
			}
			else
			{
				_coopCollectNormalAnimator.runtimeAnimatorController = _unlockedAnimator;
				_coopCollectNormalLockImage.gameObject.SetActive(false);
			}
		}

		//CoopCollectHard
		if(_coopCollectHardAnimator != null)
		{
			//If coop collect hard is locked, change animator params
			if(_locksParams[13])
			{
				_coopCollectHardAnimator.runtimeAnimatorController = _lockedAnimator;
				_coopCollectHardLockImage.gameObject.SetActive(true);
			}
			else
			{
				_coopCollectHardAnimator.runtimeAnimatorController = _unlockedAnimator;
				_coopCollectHardLockImage.gameObject.SetActive(false);
			}
		}

		//CoopCollectNexus
		if(_coopCollectNexusAnimator != null)
		{
			//If coop collect nexus is locked, change animator params
			if(_locksParams[14])
			{
				_coopCollectNexusAnimator.runtimeAnimatorController = _lockedAnimator;
				_coopCollectNexusLockImage.gameObject.SetActive(true);
			}
			else
			{
				_coopCollectNexusAnimator.runtimeAnimatorController = _unlockedAnimator;
				_coopCollectNexusLockImage.gameObject.SetActive(false);
			}
		}

		//CoopLifeCountNormal
		if(_coopLifeCountNormalAnimator != null)
		{
			//If coop lifecount normal is locked, change animator params
			if(_locksParams[15])
			{
				_coopLifeCountNormalAnimator.runtimeAnimatorController = _lockedAnimator;
				_coopLifeCountNormalLockImage.gameObject.SetActive(true);
			}
			else
			{
				_coopLifeCountNormalAnimator.runtimeAnimatorController = _unlockedAnimator;
				_coopLifeCountNormalLockImage.gameObject.SetActive(false);
			}
		}

		//CoopLifeCountHard
		if(_coopLifeCountHardAnimator != null)
		{
			//If coop lifecount hard is locked, change animator params
			if(_locksParams[16])
			{
				_coopLifeCountHardAnimator.runtimeAnimatorController = _lockedAnimator;
				_coopLifeCountHardLockImage.gameObject.SetActive(true);
			}
			else
			{
				_coopLifeCountHardAnimator.runtimeAnimatorController = _unlockedAnimator;
				_coopLifeCountHardLockImage.gameObject.SetActive(false);
			}
		}

		//CoopLifeCountNexus
		if(_coopLifeCountNexusAnimator != null)
		{
			//If coop lifecount nexus is locked, change animator params
			if(_locksParams[17])
			{
				_coopLifeCountNexusAnimator.runtimeAnimatorController = _lockedAnimator;
				_coopLifeCountNexusLockImage.gameObject.SetActive(true);
			}
			else
			{
				_coopLifeCountNexusAnimator.runtimeAnimatorController = _unlockedAnimator;
				_coopLifeCountNexusLockImage.gameObject.SetActive(false);
			}
		}
	}
}
