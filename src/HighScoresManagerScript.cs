/*
 * Keeps ten-entry high score boards, one for each combination of game type, mode and difficulty.
 * Each board is stored as a BinaryFormatter-serialized list, Base64-encoded, through
 * SecurePlayerPrefs under a key of the form "Type_Mode_Difficulty". Loading any board replaces the
 * shared _currentLoadedHighScoreList, which insertion, renaming and the new-record hint then read,
 * and which is written back after a change. In a gameplay scene, Awake loads the run's board and
 * arms the record hint. When Steam is up, Start sends the top entry of all 24 boards one at a
 * time, waiting for each upload to report success before starting the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using XInputDotNetPure;
using UnityEngine.UI;

/// <summary>
/// Awake dereferences _gameManager directly, so the GameManager association has to be set before
/// Unity calls Awake, or the component throws on creation.
/// </summary>
[Serializable]
public class HighScoresManagerScript : MonoBehaviour
{
    // ------------ HIGHSCORE RELATED
    // Accessors
    public bool _isSaved;
    public bool CanSave { get { return _canSave; }
                          set { _canSave = value; } }
    /// <summary>
    /// Both SaveScoresInTheList overloads set this to true once a result enters a board; nothing in
    /// this class sets it back to false.
    /// </summary>
    public bool IsSaved { get { return _isSaved; }
                          set { _isSaved = value; } }
    public bool _isLoaded;
    public bool _canSave = true;
    /// <summary>
    /// This is the single working board. LoadHighScoresList, GetHighestScore and
    /// InitializeHighScores each replace it, so after any call it holds whichever board was touched
    /// last. Entries are kept in descending Score order with the best at index 0, and there are ten
    /// of them as InitializeHighScores builds them.
    /// </summary>
    private List<HighScore> _currentLoadedHighScoreList;
    // Accessors
    public List<HighScore> CurrentLoadedHighScoreList { get { return _currentLoadedHighScoreList; } set { _currentLoadedHighScoreList = value; } }

    /// <summary>
    /// The delegate is raised only at the end of InitializeAllHighScores, after all 24 boards have
    /// been reset and saved. It is not raised when LoadHighScoresList lazily creates a single
    /// missing board.
    /// </summary>
    public delegate void HighScoresDelegate();
    public HighScoresDelegate OnHighscoreInitialized;

    // Associations
    private GameManagerScript _gameManager;
    /// <summary>
    /// Through this manager the class reaches GameplayManager for the current type, mode and
    /// difficulty and ParametersManager for the player name and mods. It also reaches
    /// InterfaceManager for the record hint and SteamworksManager for uploads.
    /// </summary>
    public GameManagerScript GameManager { get { return _gameManager; } set { _gameManager = value; } }

    ////////////// UNITY BASED FUNCTIONS ////////////////

    public bool _canContinue;
    // The best points of the run's own board, read when the run starts (viewing a board replaces _currentLoadedHighScoreList).
    private float _runBestScore;
    // The Steam session (its kept SteamManager) whose boards have been sent every local best.
    private static SteamManager _highscoresUpdatedSession;

    /// <summary>
    /// The hint setup reads entry 0 of the list that was just loaded, so the load has to come
    /// first. In the menu neither step runs and no board is loaded.
    /// </summary>
    private void Awake()
    {
        if (_gameManager.GameplayManager.CurrentGameType != GameplayManagerScript.Current_Game_Type.MENU)
        {
            // When nothing is stored yet under this key, this creates and saves a blank board, so
            // the hint below always finds ten entries.
            LoadHighScoresList(GameManager.GameplayManager.CurrentGameType, GameManager.GameplayManager.CurrentGameMode, GameManager.GameplayManager.CurrentGameDifficulty);
            PrepareNewRecordHintFunctions();
        }
    }

    private void Start()
    {
        // Once a Steam session, every board's local best goes online, those made with Steam off too.
        if (_gameManager.SteamworksManager != null && SteamManager.Initialized && _highscoresUpdatedSession != FindObjectOfType<SteamManager>())
        {
            // The session is kept in a static field, so later instances of this component in new
            // scenes skip the upload pass while the same SteamManager object exists. A different
            // SteamManager object triggers another full pass.
            _highscoresUpdatedSession = FindObjectOfType<SteamManager>();
            // The pass runs as a coroutine because each upload is awaited frame by frame rather
            // than blocking the scene.
            StartCoroutine(UpdateAllHighscores());
        }
    }

    // Initializing all of the highscores
    private void InitializeHighScores(GameplayManagerScript.Current_Game_Type GameType, GameplayManagerScript.Current_Game_Mode GameMode, GameplayManagerScript.Current_Game_Difficulty GameDifficulty)
    {
        // Each blank entry has an empty name, zero Score, bonus and total, the current date and a
        // default Mods. Saving right away means the key now exists, so later loads deserialize
        // this board instead of building it again.
        _currentLoadedHighScoreList = new List<HighScore>();
        // The board has a fixed size of ten. The save methods keep that count by inserting a new
        // entry and then removing the last one.
        for (int i = 0; i < 10; i++)
            _currentLoadedHighScoreList.Add(new HighScore(string.Empty, 0, 0f, 0f, GameType, GameMode, GameDifficulty, DateTime.Now, new Mods()));
        SaveHighScoresList(GameType, GameMode, GameDifficulty);
    }

    /// <summary>
    /// Every one of the 24 boards is overwritten with blanks, which discards any stored scores.
    /// When this returns, _currentLoadedHighScoreList holds the COOP LIFE_COUNT NEXUS board, the
    /// last one written.
    /// </summary>
    public void InitializeAllHighScores()
    {
        _gameManager.ParametersManager.LoadPlayerName();
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.EASY);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.NORMAL);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.HARD);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.NEXUS);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.EASY);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.NORMAL);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.HARD);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.NEXUS);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.EASY);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.NORMAL);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.HARD);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.NEXUS);

        InitializeHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.EASY);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.NORMAL);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.HARD);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.NEXUS);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.EASY);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.NORMAL);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.HARD);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.NEXUS);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.EASY);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.NORMAL);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.HARD);
        InitializeHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.NEXUS);

        // A delegate with no subscribers is null, so it is only invoked when something has
        // registered.
        if (OnHighscoreInitialized != null)
            OnHighscoreInitialized();
    }

    /// <summary>
    /// Arms exactly one of two record checks for the current run, based on the top entry of the
    /// board loaded in Awake.
    /// </summary>
    private void PrepareNewRecordHintFunctions()
    {
        // In SURVIVAL and LIFE_COUNT the record is beaten simply by lasting longer, so a timer is
        // enough. The other modes compare a points value reported through OnEnergyCollected.
        if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.SURVIVAL || _gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.LIFE_COUNT)
        {
            // The coroutine is started by its string name, which is what lets StopCoroutine with
            // the same name halt it. The wait is the top entry's TotalScore taken as seconds. For
            // example, a best total of 95.5 shows the hint 95.5 seconds into the run. On a blank
            // board the total is 0, so the hint appears almost at once.
            StartCoroutine("CheckIfHighScoreIsBeatenAsTime", _currentLoadedHighScoreList[0].TotalScore);
        }
        else
        {
            _runBestScore = _currentLoadedHighScoreList[0].Score;
            // The handler stays subscribed for the rest of the run and is checked on every energy
            // collection.
            _gameManager.GameplayManager.OnEnergyCollected += CheckIfHighScoreIsBeatenAsPoint;
        }
    }

    // CHECKING
    private void CheckIfHighScoreIsBeatenAsPoint(float CheckScore)
    {
        // The comparison is strict, so matching the record shows nothing. With a best of 40, a
        // reported 40 gives no hint and 41 does. Every later collection above 40 calls
        // ShowNewRecordHint again.
        if (_runBestScore < CheckScore)
            _gameManager.InterfaceManager.ShowNewRecordHint();
    }

    public IEnumerator CheckIfHighScoreIsBeatenAsTime(float HighestScore)
    {
        // WaitForSeconds counts scaled game time, so a reduced Time.timeScale stretches the wait.
        // Once it ends, the hint is shown without any further check.
        yield return new WaitForSeconds(HighestScore);
        _gameManager.InterfaceManager.ShowNewRecordHint();
    }

    public void ModifyNameInSpecifichighScore(int Index, string NewName, GameplayManagerScript.Current_Game_Type GameType, GameplayManagerScript.Current_Game_Mode GameMode, GameplayManagerScript.Current_Game_Difficulty GameDifficulty)
    {
        // The target board is loaded first, so the rename applies to the requested board even if
        // another one was in memory.
        LoadHighScoresList(GameType, GameMode,GameDifficulty);

        // An Index outside 0 to Count-1 matches no entry. The board is then saved back unchanged.
        for (int i = 0; i < _currentLoadedHighScoreList.Count; i++)
        {
            if (Index == i)
            {
                _currentLoadedHighScoreList[i].UserName = NewName;
                break;
            }
        }
        // Save HighScore List for this game mode
        SaveHighScoresList(GameType, GameMode,GameDifficulty);
    }

    // Saving new high score
    public int SaveScoresInTheList(float SavedTime, float BonusMalus, GameplayManagerScript.Current_Game_Type GameType, GameplayManagerScript.Current_Game_Mode GameMode, GameplayManagerScript.Current_Game_Difficulty GameDifficulty)
    {
        // Load High score
        LoadHighScoresList(GameType , GameMode, GameDifficulty);

        // See if time is better than highScoreTime, and save it at the acorresponding place
        if (SavedTime > _currentLoadedHighScoreList[_currentLoadedHighScoreList.Count - 1].Score)
        {
            // The scan walks upward from the bottom entry and moves the slot up past every entry
            // scoring below the new time. It stops at the first entry that is at least as good.
            // For example, with scores 100, 80, 60, ..., 10 and SavedTime 70, indexes 9 through 2
            // are passed and the scan stops at 80 on index 1, giving slot 2. A tie stays ahead of
            // the new entry.
            int CurrentPosition = _currentLoadedHighScoreList.Count;
            for (int i = _currentLoadedHighScoreList.Count - 1; i >= 0; i--)
            {
                if (_currentLoadedHighScoreList[i].Score >= SavedTime)
                    break;
                else
                    CurrentPosition = i;
            }

            // The name and mods are read from ParametersManager at the moment of saving.
            // TotalScore is stored as SavedTime + BonusMalus, but the ranking above uses Score
            // alone.
            HighScore _newHS = new HighScore(_gameManager.ParametersManager.CurrentPlayerName, SavedTime, BonusMalus, SavedTime + BonusMalus, GameType, GameMode, GameDifficulty, System.DateTime.Now, _gameManager.ParametersManager.CurrentMods);
            // Inserting first and then removing the last entry keeps the board at ten, and the old
            // tenth entry is the one dropped. A result that does not beat the tenth entry's Score
            // returns -1 and leaves the board untouched.
            _currentLoadedHighScoreList.Insert(CurrentPosition, _newHS);
            _currentLoadedHighScoreList.RemoveAt(_currentLoadedHighScoreList.Count-1);

            // Save HighScore List for this game mode
            SaveHighScoresList(GameType, GameMode, GameDifficulty);
            _isSaved = true;
            
            // Only a new first place is sent to Steam right away, and only while Steam is
            // initialized. Lower placements go online only through the UpdateAllHighscores pass.
            if ((_gameManager.SteamworksManager != null) && SteamManager.Initialized && (CurrentPosition == 0))
            {
                _gameManager.SteamworksManager.LaunchScoreUpdating(_newHS);
            }
            
            // The returned rank is zero-based, so 0 means a new record.
            return CurrentPosition;
        }
        else
            return -1;
    }
    // Saving highscore but checking on the Score
    public int SaveScoresInTheList(int SavedScore, float BonusMalus, GameplayManagerScript.Current_Game_Type GameType, GameplayManagerScript.Current_Game_Mode GameMode, GameplayManagerScript.Current_Game_Difficulty GameDifficulty)
    {
        // Load High score
        LoadHighScoresList(GameType, GameMode, GameDifficulty);

        // See if time is better than highScoreTime, and save it at the acorresponding place
        if (SavedScore > _currentLoadedHighScoreList[_currentLoadedHighScoreList.Count - 1].Score)
        {
            // This overload works the same way as the float version, but the int score is compared
            // against the float Score values of the board.
            int CurrentPosition = _currentLoadedHighScoreList.Count;
            for (int i = _currentLoadedHighScoreList.Count - 1; i >= 0; i--)
            {
                if (_currentLoadedHighScoreList[i].Score >= SavedScore)
                    break;
                else
                    CurrentPosition = i;
            }

            // SavedScore + BonusMalus is computed in float. For example, 12 points with a 2.5
            // bonus gives a TotalScore of 14.5.
            HighScore _newHS = new HighScore(_gameManager.ParametersManager.CurrentPlayerName, (float)SavedScore, BonusMalus, SavedScore + BonusMalus, GameType, GameMode, GameDifficulty, System.DateTime.Now, _gameManager.ParametersManager.CurrentMods);
            _currentLoadedHighScoreList.Insert(CurrentPosition, _newHS);
            // The fixed size of ten is kept here just as in the float overload.
            _currentLoadedHighScoreList.RemoveAt(_currentLoadedHighScoreList.Count - 1);

            // Save HighScore List for this game mode
            SaveHighScoresList(GameType, GameMode, GameDifficulty);
            _isSaved = true;

            // As in the float overload, only a new top entry is uploaded immediately.
            if ((_gameManager.SteamworksManager != null) && SteamManager.Initialized && (CurrentPosition == 0))
            {
                _gameManager.SteamworksManager.LaunchScoreUpdating(_newHS);
            }

            return CurrentPosition;
        }

        else
            return -1;
    }

    /// <summary>
    /// The whole of _currentLoadedHighScoreList is written under the key given by the arguments.
    /// Callers therefore need the matching board in memory, and every caller here loads or builds
    /// that board first.
    /// </summary>
    private void SaveHighScoresList(GameplayManagerScript.Current_Game_Type GameType, GameplayManagerScript.Current_Game_Mode GameMode, GameplayManagerScript.Current_Game_Difficulty GameDifficulty)
    {
        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream ms = new MemoryStream();

        bf.Serialize(ms, _currentLoadedHighScoreList);
        // Enum names form the key, so SOLO, SURVIVAL and EASY give "SOLO_SURVIVAL_EASY". Every
        // read in this class uses the same key pattern and the same second string argument, which
        // is required to read back what is written here.
        SecurePlayerPrefs.SetString(GameType.ToString() + "_" + GameMode.ToString() + "_" + GameDifficulty.ToString(), Convert.ToBase64String(ms.GetBuffer()),"password");
    }

    /// <summary>
    /// A missing or empty stored string creates and saves a blank board instead of throwing. A
    /// non-empty string is decoded from Base64 and deserialized into the shared list.
    /// </summary>
    public void LoadHighScoresList(GameplayManagerScript.Current_Game_Type GameType, GameplayManagerScript.Current_Game_Mode GameMode, GameplayManagerScript.Current_Game_Difficulty GameDifficulty)
    {
        string _convertedString = SecurePlayerPrefs.GetString(GameType.ToString() + "_" + GameMode.ToString() + "_" + GameDifficulty.ToString(), "password");

        if(!string.IsNullOrEmpty(_convertedString))
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(_convertedString));

            _currentLoadedHighScoreList = (List<HighScore>)bf.Deserialize(ms);
        }
        else
        {
            InitializeHighScores(GameType, GameMode, GameDifficulty);
        }
    }

    /// <summary>
    /// As a side effect, this replaces _currentLoadedHighScoreList with the board it reads. It
    /// returns the top TotalScore, or 0 after creating a blank board when none is stored.
    /// </summary>
    public float GetHighestScore(GameplayManagerScript.Current_Game_Type GameType, GameplayManagerScript.Current_Game_Mode GameMode, GameplayManagerScript.Current_Game_Difficulty GameDifficulty)
    {
        string _convertedString = SecurePlayerPrefs.GetString(GameType.ToString() + "_" + GameMode.ToString() + "_" + GameDifficulty.ToString(), "password");

        if (!string.IsNullOrEmpty(_convertedString))
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(_convertedString));

            _currentLoadedHighScoreList = (List<HighScore>)bf.Deserialize(ms);
            return _currentLoadedHighScoreList[0].TotalScore;
        }
        else
        {
            InitializeHighScores(GameType, GameMode, GameDifficulty);
            return 0;
        }
    }

    /// <summary>
    /// For each of the 24 boards in a fixed order (SOLO, then COOP; SURVIVAL, COLLECT, LIFE_COUNT;
    /// EASY to NEXUS), the same four steps run. It subscribes to the success event, clears the
    /// flag, sends the board's top entry, and yields until OnlineScoreLoaded sets the flag. If a
    /// board never reports success, the pass waits on that board.
    /// </summary>
    public IEnumerator UpdateAllHighscores()
    {
        // Subscribing before the upload is launched means a success reported during
        // LaunchScoreUpdating is still caught.
        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        // LoadBestHighScores returns null for a missing board or one whose top total is not above
        // zero, and that value is passed on as is.
        HighScore highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.EASY);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        // Yielding 0 resumes the coroutine on the next frame, so the flag is polled once per
        // frame.
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.NORMAL);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.HARD);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.NEXUS);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.EASY);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.NORMAL);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.HARD);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.NEXUS);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.EASY);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.NORMAL);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.HARD);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.NEXUS);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        // The twelve COOP boards follow in the same order and with the same await pattern as the
        // SOLO ones.
        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.EASY);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.NORMAL);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.HARD);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.NEXUS);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.EASY);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.NORMAL);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.HARD);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, GameplayManagerScript.Current_Game_Difficulty.NEXUS);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.EASY);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.NORMAL);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.HARD);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;

        _gameManager.SteamworksManager.OnScoreUploadSucceed += OnlineScoreLoaded;
        _canContinue = false;
        // This is the last board. Once its upload reports success, the coroutine ends with the
        // handler already unsubscribed.
        highScoreToSend = LoadBestHighScores(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.LIFE_COUNT, GameplayManagerScript.Current_Game_Difficulty.NEXUS);
        _gameManager.SteamworksManager.LaunchScoreUpdating(highScoreToSend);
        while (!_canContinue)
            yield return 0;
    }

    /// <summary>
    /// The handler unsubscribes itself, so each subscription made in UpdateAllHighscores answers
    /// exactly one success. That success releases the wait for the current board.
    /// </summary>
    public void OnlineScoreLoaded()
    {
        _canContinue = true;
        _gameManager.SteamworksManager.OnScoreUploadSucceed -= OnlineScoreLoaded;
    }

    /// <summary>
    /// This reads a board without touching _currentLoadedHighScoreList. Unlike LoadHighScoresList,
    /// it never creates a missing board and returns null instead.
    /// </summary>
    public HighScore LoadBestHighScores(GameplayManagerScript.Current_Game_Type GameType, GameplayManagerScript.Current_Game_Mode GameMode, GameplayManagerScript.Current_Game_Difficulty GameDifficulty)
    {
        string _convertedString = SecurePlayerPrefs.GetString(GameType.ToString() + "_" + GameMode.ToString() + "_" + GameDifficulty.ToString(), "password");

        if (!string.IsNullOrEmpty(_convertedString))
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(_convertedString));

            List<HighScore> _loadedList = (List<HighScore>)bf.Deserialize(ms);
            // A blank board's top entry has a TotalScore of 0, so it yields null. So does a top
            // entry whose bonus or malus brings the total to zero or below.
            if (_loadedList[0].TotalScore > 0)
                return _loadedList[0];
            else
                return null;
        }
        else
        {
            return null;
        }
    }
}

/// <summary>
/// One board row, serialized inside a List by BinaryFormatter. It is marked Serializable for that
/// reason, and every field type, Mods included, has to be serializable too.
/// </summary>
[Serializable]
public class HighScore
{
    // SERIALIZABLE
    [SerializeField]
    public float Score;
    /// <summary>
    /// Extra points added to or taken from Score. The save methods store Score + BonusMalusScore in
    /// TotalScore.
    /// </summary>
    [SerializeField]
    public float BonusMalusScore;
    /// <summary>
    /// The new-record timer, GetHighestScore and the Steam uploads use this total, while board
    /// ordering uses Score.
    /// </summary>
    [SerializeField]
    public float TotalScore;
    [SerializeField]
    public string UserName;
    /// <summary>
    /// The save methods set this to DateTime.Now; the second constructor leaves it at its default
    /// value.
    /// </summary>
    [SerializeField]
    public DateTime SaveDate;
    [SerializeField]
    public GameplayManagerScript.Current_Game_Difficulty GameDifficulty;
    [SerializeField]
    public GameplayManagerScript.Current_Game_Mode  GameMode;
    [SerializeField]
    public GameplayManagerScript.Current_Game_Type GameType;
    /// <summary>
    /// The mods active when the entry was saved, copied by reference from
    /// ParametersManager.CurrentMods.
    /// </summary>
    [SerializeField]
    public Mods SelectedMods;

    // Constructor
    public HighScore(string MyUserName, float MyScore, float MyBonusMalusScore, float MyTotalScore, GameplayManagerScript.Current_Game_Type MyGameType, GameplayManagerScript.Current_Game_Mode MyGameMode, GameplayManagerScript.Current_Game_Difficulty MyGameDifficulty, DateTime MyDate, Mods MyMods)
    {
        // All fields are copied from the arguments as given. The constructor does not check that
        // MyTotalScore equals score plus bonus.
        this.UserName = MyUserName;
        this.Score = MyScore;
        this.BonusMalusScore = MyBonusMalusScore;
        this.TotalScore = MyTotalScore;
        this.GameDifficulty = MyGameDifficulty;
        this.GameMode = MyGameMode;
        this.GameType = MyGameType;
        this.SaveDate = MyDate;
        this.SelectedMods = MyMods;
    }

    // Constructor
    public HighScore(string MyUserName, float MyScore, float MyBonusMalusScore, float MyTotalScore,GameplayManagerScript.Current_Game_Type MyGameType, GameplayManagerScript.Current_Game_Mode MyGameMode, GameplayManagerScript.Current_Game_Difficulty MyGameDifficulty, Mods MyMods)
    {
        // This variant takes no date, so SaveDate keeps default(DateTime), which is
        // DateTime.MinValue.
        this.UserName = MyUserName;
        this.Score = MyScore;
        this.BonusMalusScore = MyBonusMalusScore;
        this.TotalScore = MyTotalScore;
        this.GameDifficulty = MyGameDifficulty;
        this.GameMode = MyGameMode;
        this.GameType = MyGameType;
        this.SelectedMods = MyMods;
    }
}
