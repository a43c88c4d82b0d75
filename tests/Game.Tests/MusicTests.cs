/*
 * Builds a small menu scene of sound, interface, gameplay and game managers, then drives frames,
 * time, keys and pointer events through Host to check the music from end to end. MenuObjects
 * creates every object and stores the ones the tests read in fields, so after a reload those
 * fields point at the new scene's copies and tests compare them with references saved earlier.
 * Clips are cached by name across builds, so clip references and clip names stay comparable
 * between scene loads. PlayerPrefs such as SongEnableInfo and the volumes are written before
 * BuildMenu or LoadLevel, because the managers read them as the scene comes up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The music: the playlist, its screen, the volumes and the sound effects.
public class MusicTests : GameTest
{
    /// <summary>
    /// Set by each call to MenuObjects; a scene reload overwrites them with the new scene's
    /// objects, which is why reload tests copy the old ones into locals first.
    /// </summary>
    private GameManagerScript _gm;
    private SoundManagerScript _sound;
    private InterfaceManagerScript _ui;
    private AudioSource _bgm;
    private Animator _songHint;
    private Text _hintArtist, _hintTitle, _musicVolume, _fxVolume;
    private SongListUIPanelScript _panel;
    private Button _back;
    /// <summary>
    /// Clips keyed by name; FXSource matches sources by clip reference and PlayingSong by clip
    /// name, so both rely on the same AudioClip object for each name across builds.
    /// </summary>
    private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

    // Song i lasts 10 + i seconds.
    private Playlist MakePlaylist(int count)
    {
        // Song i gets Title i, Artist i and clip "song" + i, so PlayingSong can turn a clip name
        // back into an index; the clip has 100 * (10 + i) samples at 100 Hz, e.g. song 3 has 1300
        // samples, which is 13 seconds.
        Playlist playlist = new Playlist();
        for (int i = 0; i < count; i++)
        {
            Song song = new Song();
            song.SongName = "Title" + i;
            song.SongArtistName = "Artist" + i;
            // The same clip asset in every load of the scene.
            if (!_clips.ContainsKey("song" + i)) _clips["song" + i] = AudioClip.Create("song" + i, 100 * (10 + i), 1, 100, false);
            song.SongClip = _clips["song" + i];
            playlist.SongsList.Add(song);
        }
        return playlist;
    }

    /// <summary>
    /// One-second effect clip, 100 samples at 100 Hz, cached like the songs; the effect test waits
    /// two seconds and expects such a clip to have finished.
    /// </summary>
    private AudioClip Clip(string name)
    {
        if (!_clips.ContainsKey(name)) _clips[name] = AudioClip.Create(name, 100, 1, 100, false);
        return _clips[name];
    }

    /// <summary>
    /// Creates the component through Make and parents it under the given object, used for the song
    /// hint and the playlist row's texts and images.
    /// </summary>
    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        T c = Make<T>(name);
        c.transform.SetParent(parent.transform);
        return c;
    }

    // The objects of a menu scene that the music looks up; the playlist panel when asked, and the
    // options panel (ParametersManager and its texts) when asked.
    private void MenuObjects(int songCount, bool withPanel, bool withParameters, bool run = false)
    {
        // The game type starts as MENU; only a run build switches it to SOLO below.
        GameplayManagerScript gameplay = Make<GameplayManagerScript>("Gameplay", "_currentGameType", GameplayManagerScript.Current_Game_Type.MENU);
        // The music source is on the sound manager's own GameObject, next to any effect sources
        // there, so FXSource must exclude it by reference.
        GameObject soundGO = new GameObject("SoundManager");
        _bgm = soundGO.AddComponent<AudioSource>();
        _sound = Add<SoundManagerScript>(soundGO, "_BGMSource", _bgm, "_songsPlaylist", MakePlaylist(songCount),
            "_navigationClip", Clip("navigation"), "_validationClip", Clip("validation"), "_cancelClip", Clip("cancel"),
            "_showNotificationClip", Clip("notification"), "_dashingBlockDestructionClip", Clip("dashingBlock"),
            "_octahedronTakenClip", Clip("orb"), "_nexusWarningClip", Clip("nexusWarning"), "_vortexClip", Clip("vortex"),
            "_meteoroidMoveClip", Clip("meteoroidMove"), "_meteoroidImpactClip", Clip("meteoroidImpact"));
        // The hint animator gets a parent so the first test can check that the holder object is
        // active.
        GameObject hintHolder = new GameObject("SongHintHolder");
        _songHint = Child<Animator>(hintHolder, "SongHint");
        _hintArtist = Make<Text>("HintArtist");
        _hintTitle = Make<Text>("HintTitle");
        _musicVolume = Make<Text>("MusicVolume");
        _fxVolume = Make<Text>("FXVolume");
        // The generated row list starts empty; LoadAllSongsPanel fills it, and Row reads it by
        // index.
        _ui = Make<InterfaceManagerScript>("Interface", "_playingSongHintAnimator", _songHint, "_playingArtistNameText", _hintArtist,
            "_playingSongNameText", _hintTitle, "_generatedSongUIFields", new List<SongUIFieldScript>(),
            "_MenuRootCanvas", Make<CanvasGroup>("MenuRoot"), "_currentMusicVolumeText", _musicVolume, "_currentFXVolumeText", _fxVolume,
            "_currentResolutionText", Make<Text>("Resolution"), "_currentDisplayModeText", Make<Text>("DisplayMode"),
            "_currentGraphicsQualityText", Make<Text>("Quality"));
        ParametersManagerScript parameters = withParameters ? Make<ParametersManagerScript>("Parameters") : null;
        // A run build switches to SOLO and adds the pause and black panel animators plus the
        // colour and gradient lists, as the async reload test loads a solo level.
        if (run)
        {
            Host.SetField(gameplay, "_currentGameType", GameplayManagerScript.Current_Game_Type.SOLO);
            Host.SetField(_ui, "_pauseMenuAnimator", Make<CanvasGroup>("Pause").gameObject.AddComponent<Animator>());
            Host.SetField(_ui, "_transitionBlackPanelAnimator", Make<Animator>("BlackPanel"));
            List<Gradient> gradients = new List<Gradient>();
            // Twenty-one gradients: the first seven become the base list, matching the seven
            // colours below, and all twenty-one the fusion list.
            for (int i = 0; i < 21; i++) gradients.Add(new Gradient());
            Host.SetField(parameters, "_colourList", new List<Color> { Color.blue, Color.cyan, Color.green, Color.red, Color.magenta, Color.yellow, Color.white });
            Host.SetField(parameters, "_baseGradientList", gradients.GetRange(0, 7));
            Host.SetField(parameters, "_FusionGradientList", gradients);
        }
        // The EventSystem gives EventSystem.current for the pointer events and selection checks
        // the panel tests use.
        if (withPanel)
        {
            Make<EventSystem>("EventSystem");
            _back = Make<Button>("PlaylistBack");
            _back.tag = "NavigableUIElement";
            GameObject panelGO = new GameObject("SongList");
            // The row is the panel's template and sits under the panel itself, which is why a test
            // can find it with GetComponentInChildren.
            GameObject row = new GameObject("Row");
            row.tag = "NavigableUIPlaylistScrollElement";
            row.transform.SetParent(panelGO.transform);
            Button rowButton = row.AddComponent<Button>();
            GameObject toggleGO = new GameObject("Toggle");
            toggleGO.transform.SetParent(row.transform);
            SongUIToggleScript toggle = Add<SongUIToggleScript>(toggleGO, "_linkedToggle", toggleGO.AddComponent<Toggle>());
            SongUIFieldScript field = Add<SongUIFieldScript>(row, "_linkedToggleScript", toggle, "_artistText", Child<Text>(row, "Artist"),
                "_songText", Child<Text>(row, "Title"), "_separator", Child<Image>(row, "Separator"), "_selectionField", Child<Image>(row, "Field"),
                "_selectionHint", Child<Image>(row, "SelectionHint"), "_playHint", Child<Image>(row, "PlayHint"));
            // A persistent click listener, so a pointer click on the row's button calls
            // PlayLinkedSong, as the row-press test needs.
            rowButton.onClick.AddPersistentListener(field.PlayLinkedSong);
            _panel = Add<SongListUIPanelScript>(panelGO, "_songPanelPrefab", row, "_playlistBackButton", _back);
            Host.SetField(_ui, "_songListPanel", _panel);
        }
        // Built last because it references every other manager; parameters stay null unless asked
        // for.
        _gm = Make<GameManagerScript>("GameManager", "_soundManager", _sound, "_interfaceManager", _ui, "_gameplayManager", gameplay,
            "_parametersManager", parameters);
    }

    /// <summary>
    /// Runs MenuObjects through Host.Build and then one frame; the tests read PlayingSong right
    /// after, so the music must already be playing by then.
    /// </summary>
    private void BuildMenu(int songCount, bool withPanel = false, bool withParameters = false)
    {
        Host.Build(() => MenuObjects(songCount, withPanel, withParameters));
        Host.Frame();
    }

    /// <summary>
    /// Asserts the music is playing, then parses the index after the four-character "song" prefix,
    /// e.g. "song12" gives 12.
    /// </summary>
    private int PlayingSong()
    {
        Assert.True(_bgm.isPlaying);
        return int.Parse(_bgm.clip.name.Substring(4));
    }

    private SongUIFieldScript Row(int i)
    {
        return _ui.GeneratedSongUIFields[i];
    }

    [Fact]
    public void EnabledSongsPlayOneAfterAnotherAndTheirNamesShow()
    {
        // One character per song index; the '0' at index 1 disables song 1, and the same string is
        // saved back as toggles change.
        PlayerPrefs.SetString("SongEnableInfo", "1011");
        BuildMenu(4);

        List<int> played = new List<int>();
        played.Add(PlayingSong());
        Assert.Equal("Artist" + played[0], _hintArtist.text);
        Assert.Equal("Title" + played[0], _hintTitle.text);
        Assert.True(_songHint.transform.parent.gameObject.activeSelf);
        Assert.Equal("Show", _songHint.LastTrigger);

        for (int i = 0; i < 3; i++)
        {
            // Waits the length of the song last seen plus 0.1 s, e.g. 12.1 s after song 2, so the
            // next song has just begun.
            Host.Seconds(10 + played[played.Count - 1] + 0.1f);
            played.Add(PlayingSong());
            Assert.Equal("Title" + played[played.Count - 1], _hintTitle.text);
        }

        // Song 1 is disabled: the order goes round 0, 2, 3 from the random first one.
        List<int> order = new List<int> { 0, 2, 3 };
        // Each song must be the entry after the previous one in 0, 2, 3, wrapping round: after 3
        // comes order[(2 + 1) % 3] = 0.
        for (int i = 1; i < played.Count; i++)
            Assert.Equal(order[(order.IndexOf(played[i - 1]) + 1) % 3], played[i]);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ThePlaylistScreenListsTheSongsAndPlaysAPressedRow()
    {
        // Song 1 is off, so row 1's toggle must show off while rows 0 and 2 show on.
        PlayerPrefs.SetString("SongEnableInfo", "101");
        BuildMenu(3, true);
        _panel.LoadAllSongsPanel();
        Host.Frame();

        Assert.Equal(3, _ui.GeneratedSongUIFields.Count);
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(i, Row(i).SongID);
            Assert.Equal("Artist" + i, Row(i).ArtistText.text);
            Assert.Equal("Title" + i, Row(i).SongText.text);
            Assert.Equal(i != 1, Row(i).LinkedToggleScript.LinkedToggle.isOn);
        }
        // Navigation forms a loop: back button down to the first row, rows down in order, last row
        // down to the back button, and back button up to the last row.
        Selectable first = Row(0).GetComponent<Selectable>(), last = Row(2).GetComponent<Selectable>();
        Assert.Same(_back, first.navigation.selectOnUp);
        Assert.Same(Row(1).GetComponent<Selectable>(), first.navigation.selectOnDown);
        Assert.Same(first, Row(1).GetComponent<Selectable>().navigation.selectOnUp);
        Assert.Same(_back, last.navigation.selectOnDown);
        Assert.Same(first, _back.navigation.selectOnDown);
        Assert.Same(last, _back.navigation.selectOnUp);

        // Hidden and shown again, the rows still mark the song, one played while hidden too.
        _panel.gameObject.SetActive(false);
        // The song changes while the panel is inactive; on reactivation row 1 must already show
        // its play hint.
        _sound.PlaySpecificSong(1);
        _panel.gameObject.SetActive(true);
        Assert.True(Row(1).PlayHint.enabled);

        // A press on a row plays its song, even a disabled one; the playing row shows it.
        foreach (int pressed in new int[] { 1, 2 })
        {
            // The click goes to the row's Button, whose persistent listener plays the linked song;
            // pressing 1, a disabled song, must still play it.
            Row(pressed).GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
            Host.Frame();
            Assert.Equal(pressed, PlayingSong());
            Assert.Equal("Title" + pressed, _hintTitle.text);
            // Only the pressed row shows the play hint; the previous row's hint goes off.
            for (int i = 0; i < 3; i++)
                Assert.Equal(i == pressed, Row(i).PlayHint.enabled);
        }
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SongsAreEnabledOneByOneOrAllAtOnceAndKeptAfterARestart()
    {
        BuildMenu(3, true);
        _panel.LoadAllSongsPanel();
        Host.Frame();
        int playing = PlayingSong();
        // With all three songs on, the next enabled song after the playing one is the following
        // index, e.g. playing 2 gives 0.
        int other = (playing + 1) % 3;

        // Disabling the playing song goes on with the next enabled one; the flag is saved.
        Row(playing).LinkedToggleScript.OnPointerClick(new PointerEventData(EventSystem.current));
        Host.Frame();
        Assert.False(Row(playing).LinkedToggleScript.LinkedToggle.isOn);
        Assert.Equal(other, PlayingSong());
        // The saved string holds '0' at the disabled song's index.
        Assert.Equal('0', PlayerPrefs.GetString("SongEnableInfo")[playing]);

        // Any song on: all off, the music stops.
        _panel.EnableOrDisableAllSongs();
        Host.Frame();
        // All three characters flip to '0' at once, and the music source stops.
        Assert.Equal("000", PlayerPrefs.GetString("SongEnableInfo"));
        Assert.False(_bgm.isPlaying);
        for (int i = 0; i < 3; i++)
            Assert.False(Row(i).LinkedToggleScript.LinkedToggle.isOn);

        // After a restart nothing plays; enabling one song with no music starts it.
        Restart();
        BuildMenu(3, true);
        _panel.LoadAllSongsPanel();
        Host.Frame();
        Assert.False(_bgm.isPlaying);
        // Turning a song on while no music plays starts that song at once, and saves "001".
        Row(2).LinkedToggleScript.OnPointerClick(new PointerEventData(EventSystem.current));
        Host.Frame();
        Assert.Equal(2, PlayingSong());
        Assert.Equal("001", PlayerPrefs.GetString("SongEnableInfo"));

        // All off again, then all on: the defaults, and a song plays.
        _panel.EnableOrDisableAllSongs();
        _panel.EnableOrDisableAllSongs();
        Host.Frame();
        Assert.Equal("111", PlayerPrefs.GetString("SongEnableInfo"));
        Assert.True(_bgm.isPlaying);
        for (int i = 0; i < 3; i++)
            Assert.True(Row(i).LinkedToggleScript.LinkedToggle.isOn);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheListScrollsOneRowAtATimeAndBringsTheSelectedRowIntoView()
    {
        // Ten rows give enough to scroll; the first row is selected and two frames let navigation
        // checking start before keys are tapped.
        BuildMenu(10, true);
        _panel.LoadAllSongsPanel();
        _ui.StartCheckingNavigationInputs();
        _ui.SelectUIElement(Row(0).gameObject);
        Host.Frames(2);
        RectTransform panel = _panel.GetComponent<RectTransform>();

        // Up from the first row reaches the back button, up again the last row, scrolled into view.
        Step(KeyCode.UpArrow);
        Assert.Same(_back.gameObject, EventSystem.current.currentSelectedGameObject);
        Step(KeyCode.UpArrow);
        Assert.Same(Row(9).gameObject, EventSystem.current.currentSelectedGameObject);
        // The asserted offsets go up in steps of 100: row 9 gives 400, row 6 gives 100, and row 0
        // gives 0.
        Assert.Equal(400f, panel.anchoredPosition.y);
        Step(KeyCode.DownArrow);
        Step(KeyCode.DownArrow);
        Assert.Same(Row(0).gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.Equal(0f, panel.anchoredPosition.y);
        for (int i = 0; i < 6; i++)
            Step(KeyCode.DownArrow);
        Assert.Same(Row(6).gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.Equal(100f, panel.anchoredPosition.y);

        // The mouse wheel moves one row a turn, and stops with the last row in view.
        List<float> seen = new List<float>();
        // Each turn is applied for one frame and then cleared, so it counts once; a negative turn
        // scrolls down by 100 and a positive one up, e.g. from 100 the first -1 gives 200.
        foreach (float turn in new float[] { -1f, 1f, -1f, -1f, -1f, -1f, 1f })
        {
            Host.SetAxis("Mouse ScrollWheel", turn);
            Host.Frame();
            Host.SetAxis("Mouse ScrollWheel", 0f);
            Host.Frame();
            seen.Add(panel.anchoredPosition.y);
        }
        // The sixth value stays at 400, so a further downward turn past that offset does nothing.
        Assert.Equal(new List<float> { 200f, 100f, 200f, 300f, 400f, 400f, 300f }, seen);

        _panel.GoToTheBottom();
        Assert.Equal(300f, panel.anchoredPosition.y);
        _panel.GoToTheTop();
        Assert.Equal(0f, panel.anchoredPosition.y);

        // Dragged past the first or the last row, the list picks that row.
        foreach (int row in new int[] { 0, 9 })
        {
            // -250 lies above the first row and 1250 below the last; CheckCurrentTop must then
            // select row 0 or row 9.
            panel.anchoredPosition = new Vector2(0f, row == 0 ? -250f : 1250f);
            _panel.CheckCurrentTop();
            Host.Frame();
            Assert.Same(Row(row).gameObject, EventSystem.current.currentSelectedGameObject);
        }

        // Loaded again, the panel keeps one grid layout, as Unity allows no second one.
        _panel.LoadAllSongsPanel();
        Assert.Single(_panel.GetComponents<GridLayoutGroup>());
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Taps the key and lets a quarter second of game time pass, so each scrolling step is one tap
    /// followed by that wait.
    /// </summary>
    private static void Step(KeyCode key)
    {
        Host.Tap(key);
        Host.Seconds(0.25f);
    }

    [Fact]
    public void TheSavedVolumesSetTheMusicAndTheSounds()
    {
        // Volumes are saved as whole steps and applied as tenths: 3 gives 0.3 for the music and 7
        // gives 0.7 for the effects.
        PlayerPrefs.SetInt("VolumeMusic", 3);
        PlayerPrefs.SetInt("VolumeFX", 7);
        BuildMenu(2, false, true);
        Assert.Equal(0.3f, _bgm.volume, 3);
        _sound.PlayValidation();
        Assert.Equal(0.7f, FXSource("validation").volume, 3);

        // Changed in the options: applied to the music and to a sound already made, and saved.
        _gm.ParametersManager.DecreaseMusicVolume();
        _gm.ParametersManager.IncreaseFXVolume();
        Assert.Equal(0.2f, _bgm.volume, 3);
        Assert.Equal(0.8f, FXSource("validation").volume, 3);
        Assert.Equal("2", _musicVolume.text);
        Assert.Equal(2, PlayerPrefs.GetInt("VolumeMusic"));
        Assert.Empty(Host.Exceptions);
    }

    private AudioSource FXSource(string clip)
    {
        // Looks only at sources on the sound manager's object, matching the cached clip by
        // reference and skipping the music source; returns null once no such source is playing.
        foreach (AudioSource source in _sound.GetComponents<AudioSource>())
            if (source.clip == Clip(clip) && source.isPlaying && source != _bgm) return source;
        return null;
    }

    [Fact]
    public void EachSoundEffectPlaysItsClipBesideTheMusic()
    {
        BuildMenu(2);
        int song = PlayingSong();
        _sound.PlayNavigation();
        _sound.PlayValidation();
        _sound.PlayCancel();
        _sound.PlayShowNotification();
        _sound.PlayDashingBlockDestruction();
        _sound.PlayOctahedronTaken();
        _sound.PlayNexusWarning();
        _sound.PlayMeteoroidImpact();
        // These two return their source, which the caller keeps in order to stop the loop later.
        AudioSource vortex = _sound.PlayVortex();
        AudioSource meteoroid = _sound.PlayMeteoroidMove();
        foreach (string clip in new string[] { "navigation", "validation", "cancel", "notification", "dashingBlock", "orb", "nexusWarning", "meteoroidImpact" })
            Assert.NotNull(FXSource(clip));
        Assert.Same(vortex, FXSource("vortex"));
        Assert.Same(meteoroid, FXSource("meteoroidMove"));
        // The music keeps the same song while every effect plays.
        Assert.Equal(song, PlayingSong());

        // The one-shot sounds end with their clip; the vortex and meteoroid loops last until stopped.
        Host.Seconds(2f);
        // The one-second navigation clip has ended after two seconds, while both loops still play.
        Assert.Null(FXSource("navigation"));
        Assert.True(vortex.isPlaying && meteoroid.isPlaying);
        _sound.StopVortex(vortex);
        _sound.StopMeteoroidMove(meteoroid);
        Assert.False(vortex.isPlaying || meteoroid.isPlaying);

        // A finished source is used again.
        int sources = _sound.GetComponents<AudioSource>().Length;
        _sound.PlayCancel();
        Assert.Equal(sources, _sound.GetComponents<AudioSource>().Length);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheMusicGoesOnAcrossAReloadThatKeepsTheSoundManager()
    {
        // The sound manager sits under another object of the scene.
        Host.RegisterScene(1, "Menu", () => { MenuObjects(3, false, false); _sound.transform.SetParent(new GameObject("Managers").transform); });
        // Loads scene 1, which runs the registered builder and fills the fields.
        Application.LoadLevel(1);
        Host.Seconds(2f);
        SoundManagerScript kept = _sound;
        AudioSource keptSource = _bgm;
        int song = PlayingSong();

        // Each reload test sets CanReload before calling a reload.
        _gm.CanReload = true;
        _gm.ExecuteReloadLevel(true);
        Host.Frames(3);

        // One sound manager, the kept one, still on the same song, now joined to the new scene.
        Assert.NotSame(kept, _sound);
        Assert.Single(Object.FindObjectsOfType<SoundManagerScript>());
        Assert.Same(kept, SoundManagerScript.Instance);
        Assert.Same(kept, _gm.SoundManager);
        Assert.True(keptSource.isPlaying);
        Assert.Equal("song" + song, keptSource.clip.name);
        // A time above 1.9 s after the two seconds played shows the song went on rather than
        // restarting.
        Assert.True(keptSource.time > 1.9f);

        // The next song is shown by the new scene's interface.
        Host.Seconds(12f);
        Assert.NotEqual("song" + song, keptSource.clip.name);
        // The new song's clip name turns into its title, e.g. "song2" gives "Title2", which must
        // appear in the new scene's hint text.
        Assert.Equal(keptSource.clip.name.Replace("song", "Title"), _hintTitle.text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AfterAReloadThatKeepsTheMusicThePlaylistMarksTheSongGoingOn()
    {
        // Only song 0 is on; its row is in the scene, as the playlist screen is laid out.
        PlayerPrefs.SetString("SongEnableInfo", "100");
        Host.RegisterScene(1, "Menu", () =>
        {
            MenuObjects(3, true, false);
            // The template row becomes row 0 of the generated list without LoadAllSongsPanel,
            // since song 0 is the only one on.
            Host.SetField(_ui, "_generatedSongUIFields", new List<SongUIFieldScript> { _panel.GetComponentInChildren<SongUIFieldScript>() });
        });
        Application.LoadLevel(1);
        Host.Seconds(2f);
        AudioSource keptSource = _bgm;
        // Song 0 is playing, so its row shows the play hint before and after the reload.
        Assert.True(Row(0).PlayHint.enabled);

        _gm.CanReload = true;
        _gm.ExecuteReloadLevel(true);
        Host.Frames(3);

        Assert.True(keptSource.isPlaying);
        Assert.Equal("song0", keptSource.clip.name);
        Assert.True(Row(0).PlayHint.enabled);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheMusicGoesOnAcrossAnAsyncReload()
    {
        // The advanced video settings on, so the run needs no camera.
        foreach (string setting in new string[] { "VideoSetting-AA", "VideoSetting-SSAO", "VideoSetting-MotionBlur" })
            PlayerPrefs.SetInt(setting, 1);
        // The music source is a child of the sound manager.
        Host.RegisterScene(1, "Solo_Survival_Easy", () =>
        {
            MenuObjects(3, false, true, true);
            // The music source is replaced by one on a child object, and the sound manager is
            // pointed at it.
            _bgm = Child<AudioSource>(_sound.gameObject, "BGM");
            Host.SetField(_sound, "_BGMSource", _bgm);
        });
        Application.LoadLevel(1);
        Host.Seconds(2f);
        AudioSource keptSource = _bgm;
        int song = PlayingSong();

        _gm.CanReload = true;
        // The async reload is given eight frames to finish before the checks.
        _gm.ExecuteReloadLevelAsync(true);
        Host.Frames(8);

        // The new game manager's sound manager still holds the kept source, which goes on with the
        // same song.
        Assert.Same(keptSource, _gm.SoundManager.BGMSource);
        Assert.Single(Object.FindObjectsOfType<SoundManagerScript>());
        Assert.Equal("song" + song, keptSource.clip.name);
        Assert.True(keptSource.time > 1.9f);
        Host.Seconds(12f);
        Assert.NotEqual("song" + song, keptSource.clip.name);
        Assert.Equal(keptSource.clip.name.Replace("song", "Title"), _hintTitle.text);
        Assert.Empty(Host.Exceptions);
    }
}
