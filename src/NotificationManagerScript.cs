/*
 * Shows one unlock or tutorial notification at a time and waits for a skip input before hiding it.
 * ExecuteShowNotification starts a queuing coroutine per request; each one adds its entry to
 * _notificationQueue, waits until nothing is showing, then fills the panel for the queue head and
 * starts ShowNotification. ShowNotification holds _isShowingNotification while it waits for Return
 * or pad A, then hides the panel, fires OnNotificationHidden and gives UI navigation and reloading
 * back. The collect tutorials chain through that callback, with _enabledInputCheck keeping the
 * panel open between them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class NotificationManagerScript : MonoBehaviour
{
	/// <summary>
	/// Each value picks an animator trigger and, for scene and ship unlocks, the text shown; the
	/// switch in AddNotificationToQueue has a case for every value.
	/// </summary>
	public enum Notification_Name
	{
		SOLO_SURVIVAL_NORMAL,
		SOLO_SURVIVAL_HARD,
		SOLO_SURVIVAL_NEXUS,
		SOLO_COLLECT_NORMAL,
		SOLO_COLLECT_HARD,
		SOLO_COLLECT_NEXUS,
		SOLO_LIFE_COUNT_NORMAL,
		SOLO_LIFE_COUNT_HARD,
		SOLO_LIFE_COUNT_NEXUS,
		
		COOP_SURVIVAL_NORMAL,
		COOP_SURVIVAL_HARD,
		COOP_SURVIVAL_NEXUS,
		COOP_COLLECT_NORMAL,
		COOP_COLLECT_HARD,
		COOP_COLLECT_NEXUS,
		COOP_LIFE_COUNT_NORMAL,
		COOP_LIFE_COUNT_HARD,
		COOP_LIFE_COUNT_NEXUS,
		
		PHANTOM,
		BUSHIN,
		STRYDE,
		ARK,
		
		LIFECOUNT_TUTORIAL,
		COLLECT_TUTORIAL1,
		COLLECT_TUTORIAL2,
		MODS,
		KONAMI_CODE
	}
	
	[SerializeField] Text _sceneUnlockedNotificationText;
	[SerializeField] Text _shipUnlockedNotificationText;
	
	[SerializeField] Animator _notificationPanelAnimator;
	
	[SerializeField] Image _shipUnlockImage;
	/// <summary>
	/// Indexed directly by the ship cases, so it needs at least four sprites, ordered Phantom,
	/// Stryde, Bushin, Ark, which is not the order of those names in Notification_Name.
	/// </summary>
	[SerializeField] List<Sprite> _shipUnlockSpriteList;
	
	/// <summary>
	/// Pending notifications; index 0 is shown next and is removed once its ShowNotification has
	/// started.
	/// </summary>
	List<Notification_Name> _notificationQueue;
	
	bool _canSkip;
	/// <summary>
	/// Set true when a notification finishes hiding; LaunchCollectTutorial2 sets it false so the
	/// final restore step in ShowNotification is skipped while the next tutorial takes over.
	/// </summary>
	bool _enabledInputCheck;
	
	GameManagerScript _gameManager;
	/// <summary>
	/// True from the start of ShowNotification until its hide wait ends; queued requests wait on
	/// it.
	/// </summary>
	bool _isShowingNotification;

	public GameManagerScript GameManager { get { return _gameManager; } set { _gameManager = value; } }
	
	public delegate void NotificationDelegate();
	/// <summary>
	/// Cleared before each notification is shown, so only handlers attached for the current
	/// notification run when it hides.
	/// </summary>
	public NotificationDelegate OnNotificationHidden;
	
	//Reference to the Xbox 360 Controller Manager script.
	Xbox360ControllerManagerScript _XCM;
	
	void Awake()
	{
		_XCM = Xbox360ControllerManagerScript.Instance;
		
		_isShowingNotification = false;
		
		_notificationQueue = new List<Notification_Name>();
	}
	
	/// <summary>
	/// Started by name with an argument so the queuing can wait across frames without blocking the
	/// caller.
	/// </summary>
	public void ExecuteShowNotification(Notification_Name TargetNotification)
	{
		StartCoroutine("AddNotificationToQueue", TargetNotification);
	}
	
	IEnumerator AddNotificationToQueue(Notification_Name TargetNotification)
	{
		// The second collect tutorial goes to the head, so it follows the first one before any other
		// queued notification.
		if (TargetNotification == Notification_Name.COLLECT_TUTORIAL2)
			_notificationQueue.Insert(0, TargetNotification);
		else
			_notificationQueue.Add(TargetNotification);
		
		// When nothing is showing, this passes at once, so the first request is displayed in the
		// same frame it is made.
		while (_isShowingNotification == true && _notificationQueue.Count > 0)
			yield return null;
		
		// Each waiting request shows whatever is at the head, not necessarily its own entry; if
		// other requests have already emptied the queue, it does nothing.
		if (_notificationQueue.Count > 0)
		{
			OnNotificationHidden = null;
			
			// Stops any ShowNotification coroutine still running before a new one is started.
			StopCoroutine("ShowNotification");
			_gameManager.SoundManager.PlayShowNotification();
			
			// Reloading and UI navigation stay off until ShowNotification restores them after the
			// panel hides.
			_gameManager.CanReload = false;
			_gameManager.InterfaceManager.StopCheckingNavigationInputs();
			
			_notificationPanelAnimator.gameObject.SetActive(true);
			_notificationPanelAnimator.SetTrigger("ShowBackground");
			
			switch (_notificationQueue[0])
			{
				// -------------------- SCENES UNLOCKED NOTIFICATIONS. --------------------
				
				//Solo Survival.
				case Notification_Name.SOLO_SURVIVAL_NORMAL:
					// Builds rich text, e.g. "<b>NORMAL DIFFICULTY</b>  IS  NOW UNLOCKED IN
					// <b>SOLO  SURVIVAL</b>.", which shows as bold where the Text has rich text
					// enabled.
					_sceneUnlockedNotificationText.text = "<b>" + "NORMAL DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "SOLO" + "  " + "SURVIVAL" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				case Notification_Name.SOLO_SURVIVAL_HARD:
					_sceneUnlockedNotificationText.text = "<b>" + "HARD DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "SOLO" + "  " + "SURVIVAL" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				case Notification_Name.SOLO_SURVIVAL_NEXUS:
					_sceneUnlockedNotificationText.text = "<b>" + "NEXUS DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "SOLO" + "  " + "SURVIVAL" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				//Solo Collect.
				case Notification_Name.SOLO_COLLECT_NORMAL:
					_sceneUnlockedNotificationText.text = "<b>" + "NORMAL DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "SOLO" + "  " + "COLLECT" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				case Notification_Name.SOLO_COLLECT_HARD:
					_sceneUnlockedNotificationText.text = "<b>" + "HARD DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "SOLO" + "  " + "COLLECT" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				case Notification_Name.SOLO_COLLECT_NEXUS:
					_sceneUnlockedNotificationText.text = "<b>" + "NEXUS DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "SOLO" + "  " + "COLLECT" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				//Solo Life Count.
				case Notification_Name.SOLO_LIFE_COUNT_NORMAL:
					_sceneUnlockedNotificationText.text = "<b>" + "NORMAL DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "SOLO" + "  " + "LIFE COUNT" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				case Notification_Name.SOLO_LIFE_COUNT_HARD:
					_sceneUnlockedNotificationText.text = "<b>" + "HARD DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "SOLO" + "  " + "LIFE COUNT" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				case Notification_Name.SOLO_LIFE_COUNT_NEXUS:
					_sceneUnlockedNotificationText.text = "<b>" + "NEXUS DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "SOLO" + "  " + "LIFE COUNT" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				
				//Coop Survival.
				case Notification_Name.COOP_SURVIVAL_NORMAL:
					_sceneUnlockedNotificationText.text = "<b>" + "NORMAL DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "COOP" + "  " + "SURVIVAL" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				case Notification_Name.COOP_SURVIVAL_HARD:
					_sceneUnlockedNotificationText.text = "<b>" + "HARD DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "COOP" + "  " + "SURVIVAL" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				case Notification_Name.COOP_SURVIVAL_NEXUS:
					_sceneUnlockedNotificationText.text = "<b>" + "NEXUS DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "COOP" + "  " + "SURVIVAL" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				//Coop Collect.
				case Notification_Name.COOP_COLLECT_NORMAL:
					_sceneUnlockedNotificationText.text = "<b>" + "NORMAL DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "COOP" + "  " + "COLLECT" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				case Notification_Name.COOP_COLLECT_HARD:
					_sceneUnlockedNotificationText.text = "<b>" + "HARD DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "COOP" + "  " + "COLLECT" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				case Notification_Name.COOP_COLLECT_NEXUS:
					_sceneUnlockedNotificationText.text = "<b>" + "NEXUS DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "COOP" + "  " + "COLLECT" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				//Coop Life Count.
				case Notification_Name.COOP_LIFE_COUNT_NORMAL:
					_sceneUnlockedNotificationText.text = "<b>" + "NORMAL DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "COOP" + "  " + "LIFE COUNT" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				case Notification_Name.COOP_LIFE_COUNT_HARD:
					_sceneUnlockedNotificationText.text = "<b>" + "HARD DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "COOP" + "  " + "LIFE COUNT" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				case Notification_Name.COOP_LIFE_COUNT_NEXUS:
					_sceneUnlockedNotificationText.text = "<b>" + "NEXUS DIFFICULTY" + "</b> " + " IS " + " NOW UNLOCKED IN " + " <b>"
														+ "COOP" + "  " + "LIFE COUNT" + "</b>" + ".";
					_notificationPanelAnimator.SetTrigger("ShowSceneUnlockNotification");
				break;
				
				// -------------------- SHIP UNLOCKED NOTIFICATIONS. --------------------
				
				case Notification_Name.PHANTOM:
					_shipUnlockedNotificationText.text = "THE " + "<b>" + "PHANTOM" + "</b>" + " IS " + " NOW AVAILABLE" + ".";
					_shipUnlockImage.sprite = _shipUnlockSpriteList[0];
					_notificationPanelAnimator.SetTrigger("ShowShipUnlockNotification");
				break;
				
				case Notification_Name.STRYDE:
					_shipUnlockedNotificationText.text = "THE " + "<b>" + "STRYDE" + "</b>" + " IS " + " NOW AVAILABLE" + ".";
					_shipUnlockImage.sprite = _shipUnlockSpriteList[1];
					_notificationPanelAnimator.SetTrigger("ShowShipUnlockNotification");
				break;
				
				case Notification_Name.BUSHIN:
					_shipUnlockedNotificationText.text = "THE " + "<b>" + "BUSHIN" + "</b>" + " IS " + " NOW AVAILABLE" + ".";
					_shipUnlockImage.sprite = _shipUnlockSpriteList[2];
					_notificationPanelAnimator.SetTrigger("ShowShipUnlockNotification");
				break;
				
				case Notification_Name.ARK:
					_shipUnlockedNotificationText.text = "THE " + "<b>" + "ARK" + "</b>" + " IS " + " NOW AVAILABLE" + ".";
					_shipUnlockImage.sprite = _shipUnlockSpriteList[3];
					_notificationPanelAnimator.SetTrigger("ShowShipUnlockNotification");
				break;
				
				// -------------------- TUTORIALS NOTIFICATIONS --------------------
				
				case Notification_Name.LIFECOUNT_TUTORIAL:
					_notificationPanelAnimator.SetTrigger("ShowLifeCountTutorialNotification");
				break;
				
				case Notification_Name.COLLECT_TUTORIAL1:
					_notificationPanelAnimator.SetTrigger("ShowCollectTutorial1Notification");
					// The second tutorial is queued only when this one is hidden, through
					// OnNotificationHidden.
					OnNotificationHidden += LaunchCollectTutorial2;
				break;
				
				case Notification_Name.COLLECT_TUTORIAL2:
					_notificationPanelAnimator.SetTrigger("ShowCollectTutorial2Notification");
				break;
				
				case Notification_Name.MODS:
					_notificationPanelAnimator.SetTrigger("ShowModsTutorialNotification");
				break;
				
				case Notification_Name.KONAMI_CODE:
					_notificationPanelAnimator.SetTrigger("ShowKonamiCodeNotification");
				break;
			}
			
			// ShowNotification runs up to its first yield here, setting _isShowingNotification
			// before the head is removed, so waiting requests keep waiting.
			StartCoroutine("ShowNotification", _notificationQueue[0]);
			_notificationQueue.RemoveAt(0);
		}
	}
	
	/// <summary>
	/// Waits for a skip, hides the panel, notifies listeners, then restores input and reloading
	/// unless a chained notification has taken over.
	/// </summary>
	IEnumerator ShowNotification(Notification_Name TargetNotification)
	{
		_isShowingNotification = true;
		
		// Waiting one frame keeps a Return or A press from the frame the notification appeared
		// from counting as an immediate skip.
		yield return 0;
		_canSkip = false;
		
		// Polled once per frame; navigation input is switched off again each time the interface
		// starts waiting for UI input, so menus can't react under the panel.
		while (_canSkip == false)
		{
			if (_gameManager.InterfaceManager.IsWaitingForUIInput == true)
				_gameManager.InterfaceManager.StopCheckingNavigationInputs();
				
			if (Input.GetKeyDown(KeyCode.Return))
			{
				_canSkip = true;
				break;
			}
		
			if (_XCM.GamePadOne != null)
			{
				if (_XCM.GamePadOne.ButtonA.Pressed() == true)
				{
					_canSkip = true;
					break;
				}
			}
			else
			{
				// The second pad is only read when no first pad is present.
				if (_XCM.GamePadTwo != null)
				{
					if (_XCM.GamePadTwo.ButtonA.Pressed() == true)
					{
						_canSkip = true;
						break;
					}
				}
			}
			
			yield return null;
		}
		
		_gameManager.SoundManager.PlayValidation();

		_notificationPanelAnimator.SetTrigger("HideNotification");
		
		// Gives the hide animation eight frames before listeners run and input returns.
		yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(8));
		
		_enabledInputCheck = true;
		
		_isShowingNotification = false;
		
		// LaunchCollectTutorial2 may run here, queuing the next tutorial at the queue head and
		// clearing _enabledInputCheck.
		if (OnNotificationHidden != null)
			OnNotificationHidden();
		
		yield return null;
		
		// The extra frame above lets a chained notification clear the flag first; when it does,
		// the panel stays active, navigation stays off and reloading stays disabled.
		if (_enabledInputCheck == true)
		{
			_gameManager.InterfaceManager.StartCheckingNavigationInputs();
		
			_notificationPanelAnimator.gameObject.SetActive(false);
			
			_gameManager.CanReload = true;
		}
	}
	
	/// <summary>
	/// Inserts COLLECT_TUTORIAL2 at the queue head and blocks the restore step of the notification
	/// that just hid.
	/// </summary>
	void LaunchCollectTutorial2()
	{
		ExecuteShowNotification(Notification_Name.COLLECT_TUTORIAL2);
		_enabledInputCheck = false;
	}
}
