/*
 * Checks that scores land on ten-entry local boards, show on the highscores screen, and go to and
 * come from the online boards kept by SteamHost. Each test builds one scene with Scene, which
 * wires every manager through Host.SetField by private field name. To reload what was saved to the
 * same PlayerPrefs file, a test calls Restart first and then Scene again. Tests drive the game
 * through manager calls, toggle picks, key taps and Host frames, and read the result back from the
 * rows' Text fields through Shown and Cell. For the online tests, SteamHost.User and the board
 * entries are set before Restart and Scene, so the scene starts signed in.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using T = GameplayManagerScript.Current_Game_Type;
using M = GameplayManagerScript.Current_Game_Mode;
using D = GameplayManagerScript.Current_Game_Difficulty;

// Local boards, the highscores screen, and the online boards on the Steam stand-in.
public class HighscoresTests : GameTest
{
    private GameplayManagerScript _gp;
    private ParametersManagerScript _pm;
    private HighScoresManagerScript _hsm;
    private InterfaceManagerScript _im;
    private SteamworksManagerScript _steam;
    private HighscoresListUIScript _list;
    private HighScoresUIToggleScript[] _toggles; // survival, collect, life count, easy, normal, hard, nexus
    private HighscoresFieldUIScript[] _rows;
    private HighscoresModsInfoPanel _modsPanel;
    private Text _header, _loadingText, _buttonText;
    private Animator _recordHint;
    /// <summary>
    /// Filled by Online with the details array of the entry it read. Index 0 holds the bonus times
    /// 100, as these tests read it.
    /// </summary>
    private int[] _details;

    // A scene's managers (a run when SOLO or COOP) with the highscores screen, as the menu and the pause menu hold it.
    private void Scene(T type, M mode = M.SURVIVAL, D difficulty = D.EASY, bool steam = true)
    {
        foreach (string v in new string[] { "AA", "SSAO", "MotionBlur" }) PlayerPrefs.SetInt("VideoSetting-" + v, 1);
        Host.Build(() =>
        {
            Make<EventSystem>("EventSystem");
            // Type, mode and difficulty decide whether the scene is the menu or a run, and which
            // board a run's record hint compares against.
            _gp = Make<GameplayManagerScript>("Gameplay", "_currentGameType", type, "_currentGameMode", mode, "_currentGameDifficulty", difficulty);
            _pm = Make<ParametersManagerScript>("Parameters", "_colourList", new List<Color>(new Color[8]));
            _hsm = Make<HighScoresManagerScript>("HighScores");
            // With steam false the field stays null, and GameManagerScript receives null as its
            // Steamworks manager.
            _steam = steam ? Make<SteamworksManagerScript>("Steamworks") : null;
            _im = Make<InterfaceManagerScript>("Interface", "_pauseMenuAnimator", Make<Animator>("Pause"), "_newRecordHintAnimator", _recordHint = Make<Animator>("Record"),
                "_transitionBlackPanelAnimator", Make<Animator>("Black"), "_HUDAnimator", Make<Animator>("HUD"), "_setToDefaultScreenText", Make<Text>("Default"),
                "_pointsIncrementText", new List<Text> { Make<Text>("Points") }, "_pointsIncrementAnimator", new List<Animator> { Make<Animator>("Points") },
                "_unlockedButtonController", new RuntimeAnimatorController());
            foreach (string f in new string[] { "_currentGraphicsQualityText", "_currentDisplayModeText", "_currentResolutionText", "_currentMusicVolumeText",
                "_currentFXVolumeText", "_currentRightHUDDataText", "_runEndPlayerNameText" })
                Set(_im, f, Make<Text>(f));
            GameObject listGO = new GameObject("HighscoresList");
            listGO.AddComponent<GridLayoutGroup>();
            _list = listGO.AddComponent<HighscoresListUIScript>();
            Set(_im, "_highscoreList", _list);
            BuildScreen();
            listGO.SetActive(type == T.MENU); // in a run it waits in the closed pause menu
            // Made last, so every manager it is handed already exists and is wired.
            Make<GameManagerScript>("GameManager", "_gameplayManager", _gp, "_parametersManager", _pm, "_highScoresManager", _hsm, "_interfaceManager", _im,
                "_steamworksManager", _steam, "_soundManager", Make<SoundManagerScript>("Sound", "_BGMSource", Make<AudioSource>("BGM")),
                "_workShopManager", Make<WorkShopManagerScript>("WorkShops"), "_progressionManager", Make<ProgressionManagerScript>("Progression"));
        });
    }

    private void BuildScreen()
    {
        string[] names = { "Survival", "Collect", "LifeCount", "Easy", "Normal", "Hard", "Nexus" };
        _toggles = new HighScoresUIToggleScript[7];
        for (int i = 0; i < 7; i++)
        {
            Toggle toggle = Make<Toggle>(names[i]);
            // Toggle i gets the enum value numbered i, so names must stay in that enum's order.
            HighScoresUIToggleScript script = Add<HighScoresUIToggleScript>(toggle.gameObject, "_linkedToggle", toggle,
                "_toggleAnimator", toggle.gameObject.AddComponent<Animator>(), "_linkedHSList", _list, "_linkedHSToggleName", (HighscoresListUIScript.HighScore_Toggles)i);
            // Added as a persistent listener, so CheckState runs whenever the toggle's value
            // changes, as it would for a listener set in the editor.
            toggle.onValueChanged.AddPersistentListener(delegate (bool on) { script.CheckState(); });
            _toggles[i] = script;
        }
        _rows = new HighscoresFieldUIScript[10];
        for (int i = 0; i < 10; i++)
        {
            GameObject go = new GameObject("Row" + i);
            go.transform.SetParent(_list.transform);
            go.AddComponent<CanvasGroup>();
            // A copy of i is needed because the loop variable is shared by every delegate;
            // capturing i itself would make every row call DisplayModsinfo(10).
            int index = i;
            go.AddComponent<Button>().onClick.AddPersistentListener(delegate { _list.DisplayModsinfo(index); });
            _rows[i] = Add<HighscoresFieldUIScript>(go, "_playerNameText", Make<Text>("Name"), "_scoreText", Make<Text>("Score"), "bonusMalusText", Make<Text>("Bonus"),
                "_dateText", Make<Text>("Date"), "_positionText", Make<Text>("Rank"), "_displayModsButtonImage", new GameObject("ModsImage"));
        }
        _modsPanel = Make<HighscoresModsInfoPanel>("ModsPanel");
        foreach (string f in new string[] { "_smallHitBoxToggle", "_bigHitBoxToggle", "_decreasedSpeedToggle", "_smallFusionDistanceToggle", "_friendlyExplosionToggle",
            "_increasedSpeedToggle", "_closerCameraToggle", "_noRespawnToggle", "_sharedFusionControlsToggle", "_timeBombToggle" })
            Set(_modsPanel, f, Make<Toggle>(f));
        _modsPanel.gameObject.SetActive(false);
        Animator loading = Make<Animator>("Loading");
        loading.gameObject.AddComponent<CanvasGroup>();
        // Builds each list field name from its toggle, e.g. "LifeCount" gives "_lifeCountHSToggle"
        // and "Survival" gives "_survivalHSToggle".
        for (int i = 0; i < 7; i++) Set(_list, "_" + char.ToLower(names[i][0]) + names[i].Substring(1) + "HSToggle", _toggles[i]);
        Set(_list, "_modsInfoPanel", _modsPanel, "_HSFieldList", new List<HighscoresFieldUIScript>(_rows), "_headerText", _header = Make<Text>("Header"),
            "_inputOption2Text", _buttonText = Make<Text>("Option2"), "_inputOption1Text", Make<Text>("Option1"), "_scoreInfoText", Make<Text>("ScoreInfo"),
            "_loadingHSText", _loadingText = Make<Text>("LoadingText"), "_loadingHighscoresAnimator", loading, "_changePageButtons", new GameObject("Pages"),
            "_changeUpPage", new GameObject("Up"), "_changeDownPage", new GameObject("Down"));
    }

    private static void Set(object target, params object[] fields)
    {
        // Reads name and value pairs; an odd name left at the end with no value is ignored.
        for (int i = 0; i + 1 < fields.Length; i += 2) Host.SetField(target, (string)fields[i], fields[i + 1]);
    }

    // The menu's highscores button, then the SOLO tab.
    private void OpenScreen()
    {
        _list.DefineCurrentModeAndDifficulty();
        _list.DefineCurrentType("SOLO");
    }

    private string Cell(int row, string field)
    {
        return Get<Text>(_rows[row], field).text;
    }

    // What the ten rows show, "rank name score" each, blank rows at the end left out.
    private string Shown()
    {
        string[] shown = new string[10];
        for (int i = 0; i < 10; i++)
            shown[i] = (Cell(i, "_positionText") + " " + Cell(i, "_playerNameText") + " " + Cell(i, "_scoreText")).Trim();
        // Only trailing blanks go, e.g. "1 A 10 | 2 B 5 |  | " becomes "1 A 10 | 2 B 5". A blank
        // row in the middle would still show as an empty segment.
        return string.Join(" | ", shown).TrimEnd(' ', '|');
    }

    private static T2 Get<T2>(object target, string field)
    {
        return (T2)Host.GetField(target, field);
    }

    private static void Click(Component c)
    {
        ((IPointerClickHandler)c).OnPointerClick(new PointerEventData(EventSystem.current));
    }

    // Picks a toggle of a group: the others go off first, as Unity's ToggleGroup does.
    private void Pick(int pick, int first, int last)
    {
        // Groups are 0 to 2 (survival, collect, life count) and 3 to 6 (easy, normal, hard,
        // nexus). The others are set off directly, without a click, before the chosen toggle is
        // clicked.
        for (int i = first; i <= last; i++)
            if (i != pick) _toggles[i].LinkedToggle.isOn = false;
        Click(_toggles[pick].LinkedToggle);
    }

    [Fact]
    public void ARunsScoreTakesItsPlaceAndTheBoardIsKeptAfterARestart()
    {
        PlayerPrefs.SetString("PlayerName", "Ann");
        Scene(T.MENU);
        float[] times = { 30f, 10f, 50f, 20f, 40f, 60f, 70f, 80f, 90f, 100f };
        // Trace: 30 goes to 0, then 10 below it to 1, 50 on top to 0, 20 to 2 (50, 30, 20, 10), 40
        // to 1, and each of 60 to 100 on top. That leaves ten entries, 100 down to 10.
        int[] places = { 0, 1, 0, 2, 1, 0, 0, 0, 0, 0 };
        for (int i = 0; i < times.Length; i++)
            Assert.Equal(places[i], _hsm.SaveScoresInTheList(times[i], 1.5f, T.SOLO, M.SURVIVAL, D.EASY));
        // The board is full and 10 does no better than the last 10, so it is refused with -1.
        Assert.Equal(-1, _hsm.SaveScoresInTheList(10f, 0f, T.SOLO, M.SURVIVAL, D.EASY));
        // 10.5 beats the last 10, takes place 9 and pushes the 10 off.
        Assert.Equal(9, _hsm.SaveScoresInTheList(10.5f, 0f, T.SOLO, M.SURVIVAL, D.EASY));
        Assert.Equal(3, _hsm.SaveScoresInTheList(80f, 0f, T.SOLO, M.SURVIVAL, D.EASY)); // after the 80 already there
        // The points form, on its own board: the bonus is added to the total.
        Assert.Equal(0, _hsm.SaveScoresInTheList(250, 50f, T.COOP, M.COLLECT, D.HARD));

        Restart();
        Scene(T.MENU);
        _hsm.LoadHighScoresList(T.SOLO, M.SURVIVAL, D.EASY);
        List<HighScore> board = _hsm.CurrentLoadedHighScoreList;
        float[] kept = { 100f, 90f, 80f, 80f, 70f, 60f, 50f, 40f, 30f, 20f };
        for (int i = 0; i < 10; i++) Assert.Equal(kept[i], board[i].Score);
        Assert.Equal("Ann", board[0].UserName);
        // Total is the score plus its bonus: 100 + 1.5.
        Assert.Equal(101.5f, board[0].TotalScore);
        Assert.Equal(80f, board[3].TotalScore); // the later 80 has no bonus
        _hsm.LoadHighScoresList(T.COOP, M.COLLECT, D.HARD);
        // Points board total: 250 + 50.
        Assert.Equal(300f, _hsm.CurrentLoadedHighScoreList[0].TotalScore);
    }

    [Fact]
    public void TheRunsEntryIsRenamedAtRunEnd()
    {
        Scene(T.SOLO, M.LIFE_COUNT, D.HARD);
        _hsm.SaveScoresInTheList(50f, 0f, T.SOLO, M.LIFE_COUNT, D.HARD);
        // 20 ranks below 50, so the run's index is 1, the entry ChangePlayerName renames.
        _gp.HighscoreIndex = _hsm.SaveScoresInTheList(20f, 0f, T.SOLO, M.LIFE_COUNT, D.HARD);
        Text typed = Make<Text>("Typed");
        typed.text = "Zed";
        _im.ChangePlayerName(typed);

        Assert.Equal("PLAYER NAME : Zed", Get<Text>(_im, "_runEndPlayerNameText").text);
        Restart();
        Scene(T.MENU);
        _hsm.LoadHighScoresList(T.SOLO, M.LIFE_COUNT, D.HARD);
        // Only the run's own entry is renamed; the 50 above it keeps its name.
        Assert.NotEqual("Zed", _hsm.CurrentLoadedHighScoreList[0].UserName);
        Assert.Equal("Zed", _hsm.CurrentLoadedHighScoreList[1].UserName);
        Assert.Equal("Zed", SecurePlayerPrefs.GetString("LastRunEndPlayerName", "password"));
    }

    [Fact]
    public void TheBestScoreIsShownOnItsSceneButtonAndANewRecordIsHintedDuringARun()
    {
        Scene(T.MENU);
        _hsm.SaveScoresInTheList(2.5f, 0f, T.SOLO, M.SURVIVAL, D.EASY);
        _hsm.SaveScoresInTheList(30, 0f, T.SOLO, M.COLLECT, D.EASY);
        Text best = Make<Text>("Best");
        Host.Build(() =>
        {
            GameObject button = new GameObject("SoloSurvivalEasy");
            button.AddComponent<Animator>();
            button.AddComponent<Button>();
            Add<SceneAccessButtonUIScript>(button, "_lockImage", Make<Image>("Lock"), "_lockImageText", best, "_sceneName", GameplayManagerScript.Scene_Name.SOLO_SURVIVAL_EASY);
        });
        // A survival best is shown as seconds with two decimals.
        Assert.Equal("BEST TIME : 2.50 SEC", best.text);

        // A time mode: the hint shows once the best time has passed.
        Restart();
        Scene(T.SOLO, M.SURVIVAL, D.EASY);
        // 2.4 s has not yet passed the 2.5 s best. The next 0.2 s takes the run to 2.6 s, past it.
        Host.Seconds(2.4f);
        Assert.DoesNotContain("Show", _recordHint.Triggers);
        Host.Seconds(0.2f);
        Assert.Contains("Show", _recordHint.Triggers);

        // Collect: the hint shows when the points pass the best.
        Restart();
        Scene(T.SOLO, M.COLLECT, D.EASY);
        PlayerShipControlScript.Player_ID solo = PlayerShipControlScript.Player_ID.PLAYER_SOLO;
        // Taken in a row, the second counts twice (30, the best, not passed), the third three times.
        _gp.IncrementScore(20, Vector3.zero, solo);
        _gp.IncrementScore(5, Vector3.zero, solo);
        Assert.DoesNotContain("Show", _recordHint.Triggers);
        // Running sum: 20, then 5 counted twice makes 30 (equal to the best, not past it), then 10
        // counted three times makes 60, past 30.
        _gp.IncrementScore(10, Vector3.zero, solo);
        Assert.Contains("Show", _recordHint.Triggers);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheCollectRecordHintKeepsToTheRunsBoardWhicheverBoardIsViewed()
    {
        Scene(T.MENU);
        _hsm.SaveScoresInTheList(60, 0f, T.SOLO, M.COLLECT, D.EASY);
        Restart();
        Scene(T.SOLO, M.COLLECT, D.EASY);
        _list.gameObject.SetActive(true); // the pause menu's highscores, on the empty life count board
        // Index 2 is the life count toggle, whose board is empty.
        Pick(2, 0, 2);
        _list.gameObject.SetActive(false);
        PlayerShipControlScript.Player_ID solo = PlayerShipControlScript.Player_ID.PLAYER_SOLO;
        _gp.IncrementScore(10, Vector3.zero, solo);
        Assert.DoesNotContain("Show", _recordHint.Triggers);
        // 10 + 60 × 2 = 130 passes the collect board's 60. Measured against the empty life count
        // board being viewed, the first 10 would already have shown the hint.
        _gp.IncrementScore(60, Vector3.zero, solo);
        Assert.Contains("Show", _recordHint.Triggers);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ResettingAllBoardsRefreshesTheOpenList()
    {
        Scene(T.MENU, steam: false); // a scene without the Steamworks manager
        _hsm.SaveScoresInTheList(12.5f, 0f, T.SOLO, M.SURVIVAL, D.EASY);
        _hsm.SaveScoresInTheList(40, 0f, T.COOP, M.COLLECT, D.NEXUS);
        OpenScreen();
        Assert.Equal("1", Cell(0, "_positionText"));
        _list.gameObject.SetActive(false); // closed and opened again
        _list.gameObject.SetActive(true);

        // Opens the default screen on the highscores choice, then confirms it. The open list must
        // then show no rows.
        _im.LaunchDefaultScreenHighscores();
        _im.ExecuteSetToDefaultFunction();
        Assert.Equal("", Shown());
        Assert.Equal(0f, _hsm.GetHighestScore(T.COOP, M.COLLECT, D.NEXUS));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheScreenShowsTheChosenBoardAndTheModsOfARow()
    {
        PlayerPrefs.SetString("PlayerName", "Ann");
        Scene(T.MENU);
        _hsm.SaveScoresInTheList(12.5f, 0f, T.SOLO, M.SURVIVAL, D.EASY);
        Mods mods = new Mods();
        mods.BigHitBox = true;
        mods.TimeBomb = true;
        _pm.CurrentMods = mods;
        _hsm.SaveScoresInTheList(250, 50f, T.SOLO, M.COLLECT, D.HARD);
        _hsm.SaveScoresInTheList(120, -20f, T.SOLO, M.COLLECT, D.HARD);
        _hsm.SaveScoresInTheList(99, 0f, T.COOP, M.COLLECT, D.HARD);

        OpenScreen();
        Assert.Equal("HIGHSCORES - SOLO", _header.text);
        // Survival times are shown with two decimals.
        Assert.Equal("1 Ann 12.50", Shown());
        Assert.Equal("0.00", Cell(0, "bonusMalusText"));
        Assert.Equal(DateTime.Now.Date.ToString("dd/MM/yyyy"), Cell(0, "_dateText"));

        Pick(1, 0, 2);
        Pick(5, 3, 6);
        // Points rows show totals: 250 + 50 = 300, and 120 − 20 = 100.
        Assert.Equal("1 Ann 300 | 2 Ann 100", Shown());
        Assert.Equal("50", Cell(0, "bonusMalusText"));
        Assert.Equal("-20", Cell(1, "bonusMalusText"));
        _list.DefineCurrentType("COOP");
        Assert.Equal("HIGHSCORES - COOP", _header.text);
        Assert.Equal("1 Ann 99", Shown());
        // The COOP row was saved while mods were set, yet it has a bonus of zero. It gets no mods
        // button, and clicking it opens no panel.
        Assert.False(_rows[0].DisplayModsButtonImage.activeSelf);
        Click(_rows[0].GetComponent<Button>());
        Assert.False(_modsPanel.gameObject.activeSelf); // no bonus, nothing to show

        _list.DefineCurrentType("SOLO");
        // Row 1 is the 100 entry, saved with BigHitBox and TimeBomb.
        Click(_rows[1].GetComponent<Button>());
        Assert.True(_modsPanel.gameObject.activeSelf);
        Assert.True(Get<Toggle>(_modsPanel, "_bigHitBoxToggle").isOn && Get<Toggle>(_modsPanel, "_timeBombToggle").isOn);
        Assert.False(Get<Toggle>(_modsPanel, "_noRespawnToggle").isOn);
        // While the panel is open, the clicked row moves to sibling 0 and the other rows fade to
        // alpha 0.1. Hiding the panel puts both back and selects the clicked row again.
        Assert.Equal(0, _rows[1].transform.GetSiblingIndex());
        Assert.Equal(0.1f, _rows[0].LinkedCanvasGroup.alpha);
        _modsPanel.HideModsInfo();
        Assert.False(_modsPanel.gameObject.activeSelf);
        Assert.Equal(1, _rows[1].transform.GetSiblingIndex());
        Assert.Equal(1f, _rows[0].LinkedCanvasGroup.alpha);
        Assert.Same(_rows[1].gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.Empty(Host.Exceptions);
    }

    // The signed-in player's score on an online board (-1: none), with its details in _details.
    private int Online(string board)
    {
        int score;
        // "Me" is the name the tests give SteamHost.User for the signed-in player.
        return SteamHost.GetEntry(board, "Me", out score, out _details) ? score : -1;
    }

    // Ranks 1.. of a board, best first, each player named P01, P02 ...
    private static void Players(string board, int count, int best)
    {
        for (int i = 0; i < count; i++)
            SteamHost.SetEntry(board, "P" + (i + 1).ToString("00"), best - i * 100, new int[11]);
    }

    [Fact]
    public void OnlineShowsThePageAroundThePlayerElseTheTopTenElseNoHighscore()
    {
        Players("SOLO_SURVIVAL_EASY", 20, 2000);
        // Details: 100 as the first value gives a 1.00 bonus, and the 1 that follows gives the row
        // a mods button.
        SteamHost.SetEntry("SOLO_SURVIVAL_EASY", "Me", 1250, 100, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0);
        Players("SOLO_COLLECT_EASY", 3, 500);
        SteamHost.User = "Me";
        Restart();
        Scene(T.MENU);
        OpenScreen();
        Assert.Equal("HIGHSCORES - SOLO- LOCAL", _header.text);
        _list.SwitchFilter();
        Host.Frames(10);
        Assert.Equal("HIGHSCORES - SOLO- ONLINE", _header.text);
        Assert.Equal("LOCAL", _buttonText.text);
        // 1250 ranks 9th, after P08's 1300 and before P09's 1200. The page shows ranks 5 to 14
        // with the player on the fifth row. Online survival scores are divided by 100, so 1250
        // shows as 12.50.
        Assert.Equal("5 P05 16.00 | 6 P06 15.00 | 7 P07 14.00 | 8 P08 13.00 | 9 Me 12.50 | 10 P09 12.00 | 11 P10 11.00 | 12 P11 10.00 | "
            + "13 P12 9.00 | 14 P13 8.00", Shown());
        Assert.Equal("1.00", Cell(4, "bonusMalusText"));
        Assert.True(_rows[4].DisplayModsButtonImage.activeSelf);
        Assert.Equal(FontStyle.Bold, Get<Text>(_rows[4], "_playerNameText").fontStyle);
        Assert.Equal(FontStyle.Normal, Get<Text>(_rows[3], "_playerNameText").fontStyle);

        Pick(1, 0, 2); // the player has no collect entry: the top ten
        Host.Frames(10);
        // Points boards show their scores unscaled: 500, not 5.00.
        Assert.Equal("1 P01 500 | 2 P02 400 | 3 P03 300", Shown());

        Pick(2, 0, 2); // nobody on this board
        Host.Frames(10);
        Assert.Equal("No Highscore found.", _loadingText.text);
        Assert.Empty(Host.Exceptions);
    }

    // Signed in as Me, the menu's highscores screen on the online boards.
    private void OpenOnline()
    {
        SteamHost.User = "Me";
        Restart();
        Scene(T.MENU);
        OpenScreen();
        _list.SwitchFilter();
        Host.Frames(10);
    }

    [Fact]
    public void OnlinePagesGoUpAndDownByTen()
    {
        Players("SOLO_SURVIVAL_EASY", 25, 3000);
        OpenOnline();
        // Me has no entry, so the top ten show; 3000 shows as 30.00.
        Assert.StartsWith("1 P01 30.00 |", Shown());

        Host.Tap(KeyCode.N);
        Host.Frames(10);
        Assert.StartsWith("11 P11 20.00 |", Shown());
        // Ranks 11 to 20: P20 is 3000 − 19 × 100 = 1100, shown as 11.00.
        Assert.EndsWith("| 20 P20 11.00", Shown());
        Assert.True(_list.ChangeUpPage.activeSelf && _list.ChangeDownPage.activeSelf);

        Host.Tap(KeyCode.N);
        Host.Frames(10);
        Assert.Equal("21 P21 10.00 | 22 P22 9.00 | 23 P23 8.00 | 24 P24 7.00 | 25 P25 6.00", Shown());
        Assert.False(_list.ChangeDownPage.activeSelf);

        // Ranks 21 to 25 fill only half a page, so the down arrow is hidden and N stays put.
        Host.Tap(KeyCode.N); // the last page is not full: no further
        Host.Frames(10);
        Assert.StartsWith("21 P21 10.00 |", Shown());
        Host.Tap(KeyCode.B);
        Host.Frames(10);
        Assert.StartsWith("11 P11 20.00 |", Shown());
        Host.Tap(KeyCode.B);
        Host.Frames(10);
        Assert.StartsWith("1 P01 30.00 |", Shown());
        Assert.False(_list.ChangeUpPage.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void NearTheTopThePageAroundThePlayerIsFullAndPagesGoByTen()
    {
        Players("SOLO_SURVIVAL_EASY", 13, 2000);
        SteamHost.SetEntry("SOLO_SURVIVAL_EASY", "Me", 1750, new int[11]); // rank 4 of 14
        OpenOnline();
        // 1750 ranks 4th, after 2000, 1900 and 1800. Centring the page on it would start before
        // rank 1, so ranks 1 to 10 show instead.
        Assert.StartsWith("1 P01 20.00 | 2 P02 19.00 | 3 P03 18.00 | 4 Me 17.50 |", Shown());
        Assert.EndsWith("| 10 P09 12.00", Shown());
        Assert.True(_list.ChangeDownPage.activeSelf);

        Host.Tap(KeyCode.N);
        Host.Frames(10);
        // The next page starts at rank 11, which is P10 at 1100, and ends at rank 14.
        Assert.Equal("11 P10 11.00 | 12 P11 10.00 | 13 P12 9.00 | 14 P13 8.00", Shown());
        Host.Tap(KeyCode.B);
        Host.Frames(10);
        Assert.StartsWith("1 P01 20.00 |", Shown());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EveryBoardsBestAndEachNewFirstPlaceAreUploadedWithTheirDetails()
    {
        Scene(T.MENU);
        Mods mods = new Mods();
        mods.NoRespawn = true;
        _pm.CurrentMods = mods;
        _hsm.SaveScoresInTheList(12.5f, 2.25f, T.SOLO, M.SURVIVAL, D.EASY); // saved offline
        _hsm.SaveScoresInTheList(33f, 0f, T.COOP, M.LIFE_COUNT, D.NEXUS);
        SteamHost.User = "Me";
        Restart();
        Scene(T.MENU); // signed in now: the game sends each board's best, the empty boards between skipped
        // Mods are cleared before the upload frames run, so the NoRespawn flag sent below must
        // come from the saved entry.
        _pm.CurrentMods = new Mods();
        Host.Frames(60);
        // (12.5 + 2.25) × 100 = 1475.
        Assert.Equal(1475, Online("SOLO_SURVIVAL_EASY"));
        // 225 is the 2.25 bonus times 100. The lone 1 at index 8 is what NoRespawn, the only mod
        // set, yields.
        Assert.Equal(new int[] { 225, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0 }, _details);
        // 33 × 100 = 3300.
        Assert.Equal(3300, Online("COOP_LIFE_COUNT_NEXUS"));
        Assert.Equal(-1, Online("SOLO_SURVIVAL_NORMAL"));

        _hsm.SaveScoresInTheList(40, 5f, T.SOLO, M.COLLECT, D.NEXUS); // a first place: sent at once, points unscaled
        Host.Frames(5);
        _hsm.SaveScoresInTheList(10f, 0f, T.SOLO, M.SURVIVAL, D.EASY); // a second place: not sent
        Host.Frames(5);
        // Points go up unscaled with the bonus added: 40 + 5 = 45.
        Assert.Equal(45, Online("SOLO_COLLECT_NEXUS"));
        Assert.Equal(5, _details[0]);
        // The 10 s second place left the online 1475 untouched.
        Assert.Equal(1475, Online("SOLO_SURVIVAL_EASY"));
    }

    [Fact]
    public void TheRunPausesWhenTheSteamOverlayOpens()
    {
        SteamHost.User = "Me";
        Restart();
        Scene(T.SOLO, M.SURVIVAL, D.NORMAL);
        // Pausing is not allowed before 0.3 s. The overlay opened during loading takes effect once
        // loading ends.
        SteamHost.SetOverlayActive(true); // during loading: pausing is not allowed yet
        Host.Frame();
        Assert.False(_gp.IsPaused);
        Host.Seconds(0.3f); // loading ends with the overlay still open
        Assert.True(_gp.IsPaused);
        Assert.Equal(0f, Time.timeScale);

        // During the run: at once.
        Restart();
        Scene(T.SOLO, M.SURVIVAL, D.NORMAL);
        Host.Seconds(0.3f);
        Assert.False(_gp.IsPaused);
        SteamHost.SetOverlayActive(true);
        Host.Frame();
        Assert.True(_gp.IsPaused);
        // Opened during the run, the overlay pauses at once, and the Steamworks manager reports
        // it.
        Assert.True(_steam.SteamOverlayActivated);
        Assert.Empty(Host.Exceptions);
    }
}
