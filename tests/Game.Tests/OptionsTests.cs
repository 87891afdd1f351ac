/*
 * Checks the options page, the saved settings, the promotional spot and the parental gate by
 * sending Canvas messages and pointer commands, then reading UI fields and Run.Output. The
 * language cycles en, it, pl and back to en, with texts and fonts following it. Exiting options
 * writes SAVE_DERBY.dat under the persistent data path after a change but not without one, and a
 * later start with that folder restores the settings. The gate tests read the prompt to learn
 * which of four swipes is wanted, then perform it or a wrong, short or slanted one.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class OptionsTests
{
    static UI_Canvas Canvas { get { return Run.Find<UI_Canvas>("Canvas"); } }
    static Image LanguageImage { get { return Canvas.but_language.GetComponent<Image>(); } }
    /// <summary>
    /// The file the settings are written to; SaveGameTests writes the same name.
    /// </summary>
    static string SaveFile { get { return Path.Combine(Application.persistentDataPath, "SAVE_DERBY.dat"); } }

    [Fact]
    public void TheLanguageStartsFromTheSystemOneAndStepsToTheNext()
    {
        Run.Start();
        // With the system language English, the button starts on B_en; each changeLanguage true
        // steps to the next, wrapping from pl to en.
        Assert.Equal("B_en", LanguageImage.sprite.name);
        Run.Do("send Canvas changeLanguage true");
        Assert.Equal("B_it", LanguageImage.sprite.name);
        Run.Do("send Canvas changeLanguage true");
        Assert.Equal("B_pl", LanguageImage.sprite.name);
        // Polish also switches the terms font to font_pl; back in English, the title uses
        // font_base again.
        Assert.Equal("Opcje", Canvas.opt_title.text);
        Assert.Equal("Gotowe", Canvas.opt_done.text);
        Assert.Same(Canvas.font_pl, Canvas.opt_terms.font);
        Run.Do("send Canvas changeLanguage true");
        Assert.Equal("B_en", LanguageImage.sprite.name);
        Assert.Equal("Select your tower", Canvas.ui_text_select.text);
        Assert.Same(Canvas.font_base, Canvas.opt_title.font);

        // A language manager made before the first initLanguages is the one the texts come from.
        typeof(Localization).GetField("language_manager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        // Even after language_manager is set to null, initLanguages(null) leaves getText answering
        // in English.
        Localization.initLanguages(null);
        Assert.Equal("Options", Localization.getText("MKChallenge.Options"));

        // A Polish device starts in Polish; a device language with no texts starts in English.
        try
        {
            // The finally block restores English so later tests start in English even when an
            // assert here fails.
            Application.systemLanguage = SystemLanguage.Polish;
            Run.Start();
            Assert.Equal("B_pl", LanguageImage.sprite.name);
            Application.systemLanguage = SystemLanguage.Russian;
            Run.Start();
            Assert.Equal("B_en", LanguageImage.sprite.name);
        }
        finally { Application.systemLanguage = SystemLanguage.English; }
    }

    [Fact]
    public void TheSoundSwitchMutesAndRestartsTheMenuMusic()
    {
        Run.Start();
        // The music-on button is found by its path under the Canvas; its visibility follows
        // sound_on.
        GameObject on = GameObject.Find("Canvas").transform.Find("options_page/panel_bkg/b_music_on").gameObject;
        // before marks the output length, so only lines printed after the switch are searched.
        int before = Run.Output.Count;
        Run.Do("send Canvas switchMusic true");
        Assert.False(Canvas.sound_on);
        Assert.False(on.activeSelf);
        Assert.Contains("Audio Audio: Stop", Run.Output.GetRange(before, Run.Output.Count - before));
        before = Run.Output.Count;
        // With sound off the button effect prints no PlayOneShot line.
        Run.Do("send Canvas playSfxButton");
        Assert.DoesNotContain(Run.Output.GetRange(before, Run.Output.Count - before), l => l.Contains("PlayOneShot"));
        // Switching back shows b_music_on again and plays MAIN_MENU at 0.25.
        Run.Do("send Canvas switchMusic true");
        Assert.True(on.activeSelf);
        Assert.Contains("Audio Audio: Play MAIN_MENU volume 0.25", Run.Output.GetRange(before, Run.Output.Count - before));
    }

    [Fact]
    public void ExitingTheOptionsSavesOnlyChangesAndANewStartKeepsThem()
    {
        Run.Start();
        // Kept so the second start can be pointed at the same folder with --save.
        string folder = Application.persistentDataPath;
        Run.Do("send Canvas exitOptions");
        // Exiting without any change writes no save file.
        Assert.False(File.Exists(SaveFile));
        // Italian and sound off, then exit: the file is written and both changes are sent to
        // analytics.
        Run.Do("send Canvas changeLanguage true", "send Canvas switchMusic true", "send Canvas exitOptions");
        Assert.True(File.Exists(SaveFile));
        Assert.True(Run.Printed("GA event settings / setLanguage / it"));
        Assert.True(Run.Printed("GA event settings / switchMusic / OFF"));

        // The new start begins a new Output, so Play MAIN_MENU must be absent from this start
        // alone; it comes up muted and in Italian, with the language manager's culture set to it.
        Run.Start("--save", folder);
        Assert.False(Canvas.sound_on);
        Assert.False(Run.Printed("Play MAIN_MENU"));
        Assert.Equal("B_it", LanguageImage.sprite.name);
        Assert.Equal("it", SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
    }

    [Fact]
    public void TheSpotOpensAtTheCountsItsSequenceGivesForPlayersWithoutAnAccount()
    {
        Run.Start();
        GameObject spot = Canvas.ui_spot;
        // Each pass calls checkSpot once as one match; the spot must be open on passes 3, 8 and 13
        // and closed on every other.
        int[] opened = { 3, 8, 13 };
        Text first = spot.transform.Find("anim_container/Panel_big/text_1").GetComponent<Text>();
        for (int match = 1; match <= 13; match++)
        {
            // text_1 is cleared first, so a filled text proves that this opening set it.
            first.text = "";
            Run.Do("send Canvas checkSpot");
            Assert.Equal(System.Array.IndexOf(opened, match) >= 0, spot.activeSelf);
            Assert.Equal(spot.activeSelf ? Localization.getText("MKChallenge.spot_1") : "", first.text);
            // exitSpot runs on every pass, whether or not the spot opened.
            Run.Do("send Canvas exitSpot");
        }
        // One MAIN / BANNER event per opening, three in all.
        Assert.Equal(3, Run.Output.FindAll(l => l == "GA event MAIN / BANNER").Count);
    }

    [Fact]
    public void TheSpotStaysShutWithACompanionAccount()
    {
        // With a token and a service address, after 0.1 seconds SERVICE_STATUS is no longer
        // isStandalone.
        Run.Start("--token", "any", "--service", "http://127.0.0.1:9");
        Run.Do("wait 0.1");
        Assert.NotEqual(MKStatus.isStandalone, Run.Find<MKServices2015>("MKServices").SERVICE_STATUS);
        // Three checks, the count at which the spot first opens without an account, still leave it
        // shut.
        Run.Do("send Canvas checkSpot", "send Canvas checkSpot", "send Canvas checkSpot");
        Assert.False(Run.Find<UI_Canvas>("Canvas").ui_spot.activeSelf);
    }

    // The prompt says which swipe the gate wants: up, down, left or right.
    static readonly string[] Swipes = { "down 500 300|up 500 500", "down 500 500|up 500 300", "down 600 400|up 400 400", "down 400 400|up 600 400" };

    /// <summary>
    /// Returns the index i whose Parental_(i+1) text equals the prompt, which is also the index of
    /// the matching Swipes entry, or -1 when no text matches.
    /// </summary>
    static int Wanted()
    {
        string prompt = Run.Find<Text>("ParentalControl/text").text;
        for (int i = 0; i < 4; i++) if (prompt == Localization.getText("MKChallenge.Parental_" + (i + 1))) return i;
        return -1;
    }

    /// <summary>
    /// Splits an entry on '|' into its down and up commands; entry 0 presses at 500,300 and
    /// releases at 500,500.
    /// </summary>
    static void Swipe(int direction) { Run.Do(Swipes[direction].Split('|')); }

    [Fact]
    public void TheParentalGateOpensTheLoginOrTheTermsOnlyForTheRightSwipe()
    {
        Run.Start();
        // startDownload enables the ParentalControl canvas; the wanted swipe closes it and opens
        // the account manager.
        Run.Do("send Canvas startDownload");
        Canvas gate = Run.Find<Canvas>("ParentalControl");
        Assert.True(gate.enabled);
        Swipe(Wanted());
        Assert.False(gate.enabled);
        Assert.True(Run.Printed("Android _ANDROIDAcountManagerOpenSymerexApp()"));
        Assert.True(Run.Printed("GA event PARENTAL_CONTROL / SUCCESS"));

        // openTermCondition passes through the same gate and, after the right swipe, opens the
        // English terms page.
        Run.Do("send Canvas openTermCondition");
        Swipe(Wanted());
        Assert.True(Run.Printed("Application.OpenURL https://example.com/terms/en"));

        // A press and release at one point is not a swipe: the gate closes and logs FAIL.
        Run.Do("send Canvas startDownload", "down 500 400", "up 500 400");
        Assert.False(gate.enabled);
        Assert.True(Run.Printed("GA event PARENTAL_CONTROL / FAIL"));
    }

    [Fact]
    public void EveryOtherSwipeAShortOneAndASlantedOneFail()
    {
        Run.Start();
        // Up to 15 wrong swipes within 200 tries; wrong cycles through the other three directions,
        // so with wanted 2, tries 0, 1 and 2 give 3, 0 and 1.
        for (int tries = 0, seen = 0; seen < 15 && tries < 200; tries++)
        {
            Run.Do("send Canvas startDownload");
            int wanted = Wanted();
            int wrong = (wanted + 1 + tries % 3) % 4;
            // Counts FAIL lines before the swipe, so each wrong swipe must add exactly one.
            int before = Run.Output.FindAll(l => l == "GA event PARENTAL_CONTROL / FAIL").Count;
            Swipe(wrong);
            Assert.Equal(before + 1, Run.Output.FindAll(l => l == "GA event PARENTAL_CONTROL / FAIL").Count);
            seen++;
        }
        // Too short (100 pixels), then slanted (150 pixels sideways on 200).
        int[] dx = { 0, 0, -1, 1 }, dy = { 1, -1, 0, 0 };
        Run.Do("send Canvas startDownload");
        int w = Wanted();
        // Only 100 pixels along the wanted direction; for wanted 0 (dy 1) the release is at
        // 500,500.
        Run.Do("down 500 400", "up " + (500 + dx[w] * 100) + " " + (400 + dy[w] * 100));
        Run.Do("send Canvas startDownload");
        w = Wanted();
        // 200 pixels along and 150 sideways; for wanted 2 (dx -1) the release is at 300,250.
        Run.Do("down 500 400", "up " + (500 + dx[w] * 200 + dy[w] * 150) + " " + (400 + dy[w] * 200 + dx[w] * 150));
        // No swipe in this test, wrong, short or slanted, may have logged SUCCESS.
        Assert.DoesNotContain("GA event PARENTAL_CONTROL / SUCCESS", Run.Output);
    }
}
