using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

// Runs: the start, the band and its speed, the workshops, pause, the run's end and retry.
public class RunTests : GameTest
{
    private static readonly GameplayManagerScript.Current_Game_Type SOLO = GameplayManagerScript.Current_Game_Type.SOLO;
    private static readonly GameplayManagerScript.Current_Game_Mode SURVIVAL = GameplayManagerScript.Current_Game_Mode.SURVIVAL;

    [Fact]
    public void ARunStarts()
    {
        RunScene s = RunScene.Build(SOLO, SURVIVAL, 3);
        Host.Frames(3);
        // Pausing is refused until loading has finished.
        Assert.False(s.Gameplay.CanPause);
        bool loaded = false;
        float top = 0f;
        // The band's top is read when loading ends, because it moves from then on; the first
        // workshop is placed 10 above that height.
        s.WSM.OnLoadingFinished += delegate { loaded = true; top = s.LimitUp.position.y; };
        Host.Frames(12);

        Assert.Empty(Host.Exceptions);
        Assert.True(loaded);
        Assert.Contains("FadeOut", s.BlackPanel.Triggers);
        Assert.Contains("FadeIn", s.HUD.Triggers);
        Assert.True(s.Gameplay.CanPause);
        Assert.Equal(top + 10f, s.Workshops.Find(w => w.gameObject.activeSelf).transform.position.y, 3);
        float t = s.Gameplay.CurrentTime;
        Host.Seconds(1f);
        // The range allows for frames that do not land exactly on 1 s.
        Assert.InRange(s.Gameplay.CurrentTime - t, 0.95f, 1.05f);
    }

    [Fact]
    public void TheBandScrollsAndSpeedsUpInSteps()
    {
        RunScene s = RunScene.Build(SOLO, SURVIVAL, 3);
        Host.Frames(15);
        float top = s.LimitUp.position.y, shipY = s.Solo.GetPosition.y;
        Host.Seconds(1f);
        // At the start the band and the ship both move 6 units a second.
        Assert.Equal(6f, s.LimitUp.position.y - top, 1);
        Assert.Equal(6f, s.Solo.GetPosition.y - shipY, 1);

        // Every 10 s of run the speed rises by 2 (shown on the HUD); PreventSpeedUp holds it.
        Host.Seconds(9.5f);
        // Past 10 s the speed is 6 plus one step of 2.
        Assert.Equal(8f, s.Gameplay.CameraScrollingMovementSpeed);
        Assert.Equal(1, s.Gameplay.SpeedUpAmount);
        Assert.Equal("8", s.Left.text);
        s.Gameplay.PreventSpeedUp = true;
        Host.Seconds(10f);
        // Held for a further 10 s, the speed stays at 8.
        Assert.Equal(8f, s.Gameplay.CameraScrollingMovementSpeed);
        Assert.Equal(s.Gameplay.CurrentTime.ToString("F2"), s.Right.text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void WorkshopsChainWithTheirGapsAndWeights()
    {
        // A fixed seed makes the picks the same on every run.
        Random.InitState(1);
        RunScene s = RunScene.Build(SOLO, SURVIVAL, 5);
        // Gaps of 3 to 7, one per workshop.
        for (int i = 0; i < 5; i++) Host.SetField(s.Workshops[i], "_gapAfter", 3f + i);
        // Workshop 3 joins after 20 s; workshop 4 joins at once and leaves before the first pick.
        s.Workshops[3].StageList.Add(new WorkShopStage { Type = WorkShopStage.StageType.INVOKE, Time = 20f });
        s.Workshops[4].StageList.Add(new WorkShopStage { Type = WorkShopStage.StageType.INVOKE, Time = 0f });
        s.Workshops[4].StageList.Add(new WorkShopStage { Type = WorkShopStage.StageType.REMOVE, Time = 0.05f });

        // Each placement: the workshop and where it went.
        List<WorkShopScript> placed = new List<WorkShopScript>();
        List<float> ys = new List<float>();
        float[] seen = new float[5];
        for (int f = 0; f < 60 * 40; f++)
        {
            Host.Frame();
            for (int i = 0; i < 5; i++)
            {
                float y = s.Workshops[i].transform.position.y;
                // A workshop counts as placed when it is active, above -500 and at a new height
                // since the last frame, so one that stays put is counted once.
                if (s.Workshops[i].gameObject.activeSelf && y > -500f && seen[i] != y) { placed.Add(s.Workshops[i]); ys.Add(y); }
                seen[i] = y;
            }
            // At 19 s workshop 3 has not joined yet.
            if (f == 60 * 19) Assert.DoesNotContain(s.Workshops[3], s.WSM.InvokableWSScriptList);
        }
        Assert.Empty(Host.Exceptions);
        Assert.Contains(s.Workshops[3], s.WSM.InvokableWSScriptList);
        Assert.DoesNotContain(s.Workshops[4], s.WSM.InvokableWSScriptList);
        Assert.DoesNotContain(s.Workshops[4], placed);
        Assert.True(placed.Count >= 6);
        int[] picks = new int[5];
        for (int i = 1; i < placed.Count; i++)
        {
            // Another workshop than the two before, right after the last one's end and its gap.
            Assert.NotEqual(placed[i - 1], placed[i]);
            if (i > 1) Assert.NotEqual(placed[i - 2], placed[i]);
            // Each next workshop starts 20 units past the last one's position plus that one's gap:
            // one at y 10 with a gap of 3 puts the next at 33.
            Assert.Equal(ys[i - 1] + 20f + placed[i - 1].GapAfter, ys[i], 3);
            picks[s.Workshops.IndexOf(placed[i])]++;
        }
        // Each pick lowers the weight by 10; the weights are saved when the scene goes.
        for (int i = 0; i < 3; i++) Assert.Equal(100 - 10 * picks[i], s.Workshops[i].Weight);
        Host.RegisterScene(2, "Other", () => { });
        // Leaving the scene saves the weights, and the next build reads them back.
        Application.LoadLevel(2);
        Host.Frame();
        RunScene next = RunScene.Build(SOLO, SURVIVAL, 5);
        Host.Frames(15);
        for (int i = 0; i < 3; i++) Assert.Equal(100 - 10 * picks[i], next.Workshops[i].Weight);
    }

    [Fact]
    public void AWorkshopRemovedWhileInPlayStaysUntilItLeavesAndComesNoMore()
    {
        Random.InitState(1);
        RunScene s = RunScene.Build(SOLO, SURVIVAL, 4);
        // Workshop 0, 80 units long, leaves the picks 1 s in, while it is the next one (the first).
        WorkShopScript w = s.Workshops[0];
        // The trigger at 75 and the next spot at 80 make this workshop long, so it is still in
        // play when its removal comes due at 1 s.
        w.LoadingWSTrigger.transform.localPosition = new Vector3(0f, 75f, 0f);
        w.NextWorkShopPosition.localPosition = new Vector3(0f, 80f, 0f);
        w.StageList.Add(new WorkShopStage { Type = WorkShopStage.StageType.INVOKE, Time = 0f });
        w.StageList.Add(new WorkShopStage { Type = WorkShopStage.StageType.REMOVE, Time = 1f });
        Host.Frames(15);
        Assert.True(w.gameObject.activeSelf);
        // Still not reached 12 s in, it stays; the others follow it, and once it has passed it is
        // gone and picked no more.
        Host.Seconds(12f);
        Assert.True(w.gameObject.activeSelf);
        Host.Seconds(28f);
        Assert.DoesNotContain(w, s.WSM.InvokableWSScriptList);
        Assert.False(w.gameObject.activeSelf);
        // Another workshop is placed past this one's 80-unit end.
        Assert.True(s.Workshops.Exists(o => o.gameObject.activeSelf && o.transform.position.y > w.transform.position.y + 80f));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void PauseStopsTheRunAndResumes()
    {
        RunScene s = RunScene.Build(SOLO, SURVIVAL, 3);
        Host.Frames(15);
        Host.Tap(KeyCode.Escape);
        Assert.True(s.Gameplay.IsPaused);
        Assert.Contains("Show", s.Pause.Triggers);
        float time = s.Gameplay.CurrentTime, top = s.LimitUp.position.y;
        Host.Seconds(1f);
        // A second Escape while paused leaves the run paused.
        Host.Tap(KeyCode.Escape);
        Assert.True(s.Gameplay.IsPaused);
        Assert.Equal(time, s.Gameplay.CurrentTime);
        Assert.Equal(top, s.LimitUp.position.y);

        // Pause() toggles: called while paused, it resumes and sets the time scale back to 1,
        // which the second Escape did not do.
        s.Gameplay.Pause();
        Assert.False(s.Gameplay.IsPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("Hide", s.Pause.Triggers);
        Host.Seconds(1f);
        Assert.True(s.Gameplay.CurrentTime > time + 0.9f);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheRunEndsWhenNoShipIsLeft()
    {
        RunScene s = RunScene.Build(SOLO, SURVIVAL, 3);
        Host.Frames(15);
        int overs = 0;
        s.Gameplay.OnGameOver += delegate { overs++; };
        // This time, set before the last ship is hit, is the score that gets saved.
        s.Gameplay.CurrentTime = 150f;
        Hit(s.Solo);

        Assert.True(s.Gameplay.GameIsOver);
        Assert.Equal(1, overs);
        Assert.Equal(0f, s.Gameplay.CameraScrollingMovementSpeed);
        Assert.Equal(1, PlayerPrefs.GetInt("PlayerSoloDeathCount"));
        Assert.Contains("ShakeHigh", s.CameraAnimator.Triggers);
        Assert.Equal(1, Playing(s.DestructionParticles));
        Assert.False(s.Solo.gameObject.activeSelf);
        // After game over the band and the clock stay still.
        float top = s.LimitUp.position.y, time = s.Gameplay.CurrentTime;
        Host.Seconds(2f);
        Assert.Equal(top, s.LimitUp.position.y);
        Assert.Equal(time, s.Gameplay.CurrentTime);

        // The time is the first score of its board; 150 s unlocks the normal difficulty and a ship.
        Assert.Equal(0, s.Gameplay.HighscoreIndex);
        s.GM.HighScoresManager.LoadHighScoresList(SOLO, SURVIVAL, GameplayManagerScript.Current_Game_Difficulty.EASY);
        Assert.Equal(time, s.GM.HighScoresManager.CurrentLoadedHighScoreList[0].Score);
        Assert.False(s.GM.ProgressionManager.CheckIfSceneIsLocked(GameplayManagerScript.Scene_Name.SOLO_SURVIVAL_NORMAL));
        Assert.False(s.GM.ProgressionManager.ShipLocksInfoList[(int)ProgressionManagerScript.ShipLocks.PHANTOM]);
        Assert.Contains("ShowSceneUnlockNotification", s.NotificationPanel.Triggers);
        Assert.Contains("Show", s.RunEnd.Triggers);
        Assert.StartsWith("<b>NEW RECORD !</b>", s.Place.text);
        Assert.Equal(time.ToString("F2") + " Sec", s.Score.text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void RetryReloadsTheRunOnceAllowed()
    {
        // Marks the mods tutorial as launched before the scene first loads.
        PlayerPrefs.SetInt("HaveLaunchedModsTutorial", 1);
        RunScene s = null;
        // As scene 4, each load builds a fresh RunScene, so s always refers to the newest one.
        Host.RegisterScene(4, "Solo_Survival_Easy", () => s = new RunScene().Make(SOLO, SURVIVAL, 3));
        Application.LoadLevel(4);
        Host.Frames(15);
        RunScene first = s;
        // Reloading while the run is still going does nothing, and the scene is not rebuilt.
        first.GM.ExecuteReloadLevel();
        Host.Frames(3);
        Assert.Same(first, s);

        Hit(s.Solo);
        Host.Seconds(1f);
        first.GM.ExecuteReloadLevel();
        Host.Frames(3);
        Assert.NotSame(first, s);
        Assert.False(s.Gameplay.GameIsOver);

        // The async retry loads the scene named after the run.
        RunScene second = s;
        Hit(s.Solo);
        Host.Seconds(1f);
        second.GM.ExecuteReloadLevelAsync();
        Host.Frames(10);
        Assert.NotSame(second, s);
        Assert.Equal("Solo_Survival_Easy", Application.loadedLevelName);
        Assert.Empty(Host.Exceptions);
    }

}
