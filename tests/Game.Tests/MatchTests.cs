/*
 * Drives whole matches through the Run helper: each test starts the scene, feeds it text commands
 * (sent Canvas messages, pointer down and up at screen points, waits, focus and key events), then
 * checks tower and main-script states, component fields and the lines printed into Run.Output.
 * Run.Start and Run.Match begin a new Output list, so each test reads only its own log. Run.Match
 * starts from a save whose tutorial is done and selects the green tower with a click at 50,50.
 * Every test here restarts the scene itself, and the engine collection keeps the tests from
 * running in parallel.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class MatchTests
{
    /// <summary>
    /// A property rather than a cached field, so each use finds tower_green in the scene the latest
    /// start built.
    /// </summary>
    static Tower Green { get { return Run.Tower("tower_green"); } }

    [Fact]
    public void SelectionMakesTowersSelectableAndAClickTogglesOne()
    {
        Run.Start();
        // After deactivateTowers, every tower waits to be selected, is AI-driven and shows its
        // arrow, as the loop checks.
        Run.Do("send Canvas changeState go_pregame", "send Canvas deactivateTowers");
        foreach (string name in Scene.TowerNames)
        {
            Assert.Equal(mk_parameter.STATE_WAIT_TO_SELECT, Run.Tower(name).getState());
            Assert.True(Run.Tower(name).ai_player);
            Assert.True(Run.Tower(name).ui_arrow.activeSelf);
        }
        // A click at 50,50 before the 3D logo does not select green; the same click only takes
        // effect after view3DLogo has moved the main script to STATE_SELECT.
        Run.Do("down 50 50", "up 50 50");
        Assert.Equal(mk_parameter.STATE_WAIT_TO_SELECT, Green.getState());

        Run.Do("send Canvas view3DLogo");
        Assert.True(Run.Printed("PlayOneShot LOGO"));
        Assert.NotNull(GameObject.Find("global/logo_plane"));
        Assert.Equal(mk_derby_main.STATE_SELECT, Run.Main.getState());
        Run.Do("down 50 50", "up 50 50");
        Assert.Equal(mk_parameter.STATE_SELECTED, Green.getState());
        Assert.True(Run.Printed("Animator Canvas: ready_pregame"));
        // A second click at the same point deselects green again and plays no_ready_pregame, so
        // clicks toggle the selection.
        Run.Do("down 50 50", "up 50 50");
        Assert.Equal(mk_parameter.STATE_WAIT_TO_SELECT, Green.getState());
        Assert.True(Run.Printed("Animator Canvas: no_ready_pregame"));
    }

    [Fact]
    public void TheCountdownStartsAMatchWithTheSelectedTowersPlayed()
    {
        // Run.Match waits 3.5 seconds after startCountDown, long enough for the countdown to
        // finish and the main script to reach STATE_GAME.
        Run.Match();
        Assert.True(Run.Printed("Animator Canvas: count_down"));
        Assert.Equal(mk_derby_main.STATE_GAME, Run.Main.getState());
        // Only the clicked tower loses its AI; blue, which was not clicked, stays AI-driven.
        Assert.False(Green.ai_player);
        Assert.True(Run.Tower("tower_blue").ai_player);
        Assert.True(Run.Printed("GA event GAME / START / 1"));
    }

    [Fact]
    public void APlayedTowerShootsOnPressReturnsOnReleaseAndIsTakenOverWhenIdle()
    {
        Run.Match();
        // Run.Until steps up to 5 × 50 = 250 frames and fails the test if green has not reached
        // its rotate state by then.
        Run.Until(() => Equals(Green.getState(), mk_parameter.STATE_ROTATE), 5);
        Run.Do("down 50 50");
        Assert.Equal(mk_parameter.STATE_GO, Green.getState());
        Assert.True(Run.Printed("PlayOneShot BUTTON_PRESS"));
        // Holding for 0.3 seconds and then releasing puts the tower into its return state.
        Run.Do("wait 0.3", "up 50 50");
        Assert.Equal(mk_parameter.STATE_RETURN, Green.getState());

        // Ten seconds without input hands green to the AI and counts one takeover in
        // ga_n_ia_activate; the next press takes control back.
        Run.Do("wait 10");
        Assert.True(Green.ai_player);
        Assert.Equal(1, Run.Main.ga_n_ia_activate);
        Run.Do("down 50 50");
        Assert.False(Green.ai_player);

        // The time bar empties as the match runs: its fill equals 1 minus the elapsed fraction to
        // two decimals and is already below 1.
        Image bar = Run.Find<Image>("Canvas/time_bar");
        Assert.Equal(1 - Run.Main.getPercTime(), bar.fillAmount, 2);
        Assert.True(bar.fillAmount < 1);
    }

    [Fact]
    public void RoundsEndInTheResultCutsceneAndThreeWinsEndTheMatch()
    {
        Run.Match();
        // Locations without their star effect still take and show the surprises.
        foreach (string name in Scene.TowerNames)
            for (int i = 1; i <= 5; i++) Object.DestroyImmediate(Run.Tower(name).transform.Find("tower/locator_" + i).GetChild(0).gameObject);
        // Up to 120 seconds (6000 frames) for the first round to end.
        Run.Until(() => Run.Main.getState() == mk_derby_main.STATE_END_ROUND, 120);
        Assert.True(Run.Printed("Animator Canvas: end_game"));
        // The first ROUND analytics line must carry a second field of digits ending in 0, such as
        // 0 or 30.
        Assert.Matches(@"GA event ROUND / \d*0 / ", Run.Output.Find(l => l.StartsWith("GA event ROUND")));
        // The next round must begin within 30 seconds, and by then getPercTime already reports at
        // least 0.2.
        Run.Until(() => Run.Main.getState() == mk_derby_main.STATE_GAME, 30);
        Assert.True(Run.Main.getPercTime() >= 0.2f);
        // The finished round must have played the first and fifth catch sounds, the light and the
        // win, plus the camera animation with parameter -1.
        foreach (string sound in new[] { "OBJECT_CHACED_1", "OBJECT_CHACED_5", "LIGHT", "WIN" }) Assert.True(Run.Printed("PlayOneShot " + sound));
        Assert.True(Run.Printed("Animator Main Camera: anim_camera = -1"));

        // Up to 600 seconds for the match to end, then 20 more so the end event and the Canvas
        // reset are printed.
        Run.Until(() => Run.Main.getState() == mk_derby_main.STATE_END_MATCH, 600);
        Run.Do("wait 20");
        Assert.True(Run.Printed("GA event GAME / END / IA / "));
        Assert.True(Run.Printed("Animator Canvas: reset"));

        // restartGame reaches STATE_GAME within 3.5 seconds, goToMenu reaches STATE_MENU at once,
        // and the engine host recorded no exception during the whole test.
        Run.Do("send Canvas restartGame", "wait 3.5");
        Assert.Equal(mk_derby_main.STATE_GAME, Run.Main.getState());
        Run.Do("send Canvas goToMenu");
        Assert.Equal(mk_derby_main.STATE_MENU, Run.Main.getState());
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheTutorialTeachesTheBlueGrabAndIsSavedAsDone()
    {
        Run.Start();
        // startCountDown leads into STATE_TUTORIAL here because Run.Start gives a fresh save
        // folder, whose default save has do_tutorial false.
        Run.Do("send Canvas changeState go_pregame", "send Canvas startCountDown");
        Assert.Equal(mk_derby_main.STATE_TUTORIAL, Run.Main.getState());
        Run.Do("wait 3");
        Assert.NotNull(GameObject.Find("surprise_14(Clone)"));
        Assert.True(Run.Printed("actionTutorial a"));
        Animator page = Run.Find<Animator>("Canvas/tutorialPlay_page");
        // The click is sent only after the tutorial page animator reaches tutorial_wait_action; it
        // then deactivates green.
        Run.Until(() => page.GetCurrentAnimatorStateInfo(0).IsName("tutorial_wait_action"), 10);
        Run.Do("down 50 50", "up 50 50");
        Assert.Equal(mk_parameter.STATE_DEACTIVATE, Green.getState());

        // A 1.5-second hold at x 1000 brings up the third tutorial text, whose @@ markers are
        // shown as line breaks.
        Run.Do("down 1000 50", "wait 1.5", "up 1000 50");
        Assert.Equal(Localization.getText("MKChallenge.tutorial_3").Replace("@@", "\n"), Run.Find<Text>("Canvas/tutorialPlay_page/text_tutorial").text);
        Run.Do("wait 8");
        Assert.True(Run.Printed("actionTutorial b"));
        // A new SaveGame loaded from disk shows that the finished tutorial was saved.
        SaveGame save = new SaveGame();
        save.Load();
        Assert.True(save.save_game.do_tutorial);
        Assert.True(Run.Printed("Animator Canvas: count_down"));
    }

    [Fact]
    public void PauseStopsTimeAndLosingFocusPausesTheMatchAndSchedulesNotifications()
    {
        Run.Match();
        // startPause freezes time with timeScale 0 and sets pause_mode; exitPause restores
        // timeScale 1.
        Run.Do("send Canvas startPause");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Run.Main.pause_mode);
        Run.Do("send Canvas exitPause");
        Assert.Equal(1, Time.timeScale);

        // The first loss of focus leaves the match running; the second pauses it. By then the
        // output holds six notification deletions and six additions.
        Run.Do("focus false");
        Assert.False(Run.Main.pause_mode);
        Run.Do("focus false");
        Assert.True(Run.Main.pause_mode);
        Assert.Equal(6, Run.Output.FindAll(l => l.StartsWith("Android _ANDROIDDeleteNotifications")).Count);
        Assert.Equal(6, Run.Output.FindAll(l => l.StartsWith("Android _ANDROIDAddLocalNotification")).Count);
    }

    [Fact]
    public void TheBackKeyQuitsInTheMenuAndMovesAMatchToTheBackground()
    {
        Run.Match();
        // In a match Escape sends the app to the background without quitting; after a new start in
        // the menu, Escape quits.
        Run.Do("key Escape");
        Assert.False(EngineHost.quit);
        Assert.True(Run.Printed("Android moveTaskToBack(True)"));

        Run.Start();
        Run.Do("key Escape");
        Assert.True(EngineHost.quit);
        Assert.True(Run.Printed("Application.Quit"));
    }

    [Fact]
    public void PutApplicationInBackgroundMovesTheTaskBack()
    {
        Run.Start();
        // A PutApplicationInBackground component added in the menu turns Escape into a move to the
        // background.
        new GameObject("background").AddComponent<PutApplicationInBackground>();
        Run.Do("key Escape");
        Assert.True(Run.Printed("Android moveTaskToBack(True)"));
    }

    [Fact]
    public void EffectsPlayAtHalfVolumeInAMatchAndNotAtAllWithSoundOff()
    {
        Run.Match();
        AudioController audio = Run.Find<AudioController>("Audio");
        // During a match effects play at volume 0.5.
        audio.PlaySfxInGame(SoundsNames.BOING_2);
        Assert.Equal("Audio Audio: PlayOneShot BOING_2 volume 0.5", Run.Output[Run.Output.Count - 1]);

        // With sound switched off neither call prints a line; switching it back on restarts the
        // menu music at 0.25.
        Run.Do("send Canvas switchMusic true");
        int before = Run.Output.Count;
        audio.PlaySfxInGame(SoundsNames.BOING_2);
        audio.PlaySound(SoundsNames.WIN, 3);
        Assert.Equal(before, Run.Output.Count);
        Run.Do("send Canvas switchMusic true");
        Assert.Contains("Audio Audio: Play MAIN_MENU volume 0.25", Run.Output.GetRange(before, Run.Output.Count - before));
    }
}
