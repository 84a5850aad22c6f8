// Consent, start-up, level page, update notice and daily reward, settings, how to
// play, quit; then the rules they rest on (consent branches, first vs later run, reward cycle).
using System;
using System.Linq;
using Alpha;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test builds its own TestGame, which starts a fresh install with empty preferences and
    /// the given locale. The test then drives the game with text commands such as "wait", "call",
    /// "key", "set", "restart", "pause" and "show", and checks the printed output, PlayerPrefs and
    /// live instances.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Setting this key before the first "wait" decides which data set the first run picks. A
        /// later run keeps the set it already saved.
        /// </summary>
        const string Adid = "PriveLio.ADID";   // the platform stand-in's saved ad id ("5" sums to 53: set A)

        /// <summary>
        /// Builds the form the reward date is saved in under REWARD_GET_DAY: the local date with a
        /// zero time, checked at 233. Day(-1) is yesterday in that form.
        /// </summary>
        static string Day(int offset) => DateTime.Now.AddDays(offset).ToString("yyyy/MM/dd 00:00:00");

        /// <summary>First run (level 1, data set A) and optionally unlocks levels and clears level 1
        /// through the game's records; then a later launch onto the level page, today's reward claimed.</summary>
        static void ToLevelPage(TestGame t, int unlocked = 0, int level1Stars = 0)
        {
            // This must happen before the first wait, because the data set is chosen during the
            // first start-up.
            PlayerPrefs.SetString(Adid, "5");
            // The first run ends on the play page at level 1 (see 61-64). Editing the records only
            // after it keeps start-up from overwriting them.
            t.Run("wait 1.5");
            // Changes made here and saved with SaveContext persist, so the restart below reads
            // them back.
            var data = DataContainer<Data.Root>.Data;
            // With unlocked 1, level 2 opens and level 3 stays locked (82-83). The index counts
            // the unlocked levels beyond the first.
            data.gameData.record.currentLevelIndex = unlocked;
            data.gameData.SaveContext();
            // With zero stars, level 1's record is left as the first run made it.
            if (level1Stars > 0)
            {
                data.pack.levels[0].record.isClear = true;
                data.pack.levels[0].record.starCount = level1Stars;
                data.pack.levels[0].SaveContext();
            }
            // The restart is a later run and lands on the level page, where the daily reward popup
            // waits. Claiming it adds 5 coins, so every caller starts with 5 coins and no popup.
            t.Run("restart", "wait 1.5", "call DailyRewardPopup.OnClickClaim", "wait 2");
        }

        /// <summary>
        /// The first line of Show() holds the page and the top popup, as in "page LevelPage  popup
        /// -".
        /// </summary>
        static string Popups(TestGame t) => t.Show().Split('\n')[0];

        // ---- one test per feature ----

        [Fact]
        public void EuConsentTakesTwoContinuesThenPlayLoads()
        {
            // A de-DE locale takes the consent branch that shows the GDPR screen.
            using var t = new TestGame(locale: "de-DE");
            Assert.Contains("screen GDPR: textA", t.Run("wait 1", "show"));
            // The first Continue only switches to the second text, though the loading scene is
            // already up behind the screen.
            var o = t.Run("call GDPR.OnClickContinue", "wait 1", "show");
            Assert.Contains("screen GDPR: textB", o);
            Assert.Contains("scene loading", o);
            // Agreement is recorded only by the second Continue, which also removes the screen and
            // reaches play.
            o = t.Run("call GDPR.OnClickContinue", "wait 1.5", "show");
            Assert.Contains("[Platform] GDPR agreed: True", o);
            Assert.Contains("scene play", o);
            Assert.DoesNotContain("screen GDPR", o);
        }

        [Fact]
        public void StartUpSavesDataSetStartsAdsAndRoutesRuns()
        {
            using var t = new TestGame();
            PlayerPrefs.SetString(Adid, "9");   // 57 % 10 = 7: set B
            // A first run goes to the play page at level 1 and starts ads. The doubled backslash
            // matches the label's line break as Show prints it.
            var o = t.Run("wait 1.5", "show");
            Assert.Contains("[Ad] run", o);
            Assert.Contains("page PlayPage", o);
            Assert.Contains("LEVEL\\n1", o);
            Assert.Equal("B", PlayerPrefs.GetString("DataSet"));
            // A second start finds saved progress and routes to the level page instead.
            Assert.Contains("page LevelPage", t.Run("restart", "wait 1.5", "show"));
            // Pausing schedules 30 alarms and resuming clears them all.
            t.Run("pause");
            Assert.Equal(30, PriveLio.Alarm.Scheduled.Count);
            t.Run("resume");
            Assert.Empty(PriveLio.Alarm.Scheduled);
        }

        [Fact]
        public void LevelPageShowsSnakeRowsAndOpensUnlockedOnly()
        {
            using var t = new TestGame();
            ToLevelPage(t, unlocked: 1, level1Stars: 2);
            var o = t.Show();
            Assert.Contains("text LevelPage/coinText: 5", o);
            // Five rows of five widgets are shown, laid out as a snake. Row two runs backwards, so
            // widget 5 shows level 10 and widget 9 shows level 6.
            Assert.Equal(25, Game.Instances(typeof(LevelWidget)).Count);   // five whole rows
            Assert.Contains("LevelWidget[0] level 1: open, cleared, stars 2", o);
            // Removing "\r" and requiring the line break right after "open" proves level 2 has no
            // cleared or star flags, whatever the line endings are.
            Assert.Contains("LevelWidget[1] level 2: open\n", o.Replace("\r", ""));
            Assert.Contains("LevelWidget[2] level 3: locked", o);
            // Only some locked levels show a ruby price: level 5 costs 30, level 10 costs 50 and
            // level 25 costs 100.
            Assert.Contains("LevelWidget[4] level 5: locked, ruby 30", o);
            Assert.Contains("LevelWidget[5] level 10: locked, ruby 50", o);
            Assert.Contains("LevelWidget[9] level 6: locked", o);
            Assert.Contains("LevelWidget[24] level 25: locked, ruby 100", o);

            // Escape on the level page asks before quitting, and No leaves the page as it was.
            Assert.Contains("popup QuitPopup", t.Run("key escape", "wait 1", "show"));
            t.Run("call QuitPopup.OnClickNo", "wait 1");
            // Clicking a locked level changes nothing: the same page stays up with no popup.
            Assert.Contains("page LevelPage  popup -", t.Run("call LevelWidget[2].OnClickLevelWidget", "wait 1.5", "show"));
            o = t.Run("call LevelWidget[1].OnClickLevelWidget", "wait 1.5", "show");
            Assert.Contains("page PlayPage", o);
            Assert.Contains("LEVEL\\n2", o);
        }

        [Fact]
        public void UpdateNoticeOnceThenDailyReward()
        {
            using var t = new TestGame();
            // The first run saves UPDATE_NUM, and deleting it makes the next start look like an
            // older install.
            t.Run("wait 1.5");
            PlayerPrefs.DeleteKey("UPDATE_NUM");   // an install from before the notice
            t.Run("restart", "wait 1.5");
            Assert.Contains("popup UpdatePopup", Popups(t));
            // OK on the notice leads straight into the daily reward.
            Assert.Contains("popup DailyRewardPopup", t.Run("call UpdatePopup.OnClickOK", "wait 1.5", "show"));
            var o = t.Run("call DailyRewardPopup.OnClickClaim", "wait 2", "show");
            Assert.Contains("[Wallet] coin +5 (DailyReward)", o);
            Assert.Contains("text LevelPage/coinText: 5", o);
            Assert.Contains("popup -", o);
            // On the same day after the notice was seen, a restart shows neither popup.
            Assert.Contains("popup -", t.Run("restart", "wait 2", "show"));   // same day, notice seen
        }

        [Fact]
        public void LevelSettingsSaveSoundPushAndOpenLinks()
        {
            using var t = new TestGame();
            ToLevelPage(t);
            // One sound toggle turns off both the music and the effects preference.
            t.Run("call LevelPage.OnClickSetting", "wait 1", "set soundToggle.isOn false");
            Assert.False(APSound.EnableBGM);
            Assert.Equal(0, PlayerPrefs.GetInt("ALPHA_SOUND_SFX", 1));
            t.Run("set pushToggle.isOn false");
            Assert.Equal(0, PlayerPrefs.GetInt("LOCAL_NOTIFICATION", 1));
            // Turning push back on schedules right away: 30 alarms one day apart, so the last
            // falls 29 days after the first.
            t.Run("set pushToggle.isOn true");
            var alarms = PriveLio.Alarm.Scheduled;
            Assert.Equal(30, alarms.Count);
            Assert.Equal("ALARM_daily30", alarms[0].key);
            Assert.Equal(29, (alarms[29].time - alarms[0].time).Days);
            // The contact address carries the ad id saved by ToLevelPage ("5") among its query
            // values.
            var o = t.Run("call LevelSettingPopup.OnClickContact", "call LevelSettingPopup.OnClickGDPR");
            Assert.Contains("[OpenURL] http://help.privelio.com/faq/?adid=5&appid=0001&app_version=1.0.0&os=Android&pubid=publisher", o);
            Assert.Contains("[OpenURL] https://help.privelio.com/faq/terms_private?os=Android", o);
            Assert.Contains("popup HowToPlayPopup", t.Run("call LevelSettingPopup.OnClickHelp", "wait 1.5", "show"));

            // After a restart the settings popup reads its toggles from the saved preferences, so
            // sound stays off.
            t.Run("restart", "wait 2", "call LevelPage.OnClickSetting", "wait 1");
            var popup = Game.Instances(typeof(LevelSettingPopup)).Single();
            Assert.False(Scenes.Field<Toggle>(popup, "soundToggle").isOn);
        }

        [Fact]
        public void HowToPlayPagesCountAndReopenAtFirst()
        {
            using var t = new TestGame();
            ToLevelPage(t);
            var o = t.Run("call LevelPage.OnClickSetting", "wait 1", "call LevelSettingPopup.OnClickHelp", "wait 1.5", "show");
            Assert.Contains("text HowToPlayPopup/pageInfo: 1/5", o);
            // The first four presses go from page 1 to page 5, and the fifth leaves it at 5, so
            // Next stops on the last page.
            for (int i = 0; i < 5; i++) t.Run("call HowToPlayPopup.OnClickNext", "wait 0.5");
            Assert.Contains("pageInfo: 5/5", t.Show());
            Assert.Contains("pageInfo: 4/5", t.Run("call HowToPlayPopup.OnClickPrev", "wait 0.5", "show"));
            // Closing and reopening resets the popup to page 1, and Next then counts on from there
            // (151).
            t.Run("call HowToPlayPopup.OnClickClose", "wait 1.5", "call LevelPage.OnClickSetting", "wait 1",
                "call LevelSettingPopup.OnClickHelp", "wait 1.5");
            Assert.Contains("pageInfo: 1/5", t.Show());
            Assert.Contains("pageInfo: 2/5", t.Run("call HowToPlayPopup.OnClickNext", "wait 0.5", "show"));
        }

        [Fact]
        public void QuitGivesUpRoundOrQuitsApp()
        {
            using var t = new TestGame();
            ToLevelPage(t, unlocked: 1);
            // The sequence opens level 2, then pause, then Home in the play settings. From a
            // round, Home asks whether to give up rather than leaving at once.
            t.Run("call LevelWidget[1].OnClickLevelWidget", "wait 1.5", "call PlayPage.OnClickPuase", "wait 1",
                "call PlaySettingPopup.OnClickHome", "wait 1");
            var o = t.Show();
            Assert.Contains("popup QuitPopup", o);
            Assert.Contains("give up this round", o);
            // Yes returns to a rebuilt level page that again holds 25 widgets.
            o = t.Run("call QuitPopup.OnClickYes", "wait 2", "show");
            Assert.Contains("page LevelPage", o);
            Assert.Equal(25, Game.Instances(typeof(LevelWidget)).Count);
            // On the level page the same popup asks about quitting the app instead.
            o = t.Run("key escape", "wait 1", "show");
            Assert.Contains("Are you sure you want to quit?", o);
            Assert.False(Host.QuitRequested);
            // Game.Exec is called directly so its return value can be checked. The quit flag turns
            // true only with this call.
            Assert.False(t.Game.Exec("call QuitPopup.OnClickYes"));
            Assert.True(Host.QuitRequested);
        }

        // ---- rules ----

        [Fact]
        public void ConsentBranchesByRegion()
        {
            // ko-KR shows the TERMS screen instead of GDPR.
            using (var t = new TestGame(locale: "ko-KR"))
            {
                var o = t.Run("wait 0.5", "show");
                Assert.Contains("screen TERMS", o);
                Assert.DoesNotContain("screen GDPR", o);
                // The terms box is ticked and unticked, then the policy box is ticked. Loading
                // starts, but the screen stays until the terms box is ticked again (188).
                o = t.Run("call TERMS.OnClickTermsOfService", "call TERMS.OnClickTermsOfService",
                    "call TERMS.OnClickProtectionPolicy", "wait 1", "show");   // first box ticked and unticked
                Assert.Contains("scene loading", o);
                Assert.Contains("checkTermsOfService0=OnOffSprite1 checkTermsOfService1=OnOffSprite1 checkProtectionPolicy0=OnOffSprite0", o);
                Assert.Contains("scene play", t.Run("call TERMS.OnClickTermsOfService", "wait 1.5", "show"));
                // One agreement carries over, so a restart goes straight to play.
                Assert.Contains("scene play", t.Run("restart", "wait 1.5", "show"));   // agreed once is enough
            }
            // en-US shows no consent screen at all.
            using (var t = new TestGame(locale: "en-US"))
            {
                var o = t.Run("wait 1.5", "show");
                Assert.DoesNotContain("screen ", o);
                Assert.Contains("scene play", o);
            }
            using (var t = new TestGame(locale: "de-DE"))
            {
                t.Run("wait 0.5", "call GDPR.OnClickClose");
                // Close opens popupA over the GDPR text rather than dismissing it. PopupClose then
                // returns to the text, and the two Continues agree.
                Assert.Contains("screen GDPR: textA popupA", t.Show());   // close asks, does not dismiss
                t.Run("call GDPR.OnClickPopupClose", "call GDPR.OnClickContinue", "call GDPR.OnClickContinue", "wait 1.5");
                var o = t.Run("restart", "wait 1.5", "show");
                Assert.DoesNotContain("screen GDPR", o);
                Assert.Contains("scene play", o);
            }
        }

        [Fact]
        public void LaterRunKeepsSavedSetSkipsFirstRunAdWindowAndHonoursPushSwitch()
        {
            using var t = new TestGame();
            PlayerPrefs.SetString(Adid, "9");
            // Only the first run logs this skip of interstitials.
            Assert.Contains("[Ad] interstitials skipped for 180", t.Run("wait 1.5"));
            // The key now differs, but the restart still reports dataset B because the saved set
            // wins on a later run.
            PlayerPrefs.SetString(Adid, "5");   // would pick A on a first run
            var o = t.Run("restart", "wait 1.5", "show");
            Assert.Contains("dataset B", o);
            Assert.DoesNotContain("interstitials skipped", o);
            Assert.Contains("page LevelPage", o);

            // The preference is set before the settings popup opens, so the popup reads it and
            // shows push off.
            PlayerPrefs.SetInt("LOCAL_NOTIFICATION", 0);   // push switched off
            t.Run("call DailyRewardPopup.OnClickClaim", "wait 2", "call LevelPage.OnClickSetting", "wait 1");
            Assert.False(Scenes.Field<Toggle>(Game.Instances(typeof(LevelSettingPopup)).Single(), "pushToggle").isOn);
            // With push off, pausing schedules no alarms and leaves the stored 0 untouched.
            t.Run("pause");
            Assert.Empty(PriveLio.Alarm.Scheduled);
            Assert.Equal(0, PlayerPrefs.GetInt("LOCAL_NOTIFICATION", 1));
        }

        [Fact]
        public void DailyRewardCycleAcrossDays()
        {
            using var t = new TestGame();
            ToLevelPage(t);
            // The first claim writes today's date and a count of 1.
            Assert.Equal(Day(0), PlayerPrefs.GetString("REWARD_GET_DAY"));
            Assert.Equal(1, PlayerPrefs.GetInt("REARD_GET_COUNT"));

            // yesterday's claim was day 3: today is day 4 (20 coins), granted by Close, only once
            PlayerPrefs.SetInt("REARD_GET_COUNT", 3);
            PlayerPrefs.SetString("REWARD_GET_DAY", Day(-1));
            var o = t.Run("restart", "wait 1.5", "show");
            // Slot 3, the fourth day, is marked Today. Check 2 is shown and check 3 is not.
            Assert.Contains("text DailyRewardPopup/days3: Today", o);
            Assert.Contains("DailyRewardPopup/checks2", o);
            Assert.DoesNotContain("DailyRewardPopup/checks3", o);
            // Close already grants the day's reward, so Claim afterwards adds nothing: there is a
            // single wallet line. The total is 5 + 20 = 25.
            o = t.Run("call DailyRewardPopup.OnClickClose", "call DailyRewardPopup.OnClickClaim", "wait 2", "show");
            Assert.Single(o.Split('\n'), l => l.Contains("[Wallet] coin +"));
            Assert.Contains("coins 25", o);
            Assert.Equal(4, PlayerPrefs.GetInt("REARD_GET_COUNT"));

            // a claim from days ago after day 7 restarts at day 1, granted by the back key
            PlayerPrefs.SetInt("REARD_GET_COUNT", 7);
            // Since count 7 ended the cycle, a claim three days back restarts it at slot 0.
            PlayerPrefs.SetString("REWARD_GET_DAY", Day(-3));
            o = t.Run("restart", "wait 1.5", "show");
            Assert.Contains("text DailyRewardPopup/days0: Today", o);
            // Escape grants the reward too: 25 + 5 = 30, and the count drops back to 1.
            o = t.Run("key escape", "wait 2", "show");
            Assert.Contains("[Wallet] coin +5 (DailyReward) = 30", o);
            Assert.Equal(1, PlayerPrefs.GetInt("REARD_GET_COUNT"));
            // Today is already claimed, so a restart shows no popup.
            Assert.Contains("popup -", t.Run("restart", "wait 2", "show"));   // claimed today
        }

        [Fact]
        public void UpdateNoticeCountsEveryCheck()
        {
            using var t = new TestGame();
            t.Run("wait 1.5");   // the first run goes to level 1 and already counts the notice as seen
            Assert.Equal(1, PlayerPrefs.GetInt("UPDATE_NUM"));
            // Each start's check raises UPDATE_NUM by one, here from 1 to 2, while the notice
            // stays hidden.
            var o = t.Run("restart", "wait 1.5", "show");
            Assert.Contains("popup DailyRewardPopup", o);
            Assert.Equal(2, PlayerPrefs.GetInt("UPDATE_NUM"));

            // Without UPDATE_NUM the notice returns.
            PlayerPrefs.DeleteKey("UPDATE_NUM");
            t.Run("restart", "wait 1.5");
            Assert.EndsWith("popup UpdatePopup", Popups(t).TrimEnd());
            // Escape closes the notice, and the daily reward then appears as the next popup.
            t.Run("key escape", "wait 1.5");   // back closes the notice, the reward follows
            Assert.EndsWith("popup DailyRewardPopup", Popups(t).TrimEnd());
        }
    }
}
