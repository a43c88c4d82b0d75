/*
 * Connects the game to Steam leaderboards through Steamworks.NET, and pauses gameplay when the
 * Steam overlay opens. Each leaderboard operation runs as an asynchronous chain. A public method
 * rewires OnLeaderboardFound and OnLeaderboardNotFound, then calls FindLeaderboard with a name
 * built as Type_Mode_Difficulty. OnFindLeaderboard stores the handle and invokes the wired step,
 * which rewires the download or upload delegates and starts that call; its callback then
 * dispatches to those delegates. The chain's steps share the leaderboard handle, the request type,
 * the rank window and the downloaded lists, and the results go to the interface's HighscoreList.
 * Each launch clears the delegates with "= null", so starting a new chain replaces the handlers of
 * the one before it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SteamworksManagerScript : MonoBehaviour
{
	#region Steamworks Variables
	protected Steamworks.Callback<Steamworks.GameOverlayActivated_t> _gameOverlayActivated;
	protected Steamworks.Callback<Steamworks.PersonaStateChange_t> _personaStateChange;
	Steamworks.CallResult<Steamworks.LeaderboardFindResult_t> _steamLeaderboardFound;
	Steamworks.CallResult<Steamworks.LeaderboardScoreUploaded_t> _steamScoreUpload;
	Steamworks.CallResult<Steamworks.LeaderboardScoresDownloaded_t> _steamScoreDownload;
	/// <summary>
	/// Handle of the most recent asynchronous Steam call. Finds, downloads and uploads all share
	/// it, and each one passes it straight to its CallResult's Set.
	/// </summary>
	Steamworks.SteamAPICall_t _steamCall;
	
	public delegate void SteamworksDelegate();				// Delegate to handle this method
	public delegate void SteamworksDelegateBis(Steamworks.SteamLeaderboardEntries_t Entries);	// Delegate to handle this method

	/// <summary>
	/// Reassigned by every launch method, so it decides which second step runs once the find
	/// succeeds.
	/// </summary>
	public SteamworksDelegate OnLeaderboardFound;
	public SteamworksDelegate OnLeaderboardNotFound;
	
	public SteamworksDelegate OnScoreDownloadFailed;
	
	public SteamworksDelegate OnScoreUploadSucceed;
	public SteamworksDelegate OnScoreUploadFailed;

	public SteamworksDelegateBis OnScoreDownloadSucceed;
	#endregion
	
	//----------------------------------------------------
	
	#region Steamworks common variables
	private HighscoresListUIScript _linkedHighscoreUIList;	// Only used to access the next / prev arrows
	private GameManagerScript _gameManager;
	private bool _steamOverlayActivated;
	/// <summary>
	/// False while a request is in flight, and set true once a page of names has been handed to the
	/// UI. The paging methods refuse to move while it is false.
	/// </summary>
	private bool _canChangePage;									// Is used to check Steam (Download asynchronous connections) before dialing UI arrows
	/// <summary>
	/// Set true when the one-entry probe past the last shown rank fails, and false when that probe
	/// returns an entry.
	/// </summary>
	private bool _isNotLastScore;
	
	private Steamworks.SteamLeaderboard_t _currentLeaderboard;
	private List<HighScore> CurrentlyDownloadedHS;					// Used by DownLoadResult(). List with every score
	private Steamworks.ELeaderboardDataRequest _currentLeaderboardDataRequest;			// Set by prepared methods
	private int _leaderboardEntriesCount;							// Used by DownLoadResult()
	/// <summary>
	/// Highest rank of the window, 1-based and inclusive, sent with the Global request. For
	/// example, the second page is 11 to 20.
	/// </summary>
	private int _higherDisplayedRank;								// Used by DownLoadResult()
	private int _lowerDisplayedRank;								// Used by DownLoadResult()
	/// <summary>
	/// Buffer of 11 ints per entry. Index 0 holds the bonus/malus part and indices 1 to 10 hold the
	/// mod values, matching the layout UploadScore writes.
	/// </summary>
	private int[] _leaderboardEntriesDetails;						// Used by DownLoadResult() Hold reported data (Size determined by DownloadLeaderboardEntries() 5th parameter)
	/// <summary>
	/// Global ranks of the current page, in the same order as CurrentlyDownloadedHS. A count of 10
	/// means the page is full.
	/// </summary>
	private List<int> HSPositions;									// Used by DownLoadResult()
	private Steamworks.LeaderboardEntry_t[] _leaderboardEntriesList;// Used by DownLoadResult()
	/// <summary>
	/// Holds the score across the asynchronous find, because UploadScore runs later with no
	/// argument.
	/// </summary>
	private HighScore HighScoreToSave;								// Used by LaunchScoreUpdating()
	
	public bool SteamOverlayActivated
	{
		get
		{
			return _steamOverlayActivated;
		}
		
		set
		{
			_steamOverlayActivated = value;
		}
	}
	
	public bool CanChangePage
	{
		get
		{
			return _canChangePage;
		}
		
		set
		{
			_canChangePage = value;
		}
	}
	
	public HighscoresListUIScript LinkedHighscoreUIList
	{
		get
		{
			return _linkedHighscoreUIList;
		}
		
		set
		{
			_linkedHighscoreUIList = value;
		}
	}
	#endregion
	
	//----------------------------------------------------
	
	
	// Use this for initialization
	void Awake()
	{
		// GameManagerScript.Instance must already exist when this Awake runs.
		_gameManager = GameManagerScript.Instance;
		
		// Steam work is done only when the game manager has a Steamworks manager and SteamManager
		// reports it is initialized.
		if (_gameManager.SteamworksManager != null && SteamManager.Initialized)
		{
			PageChangeBooleansToFalse();
			Debug.Log(GetConnectedPlayerName() + "(ID = " + Steamworks.SteamUser.GetSteamID().m_SteamID + ") is connected !");
		
			// In gameplay scenes (not MENU or INTRO), a check is queued for the end of workshop
			// loading, so an overlay opened during loading can pause the run.
			if(_gameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.MENU && _gameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.INTRO)
			{
				
				_gameManager.WorkShopManager.OnLoadingFinished += CheckSteamOverlayOnRunLaunch;
			}
		}
	}
	
	void OnEnable()
	{
		// This relies on _gameManager, which Awake sets before OnEnable runs on the same object.
		// The launch methods call Set on these CallResults, so they only work if Steam was
		// initialized at enable time.
		if ((_gameManager.SteamworksManager != null) && SteamManager.Initialized)
		{
			// Initiate callback
			_gameOverlayActivated = Steamworks.Callback<Steamworks.GameOverlayActivated_t>.Create(OnGameOverlayActivated);
			_steamLeaderboardFound = Steamworks.CallResult<Steamworks.LeaderboardFindResult_t>.Create(OnFindLeaderboard);
			_steamScoreUpload = Steamworks.CallResult<Steamworks.LeaderboardScoreUploaded_t>.Create(OnUploadScore);
			_steamScoreDownload = Steamworks.CallResult<Steamworks.LeaderboardScoresDownloaded_t>.Create(OnDownloadScore);
		}
	}
	
	//----------------------------------------------------
	
	#region Callbacks
	//开始监测Overlay
	private void OnGameOverlayActivated(Steamworks.GameOverlayActivated_t pCallback)
	{
		// m_bActive is 1 when the overlay opens and 0 when it closes.
		if (pCallback.m_bActive == 1)
		{
			SteamOverlayActivated = true;
			Debug.Log("Steam Overlay has been activated");
			
			// Pauses only during gameplay, and only if the game is not already paused and pausing
			// is allowed.
			if(_gameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.MENU 
				&& _gameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.INTRO
				&& !_gameManager.GameplayManager.IsPaused
				&& _gameManager.GameplayManager.CanPause)
			{
				_gameManager.GameplayManager.Pause();
			}
			
		} else {
			SteamOverlayActivated = false;
			Debug.Log("Steam Overlay has been closed");
		}
	}
	
	private void CheckSteamOverlayOnRunLaunch()
	{
		// Covers an overlay that stayed open through loading, when the activation callback may not
		// have been able to pause.
		if(!_gameManager.GameplayManager.IsPaused && _gameManager.GameplayManager.CanPause && SteamOverlayActivated)
		{
			_gameManager.GameplayManager.Pause();
		}
	}
	
	// When leaderboard is found
	private void OnFindLeaderboard (Steamworks.LeaderboardFindResult_t pCallback, bool bIOFailure)
    {
		// A missing board and an I/O failure are treated the same, and both go to
		// OnLeaderboardNotFound.
		if (pCallback.m_bLeaderboardFound == 0 || bIOFailure)
		{
			Debug.Log("Leaderboard could not be found !");
			if(OnLeaderboardNotFound != null) OnLeaderboardNotFound();
		} else {
			// This handle is used by every later download, upload and entry-count query until the
			// next find.
			_currentLeaderboard = pCallback.m_hSteamLeaderboard;
			Debug.Log("Leaderboard found !");
			if(OnLeaderboardFound != null) OnLeaderboardFound();
		}
	}
	
	public void PageChangeBooleansToFalse()
	{
		_canChangePage = false;
	}
	
	// Download score based on leaderboard handle already found
	private void OnDownloadScore(Steamworks.LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
	{
		// The entry count is stored before the handlers run, because the Extract methods size
		// their arrays from it.
		if (!bIOFailure)
		{
			Debug.Log("Your score has been downloaded from Steam!");
			//Counts the numbers of names/entries (needed to know how many classements we will edit in the menu)
			
			_leaderboardEntriesCount =	pCallback.m_cEntryCount;
			
			// An empty download counts as a failure. In the player-only flow, this is how a player
			// with no score falls back to the top ten.
			if(_leaderboardEntriesCount > 0)
			{
				if(OnScoreDownloadSucceed != null) OnScoreDownloadSucceed(pCallback.m_hSteamLeaderboardEntries);
			} else {
				Debug.Log("No entries has been found!");
				if(OnScoreDownloadFailed != null) OnScoreDownloadFailed();
			}
			
		} else {
			if(OnScoreDownloadFailed != null) OnScoreDownloadFailed();
			Debug.Log("Your score could not be downloaded from Steam!");
		}
	}
	#endregion
	
	//----------------------------------------------------
	
	#region Downloads
	private void ExtractEntriesNameToHighscores()
	{
		//Extract names from each local player / score and correct string legnth
		if(CurrentlyDownloadedHS != null && _leaderboardEntriesList != null)
		{
			// Index i pairs each Steam entry with the HighScore built from it in the same order.
			for (int i = 0; i < _leaderboardEntriesList.Length; i++)
			{
				//--------------------------------//
				
				string FriendPersonaName = Steamworks.SteamFriends.GetFriendPersonaName(_leaderboardEntriesList[i].m_steamIDUser);
				
				// Names longer than 24 characters are cut to 21 and given "...". A 30-character
				// name becomes 24 characters, and a name of exactly 24 is kept as it is.
				if(FriendPersonaName.Length > 24)
				{
					FriendPersonaName = FriendPersonaName.Remove(21);
					FriendPersonaName = FriendPersonaName.Insert(FriendPersonaName.Length, "...");
				}
				
				CurrentlyDownloadedHS[i].UserName = FriendPersonaName;

			}
			
			// Paging is unlocked only after a complete page with names has been delivered.
			_canChangePage = true;
			
			_gameManager.InterfaceManager.HighscoreList.DownloadResultRecieved(CurrentlyDownloadedHS, HSPositions);
		}
		else
		{
			// Reached when no page has been built, and the UI is told the download failed.
			_gameManager.InterfaceManager.HighscoreList.DownloadResultReceptionFailed();
		}
	
	}

	
	#region DownloadOnlinePlayer
	// Find the player's online score based on local player preferences and download it
	public void CheckIfPlayerOnlineScoreExist(GameplayManagerScript.Current_Game_Type Type, GameplayManagerScript.Current_Game_Mode Mode, GameplayManagerScript.Current_Game_Difficulty Difficulty)
	{
		// First step of the "around me or top ten" flow.
		OnLeaderboardNotFound = null;
		OnLeaderboardNotFound += _gameManager.InterfaceManager.HighscoreList.DownloadResultReceptionFailed;
		
		OnLeaderboardFound = null; 
		OnLeaderboardFound += DownloadPlayerOnlyOnlineScore;
		
		PageChangeBooleansToFalse();
		
		// The request type is stored here and read by DownloadPlayerOnlyOnlineScore after the find
		// returns.
		_currentLeaderboardDataRequest = Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser;
		
		string Name = Type.ToString() + "_" + Mode.ToString() + "_" + Difficulty.ToString();
		
		_steamCall = Steamworks.SteamUserStats.FindLeaderboard(Name);
		_steamLeaderboardFound.Set(_steamCall, OnFindLeaderboard);
	}
	
	private void DownloadPlayerOnlyOnlineScore()
	{
		OnScoreDownloadFailed = null;
		OnScoreDownloadFailed += StartDownloadingGlobalOnlineTopTen;
		
		OnScoreDownloadSucceed = null;
		OnScoreDownloadSucceed += StartDownloadingGlobalOnlineAroundPlayer;
		
		// With GlobalAroundUser, the range 0 to 0 asks only for the user's own entry. Zero entries
		// routes to the top ten, and an entry routes to a view around the player.
		_steamCall = Steamworks.SteamUserStats.DownloadLeaderboardEntries(_currentLeaderboard, _currentLeaderboardDataRequest, 0, 0);
		_steamScoreDownload.Set(_steamCall, OnDownloadScore);
	}
	
	private void StartDownloadingGlobalOnlineAroundPlayer(Steamworks.SteamLeaderboardEntries_t Entries)
	{
		// The downloaded entry is ignored. A fresh find and a ten-entry download around the player
		// are started, using the UI's current selection.
		LaunchScoreDownloadingGlobalOnlineAroundPlayer(LinkedHighscoreUIList.CurrentType, LinkedHighscoreUIList.CurrentHSMode, LinkedHighscoreUIList.CurrentHSDifficulty);
	}
	
	private void StartDownloadingGlobalOnlineTopTen()
	{
		// The top ten is the window of ranks 1 to 10.
		_higherDisplayedRank = 1;
		_lowerDisplayedRank = 10;
		LaunchScoreDownloadingGlobalOnline(LinkedHighscoreUIList.CurrentType, LinkedHighscoreUIList.CurrentHSMode, LinkedHighscoreUIList.CurrentHSDifficulty);
	}
	#endregion
	
	#region DownloadLastScore
	public void CheckLastScore(GameplayManagerScript.Current_Game_Type Type, GameplayManagerScript.Current_Game_Mode Mode, GameplayManagerScript.Current_Game_Difficulty Difficulty)
	{
		// Runs only after a full page of 10 ranks, because a shorter page already reaches the end
		// of the board.
		if(HSPositions != null && HSPositions.Count == 10)
		{
			// The handler is cleared so a missing board leaves the flags untouched.
			OnLeaderboardNotFound = null; // Nothing special happens here, so no need to add a method
			
			OnLeaderboardFound = null;
			OnLeaderboardFound += DownloadLastScore;
			
			PageChangeBooleansToFalse();
			
			_currentLeaderboardDataRequest = Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
			
			string Name = Type.ToString() + "_" + Mode.ToString() + "_" + Difficulty.ToString();
			
			_steamCall = Steamworks.SteamUserStats.FindLeaderboard(Name);
			_steamLeaderboardFound.Set(_steamCall, OnFindLeaderboard);
		}
	}
	
	private void DownloadLastScore()
	{
		if(HSPositions != null && HSPositions.Count == 10)
		{
			OnScoreDownloadFailed = null;
			OnScoreDownloadFailed += StopDownloadingLastScore;
		
			OnScoreDownloadSucceed = null;
			OnScoreDownloadSucceed += StartDownloadingLastScore;
			
			// Requests entries from the last shown rank with the Global request type. Whether
			// anything comes back decides which flag handler runs.
			_steamCall = Steamworks.SteamUserStats.DownloadLeaderboardEntries(_currentLeaderboard, _currentLeaderboardDataRequest, HSPositions[HSPositions.Count - 1], 1);
			_steamScoreDownload.Set(_steamCall, OnDownloadScore);
		}
	}
	
	/// <summary>
	/// A returned entry clears _isNotLastScore and keeps paging locked.
	/// </summary>
	private void StartDownloadingLastScore(Steamworks.SteamLeaderboardEntries_t Entries)
	{
		_isNotLastScore = false;
		_canChangePage = false;
	}
	
	/// <summary>
	/// No entry, or an I/O failure, sets _isNotLastScore and unlocks paging.
	/// </summary>
	private void StopDownloadingLastScore()
	{
		_isNotLastScore = true;
		_canChangePage = true;
	}
	#endregion
	
	#region DownloadRelative
	// Download scores based on local player's score
	public void LaunchScoreDownloadingGlobalOnlineAroundPlayer(GameplayManagerScript.Current_Game_Type Type, GameplayManagerScript.Current_Game_Mode Mode, GameplayManagerScript.Current_Game_Difficulty Difficulty)
	{
		// First step of the view centred on the player.
		OnLeaderboardNotFound = null;
		OnLeaderboardNotFound += _gameManager.InterfaceManager.HighscoreList.DownloadResultReceptionFailed;
		
		OnLeaderboardFound = null;
		OnLeaderboardFound += DownloadScoreGlobalOnlineAroundPlayer;
		
		PageChangeBooleansToFalse();
		
		_currentLeaderboardDataRequest = Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser;
		
		string Name = Type.ToString() + "_" + Mode.ToString() + "_" + Difficulty.ToString();
		
		_steamCall = Steamworks.SteamUserStats.FindLeaderboard(Name);
		_steamLeaderboardFound.Set(_steamCall, OnFindLeaderboard);
	}
	
	private void DownloadScoreGlobalOnlineAroundPlayer()
	{
		OnScoreDownloadFailed = null;
		OnScoreDownloadFailed += _gameManager.InterfaceManager.HighscoreList.DownloadResultReceptionFailed;
		
		OnScoreDownloadSucceed = null;
		OnScoreDownloadSucceed += ExtractEntriesGlobalOnlineAroundPlayer;
		
		// The range -4 to 5 around the user asks for four entries above, the user, and five below,
		// at most 10 entries. Fewer can come back.
		_steamCall = Steamworks.SteamUserStats.DownloadLeaderboardEntries(_currentLeaderboard, _currentLeaderboardDataRequest, -4, 5);
		_steamScoreDownload.Set(_steamCall, OnDownloadScore);
	}
	
	private void ExtractEntriesGlobalOnlineAroundPlayer(Steamworks.SteamLeaderboardEntries_t Entries)
	{
		// Sized from the count that OnDownloadScore stored just before invoking this handler.
		_leaderboardEntriesList = new Steamworks.LeaderboardEntry_t[_leaderboardEntriesCount];
		_leaderboardEntriesDetails = new int[11];
		
		 // Receives details[1..10], the mod values that Mods.ToBooleans reads.
		 int[] InternalScore = new int[10];
		
		// New lists replace the previous page, so HSPositions always describes the page last
		// built.
		CurrentlyDownloadedHS = new List<HighScore>();
		HSPositions = new List<int>();
		
		//Extract score, global ranking and mods making it up
		for(int i = 0; i < _leaderboardEntriesCount; i++)
		{
			// The details buffer is overwritten for every entry, so each entry's values must be
			// used inside this iteration.
			Steamworks.SteamUserStats.GetDownloadedLeaderboardEntry(Entries, i, out  _leaderboardEntriesList[i], _leaderboardEntriesDetails, 11);
			
			for(int j = 1; j < 11; j++)
			{
				InternalScore[j - 1] = _leaderboardEntriesDetails[j];
			}
			
			Mods SelectedMods = new Mods();
			SelectedMods.ToBooleans(InternalScore);
			
			// COLLECT scores are stored as raw integers. Other modes are stored multiplied by 100,
			// so 12345 becomes 123.45. The three values passed are the total minus the bonus, the
			// bonus, and the total.
			if(_gameManager.InterfaceManager.HighscoreList.CurrentHSMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
			{			
				CurrentlyDownloadedHS.Add(new HighScore(string.Empty, 
						_leaderboardEntriesList[i].m_nScore - _leaderboardEntriesDetails[0], 
						_leaderboardEntriesDetails[0], 
						_leaderboardEntriesList[i].m_nScore, 
						_gameManager.InterfaceManager.HighscoreList.CurrentType, 
						_gameManager.InterfaceManager.HighscoreList.CurrentHSMode,
						_gameManager.InterfaceManager.HighscoreList.CurrentHSDifficulty, 
						SelectedMods));
			} else {
				CurrentlyDownloadedHS.Add(new HighScore(string.Empty, 
						(_leaderboardEntriesList[i].m_nScore - _leaderboardEntriesDetails[0]) / 100f, 
						_leaderboardEntriesDetails[0] / 100f, 
						_leaderboardEntriesList[i].m_nScore / 100f, 
						_gameManager.InterfaceManager.HighscoreList.CurrentType, 
						_gameManager.InterfaceManager.HighscoreList.CurrentHSMode,
						_gameManager.InterfaceManager.HighscoreList.CurrentHSDifficulty, 
						SelectedMods)); 
			}
			
			HSPositions.Add(_leaderboardEntriesList[i].m_nGlobalRank);
		}
		
		// The up arrow is shown when the first rank shown is above 1. The list cannot be empty
		// here, because OnDownloadScore only calls this handler when there is at least one entry.
		if(HSPositions != null && HSPositions[0] > 1)
		{
			LinkedHighscoreUIList.ChangeUpPage.SetActive(true);
		} else {
			LinkedHighscoreUIList.ChangeUpPage.SetActive(false);
		}
		
		// The down arrow is shown when the board holds more entries than the last rank on this
		// page.
		if(HSPositions != null && Steamworks.SteamUserStats.GetLeaderboardEntryCount(_currentLeaderboard) > HSPositions[HSPositions.Count - 1])
		{
			LinkedHighscoreUIList.ChangeDownPage.SetActive(true);
		} else {
			LinkedHighscoreUIList.ChangeDownPage.SetActive(false);
		}
		
		// Fills in names and hands the page to the UI, which also unlocks paging.
		ExtractEntriesNameToHighscores();
	
	}
	#endregion
	
	#region DownloadTop
	// Download best scores for each type/mode/difficulty
	public void LaunchScoreDownloadingGlobalOnline (GameplayManagerScript.Current_Game_Type Type, GameplayManagerScript.Current_Game_Mode Mode, GameplayManagerScript.Current_Game_Difficulty Difficulty)
	{
		// First step of the ranked-window view, which the top ten and the paging methods use.
		OnLeaderboardNotFound = null;
		OnLeaderboardNotFound += _gameManager.InterfaceManager.HighscoreList.DownloadResultReceptionFailed;
		
		OnLeaderboardFound = null; 
		OnLeaderboardFound += DownloadScoreGlobalOnline;
		
		PageChangeBooleansToFalse();
		
		_currentLeaderboardDataRequest = Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
		
		string Name = Type.ToString() + "_" + Mode.ToString() + "_" + Difficulty.ToString();
		
		_steamCall = Steamworks.SteamUserStats.FindLeaderboard(Name);
		_steamLeaderboardFound.Set(_steamCall, OnFindLeaderboard);
	}
	
	private void DownloadScoreGlobalOnline()
	{
		OnScoreDownloadFailed = null;
		OnScoreDownloadFailed += _gameManager.InterfaceManager.HighscoreList.DownloadResultReceptionFailed;
		
		OnScoreDownloadSucceed = null;
		OnScoreDownloadSucceed += ExtractEntriesGlobalOnline;
		
		// Global requests use the stored window. For example, _higherDisplayedRank 11 and
		// _lowerDisplayedRank 20 give ranks 11 to 20.
		_steamCall = Steamworks.SteamUserStats.DownloadLeaderboardEntries(_currentLeaderboard, _currentLeaderboardDataRequest, _higherDisplayedRank, _lowerDisplayedRank);
		_steamScoreDownload.Set(_steamCall, OnDownloadScore);
	}
	
	/// <summary>
	/// Works like ExtractEntriesGlobalOnlineAroundPlayer but leaves the arrows alone, because the
	/// paging methods already set them before the download.
	/// </summary>
	private void ExtractEntriesGlobalOnline(Steamworks.SteamLeaderboardEntries_t Entries)
	{
		_leaderboardEntriesList = new Steamworks.LeaderboardEntry_t[_leaderboardEntriesCount];
		_leaderboardEntriesDetails = new int[11];
		
		int[] InternalScore = new int[10];
		
		CurrentlyDownloadedHS = new List<HighScore>();
		HSPositions = new List<int>();
		
		//Extract score, global ranking and mods making it up
		for(int i = 0; i < _leaderboardEntriesCount; i++)
		{
			Steamworks.SteamUserStats.GetDownloadedLeaderboardEntry(Entries, i, out  _leaderboardEntriesList[i], _leaderboardEntriesDetails, 11);
			
			for(int j = 1; j < 11; j++)
			{
				InternalScore[j - 1] = _leaderboardEntriesDetails[j];
			}
			
			Mods SelectedMods = new Mods();
			SelectedMods.ToBooleans(InternalScore);
			
			if(_gameManager.InterfaceManager.HighscoreList.CurrentHSMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
			{			
				CurrentlyDownloadedHS.Add(new HighScore(string.Empty, 
						_leaderboardEntriesList[i].m_nScore - _leaderboardEntriesDetails[0], 
						_leaderboardEntriesDetails[0], 
						_leaderboardEntriesList[i].m_nScore, 
						_gameManager.InterfaceManager.HighscoreList.CurrentType, 
						_gameManager.InterfaceManager.HighscoreList.CurrentHSMode,
						_gameManager.InterfaceManager.HighscoreList.CurrentHSDifficulty, 
						SelectedMods));
			} else {
				CurrentlyDownloadedHS.Add(new HighScore(string.Empty, 
						(_leaderboardEntriesList[i].m_nScore - _leaderboardEntriesDetails[0]) / 100f, 
						_leaderboardEntriesDetails[0] / 100f, 
						_leaderboardEntriesList[i].m_nScore / 100f, 
						_gameManager.InterfaceManager.HighscoreList.CurrentType, 
						_gameManager.InterfaceManager.HighscoreList.CurrentHSMode,
						_gameManager.InterfaceManager.HighscoreList.CurrentHSDifficulty, 
						SelectedMods)); 
			}

			// Records each entry's global rank in the same order as the scores, for the paging
			// methods to read.
			HSPositions.Add(_leaderboardEntriesList[i].m_nGlobalRank);
		}
		
		ExtractEntriesNameToHighscores();
	}
	#endregion
	
	#endregion 
	
	//----------------------------------------------------
	
	#region Uploads
	// Based on the highscore's type/mode/difficulty, find the leaderboard using a convention, then update its score
	public void LaunchScoreUpdating (HighScore TargetHighScore)
	{
		// A null score does not go to Steam.
		if(TargetHighScore != null)
		{
			HighScoreToSave = TargetHighScore;
			
			OnLeaderboardNotFound = null;
			OnLeaderboardNotFound += _gameManager.InterfaceManager.HighscoreList.DownloadResultReceptionFailed;
			// A missing board both tells the list that the download failed and, through
			// OnUploadFailed, notifies HighScoresManager.
			OnLeaderboardNotFound += OnUploadFailed;
			
			PageChangeBooleansToFalse();
			
			OnLeaderboardFound = null; 
			OnLeaderboardFound += UploadScore;
			
			// Builds the board name with the same Type_Mode_Difficulty convention as the
			// downloads, so an uploaded score appears in the matching list.
			string Name = TargetHighScore.GameType.ToString() + "_" + TargetHighScore.GameMode.ToString() + "_" + TargetHighScore.GameDifficulty.ToString();
			
			_steamCall = Steamworks.SteamUserStats.FindLeaderboard(Name);
			_steamLeaderboardFound.Set(_steamCall, OnFindLeaderboard);
			Debug.Log ("Searching for Leaderboard (" + Name + ").");
		} else {
			Debug.LogError("Error : No Highscore to register !");
			// Nothing to send: a waiting UpdateAllHighscores goes on to the next board.
			_gameManager.HighScoresManager.OnlineScoreLoaded();
		}
	}
	
	private void UploadScore()
	{
		if(HighScoreToSave != null)
		{
			// Non-COLLECT scores are multiplied by 100 and truncated to int, so 123.456 is
			// uploaded as 12345. COLLECT scores are cast directly.
			if(HighScoreToSave.GameMode != GameplayManagerScript.Current_Game_Mode.COLLECT)
			{
				int[] IntScore = new int[11];
				IntScore[0] = (int) (HighScoreToSave.BonusMalusScore * 100);
				// The mods fill slots 1 to 10 after the bonus in slot 0, so ToInts must return no
				// more than 10 values or CopyTo throws.
				HighScoreToSave.SelectedMods.ToInts().CopyTo(IntScore, 1);
				
				// ForceUpdate replaces the user's stored score even when the new one is lower.
				_steamCall = Steamworks.SteamUserStats.UploadLeaderboardScore(_currentLeaderboard, Steamworks.ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, (int) (HighScoreToSave.TotalScore * 100), IntScore, IntScore.Length);
			} else {
				int[] IntScore = new int[11];
				IntScore[0] = (int) HighScoreToSave.BonusMalusScore;
				HighScoreToSave.SelectedMods.ToInts().CopyTo(IntScore, 1);
				
				_steamCall = Steamworks.SteamUserStats.UploadLeaderboardScore(_currentLeaderboard, Steamworks.ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, (int) HighScoreToSave.TotalScore, IntScore, IntScore.Length);
			}
		// The upload's completion is routed to OnUploadScore.
		_steamScoreUpload.Set(_steamCall, OnUploadScore);
		}
	}
	
	// When score upload has completed
	private void OnUploadScore (Steamworks.LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
    {
		// A zero m_bSuccess and an I/O failure both count as a failed upload.
		if (pCallback.m_bSuccess == 0 || bIOFailure)
		{
			Debug.Log("Score could not be uploaded to Steam");
			if(OnScoreUploadFailed != null) OnScoreUploadFailed();
		} else {
			if(OnScoreUploadSucceed != null) OnScoreUploadSucceed();
			Debug.Log("Your score has been uploaded to Steam!");
		}
	}
	
	private void OnUploadFailed()
	{
		// Removes itself from OnLeaderboardNotFound before telling HighScoresManager the online
		// step is over.
		OnLeaderboardNotFound -= OnUploadFailed;
		_gameManager.HighScoresManager.OnlineScoreLoaded();
	}
	#endregion
	
	//----------------------------------------------------
	
	public void GoUpwardInHighScores()
	{
		// Moving up needs a loaded page, an unlocked state, and a first rank above 1.
		if (HSPositions != null && _canChangePage && HSPositions[0] > 1)
		{
			LinkedHighscoreUIList.ShowLoadingHighscoreScreen();
			
			_higherDisplayedRank =  HSPositions[0];
			_lowerDisplayedRank = HSPositions[HSPositions.Count - 1];
			
			// Moves the window ten ranks up, clamped to the top. A first rank of 25 gives 15 to
			// 24, and a first rank of 7 gives 1 to 10.
			if(_higherDisplayedRank > 10)
			{
				_higherDisplayedRank -= 10;
				_lowerDisplayedRank = _higherDisplayedRank + 9;
			} else {
				_higherDisplayedRank = 1;
				_lowerDisplayedRank = 10;
			}
			
			// The arrows are set from the new window before the download, because
			// ExtractEntriesGlobalOnline does not set them.
			if(_higherDisplayedRank > 1)
			{
				LinkedHighscoreUIList.ChangeUpPage.SetActive(true);
			} else {
				LinkedHighscoreUIList.ChangeUpPage.SetActive(false);
			}
			
			if(Steamworks.SteamUserStats.GetLeaderboardEntryCount(_currentLeaderboard) > _lowerDisplayedRank)
			{
				LinkedHighscoreUIList.ChangeDownPage.SetActive(true);
			} else {
				LinkedHighscoreUIList.ChangeDownPage.SetActive(false);
			}
			
			_gameManager.SoundManager.PlayNavigation();
			
			// Reuses the top-scores chain, which reads the window just set.
			LaunchScoreDownloadingGlobalOnline(LinkedHighscoreUIList.CurrentType, LinkedHighscoreUIList.CurrentHSMode, LinkedHighscoreUIList.CurrentHSDifficulty);
		}
	}
	
	public void GoDownwardInHighScores()
	{
		// Moving down needs a full page of 10, an unlocked state, and more entries on the board
		// than the last rank shown.
		if (HSPositions != null && HSPositions.Count == 10 && _canChangePage && Steamworks.SteamUserStats.GetLeaderboardEntryCount(_currentLeaderboard) > HSPositions[HSPositions.Count - 1])
		{
			LinkedHighscoreUIList.ShowLoadingHighscoreScreen();
			
			_higherDisplayedRank =  HSPositions[0];
			_lowerDisplayedRank = HSPositions[HSPositions.Count - 1];
			
			
			// Shifts the window ten ranks down. A page of 11 to 20 becomes 21 to 30.
			_higherDisplayedRank += 10;
			_lowerDisplayedRank += 10;
			
			if(_higherDisplayedRank > 1)
			{
				LinkedHighscoreUIList.ChangeUpPage.SetActive(true);
			} else {
				LinkedHighscoreUIList.ChangeUpPage.SetActive(false);
			}
			
			// The down arrow stays visible only if the board extends past the new lower rank.
			if(Steamworks.SteamUserStats.GetLeaderboardEntryCount(_currentLeaderboard) > _lowerDisplayedRank)
			{
				LinkedHighscoreUIList.ChangeDownPage.SetActive(true);
			} else {
				LinkedHighscoreUIList.ChangeDownPage.SetActive(false);
			}
			
			_gameManager.SoundManager.PlayNavigation();
			
			LaunchScoreDownloadingGlobalOnline(LinkedHighscoreUIList.CurrentType, LinkedHighscoreUIList.CurrentHSMode, LinkedHighscoreUIList.CurrentHSDifficulty);
		}
	}
	

	public string GetConnectedPlayerName()
	{
		// Returns the persona name of the signed-in Steam user. Awake uses it for its connection
		// log.
		return Steamworks.SteamFriends.GetPersonaName();
	}
}
