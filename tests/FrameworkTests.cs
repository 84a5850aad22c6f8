// Level editor, sound, reminders, pages and popups, paged level grid, JSON, random.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Alpha;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZENTANIX.SimpleJSON;

namespace Tests
{
    public class FrameworkTests
    {
        // Screen pixel over edit tile (x, y): world (-2 + 0.4x, -3 + 0.4y).
        static string Tile(int x, int y)
        {
            float wx = -2.0f + x * 0.4f, wy = -3f + y * 0.4f;
            return string.Format(CultureInfo.InvariantCulture, "{0:0} {1:0}", (wx / 3.2f + 1) * 360, (wy / 5.68f + 1) * 639);
        }

        // A click on a tile, released away from the board.
        static string[] Click(int x, int y) => new[] { "down " + Tile(x, y), "up 700 1200", "wait 0.25" };

        // New install whose ad id picks the data set ("@" sums to 64 -> A, "A" to 65 -> B), in the editor.
        static TestGame Editor(string adid)
        {
            var t = new TestGame(copyData: true);
            PlayerPrefs.SetString("PriveLio.ADID", adid);
            t.Run("wait 1.5", "call APPageManager.Change EditPage", "wait 1.2");
            return t;
        }

        static string Levels(string set) => Path.Combine(Application.dataPath, "Data", "text", set, "levels");

        static string Same(string cell) => string.Join(" ", Enumerable.Repeat(cell, 11));

        static string EditRow(string show, int y) =>
            show.Split('\n').First(l => l.StartsWith(string.Format("edit {0,2} [", y))).TrimEnd();

        [Fact]
        public void EditorBuildsPaintsSavesAndPlaysALevel()
        {
            using var t = Editor("@");
            t.Run("set inputHeight.text 2", "call EditPage.OnClickMakeBoard", "set inputLife.text 4",
                "call LineTile[1].OnEndEdit 7", "call EditPage.OnClickObstacles BOMB");
            t.Run(Click(5, 0));
            t.Run(Click(5, 0));      // same type again: life x2
            t.Run("down " + Tile(6, 0) + " right", "up 700 1200 right", "wait 0.25");   // right click: removed
            t.Run("set inputHeight.text 3", "call EditPage.OnChangeHeight", "wait 0.1");
            var o = t.Show();
            Assert.Contains("input EditPage/level: 26", o);   // first unused level number of set A
            Assert.Equal("edit  0 [4]: 0/4 0/4 0/4 0/4 0/4 14/8 -1/4 0/4 0/4 0/4 0/4", EditRow(o, 0));
            Assert.Equal("edit  1 [4]: " + Same("0/7"), EditRow(o, 1));
            Assert.Equal("edit  2 [10]: " + Same("0/10"), EditRow(o, 2));
            Assert.Contains("text EditPage/avgBlock: 7", o);   // (9*4 + 8 + 11*7 + 11*10) / 32

            t.Run("set inputBallCount.text 5", "call EditPage.OnClickSave");
            var saved = JSON.Parse(File.ReadAllText(Path.Combine(Levels("A"), "26.txt")));
            Assert.Equal((3, 5, 33), (saved["height"].AsInt, saved["ballCount"].AsInt, saved["tiles"].Count));

            o = t.Run("call EditPage.OnClickPlay", "wait 1.5", "show");
            Assert.Contains("text PlayPage/ballText: x5", o);
            Assert.Contains("row  0: 0:NORMAL/4 1:NORMAL/4 2:NORMAL/4 3:NORMAL/4 4:NORMAL/4 5:BOMB/8 7:NORMAL/4", o);
        }

        [Fact]
        public void EditorTileClicksCycleLifeAndActAfterHovering()
        {
            using var t = Editor("@");
            t.Run("set inputHeight.text 1", "call EditPage.OnClickMakeBoard", "set inputLife.text 5",
                "call EditPage.OnClickObstacles NORMAL");
            // Same type: each click steps life 1x -> 2x -> 3x -> 1x of the base.
            foreach (var life in new[] { 10, 15, 5, 10 })
            {
                t.Run(Click(2, 0));
                Assert.Equal("0/" + life, EditRow(t.Show(), 0).Split(' ')[6]);
            }

            // The mouse rests over a tile for a while, then clicks: the click still paints.
            t.Run("call EditPage.OnClickObstacles BALLADD", "up " + Tile(3, 0), "wait 0.5", "down " + Tile(3, 0), "up 700 1200");
            Assert.StartsWith("edit  0 [5]: 0/5 0/5 0/10 15/5 ", EditRow(t.Show(), 0));
        }

        [Fact]
        public void EditorSaveLoadRoundTripAndFileNamesFollowTheDataSet()
        {
            using var t = Editor("@");
            t.Run("set inputHeight.text 1", "call EditPage.OnClickMakeBoard", "set inputLife.text 6",
                "set inputStar1.text 100", "set inputStar2.text 200", "set inputStar3.text 300", "set reward.text 9",
                "call EditPage.OnClickSave");
            Assert.True(File.Exists(Path.Combine(Levels("A"), "26.txt")) && !File.Exists(Path.Combine(Levels("B"), "26.txt")));

            // Previous loads level 25 of set A; next caps at the last file (26) and loads it back.
            var a25 = JSON.Parse(File.ReadAllText(Path.Combine(Levels("A"), "25.txt")));
            var o = t.Run("call EditPage.OnClickPrevLevelLoad", "show");
            Assert.Contains("input EditPage/level: 25", o);
            Assert.Contains("edit board " + a25["height"].AsInt + " rows", o);
            o = t.Run("call EditPage.OnClickNextLevelLoad", "call EditPage.OnClickNextLevelLoad", "show");
            Assert.Contains("input EditPage/level: 26", o);
            foreach (var field in new[] { "inputStar1: 100", "inputStar2: 200", "inputStar3: 300", "reward: 9" })
                Assert.Contains("input EditPage/" + field, o);
            Assert.Contains("edit board 1 rows", o);
            Assert.Equal("edit  0 [10]: " + Same("0/6"), EditRow(o, 0));

            // The saved set B: its own folder, its own numbering.
            PlayerPrefs.SetString("DataSet", "B");
            PlayerPrefs.Save();
            t.Run("restart", "wait 1.5", "call APPageManager.Change EditPage", "wait 1.2",
                "set inputHeight.text 2", "call EditPage.OnClickMakeBoard", "call EditPage.OnClickSave");
            Assert.Contains("input EditPage/level: 26", t.Show());
            Assert.Equal(22, JSON.Parse(File.ReadAllText(Path.Combine(Levels("B"), "26.txt")))["tiles"].Count);
            Assert.False(File.Exists(Path.Combine(Levels("A"), "27.txt")));
        }

        [Fact]
        public void SoundPlaysClipsFromResourcesAndSavesItsSwitches()
        {
            using var t = new TestGame();
            t.Run("wait 1.5");
            var src = APSound.Play("btn");
            Assert.True(src.clip.name == "btn" && src.isPlaying);
            t.Run("wait 0.6");
            Assert.False(src.isPlaying);   // the clip (0.5 s) has ended

            // The settings popup's toggle switches both off and saves them.
            t.Run("restart", "wait 1.5", "call DailyRewardPopup.OnClickClaim", "wait 1",
                "call LevelPage.OnClickSetting", "wait 0.6", "set soundToggle.isOn false");
            Assert.Equal((0, 0), (PlayerPrefs.GetInt("ALPHA_SOUND_SFX", 1), PlayerPrefs.GetInt("ALPHA_SOUND_BGM", 1)));
            Assert.Null(APSound.Play("btn"));
            t.Run("restart", "wait 1.5");
            Assert.False(APSound.EnableSFX || APSound.EnableBGM);
            Assert.Contains("= null", t.Run("call APSound.Play btn"));
        }

        [Fact]
        public void SoundOverlapDelayStopVolumeAndMusic()
        {
            using var t = new TestGame();
            t.Run("wait 1.5");
            Assert.NotNull(APSound.Play("warning", false));
            Assert.Null(APSound.Play("warning", false));        // still playing: no overlap
            Assert.NotNull(APSound.Play("warning", true));
            t.Run("wait 0.6");
            Assert.NotNull(APSound.Play("warning", false));     // ended: plays again

            var late = APSound.Play(0.7f, "itemball");
            bool early = late.isPlaying;
            t.Run("wait 0.75");
            Assert.True(!early && late.isPlaying);
            APSound.Play("nosuch");                             // a clip that fails to load
            APSound.Stop("itemball");
            Assert.False(late.isPlaying);

            var bgm = APSound.PlayBGM("start", 0.8f);
            Assert.True(bgm.loop);
            APSound.ChangeVolume("start", 0.6f);
            t.Run("wait 0.4");
            Assert.Equal(0.6f, bgm.volume, 3);
            APSound.StopBGM("start", false);                    // stopped by name, then played again
            Assert.False(bgm.isPlaying);
            bgm = APSound.PlayBGM("start", 0.8f);
            bgm = APSound.PlayBGM("start", 0.8f);               // the same name again: still one track
            APSound.EnableBGM = false;                          // music off: fades out and stops
            Assert.True(bgm.isPlaying);
            t.Run("wait 0.4");
            Assert.Contains("sound: -", t.Show());
            Assert.Null(APSound.PlayBGM("start"));
        }

        [Fact]
        public void PauseSchedulesThirtyDailyRemindersAndResumeClearsThem()
        {
            using var t = new TestGame();
            t.Run("wait 1.5");
            var before = DateTime.Now;
            var o = t.Run("pause");
            var list = PriveLio.Alarm.Scheduled;
            Assert.Equal(30, list.Count);
            Assert.Contains("[Alarm] registered ALARM_daily30 at ", o);
            // Daily at 19:00 from today (tomorrow once past), keys counting down.
            var first = before.Date.AddHours(19);
            if (before > first) first = first.AddDays(1);
            for (int i = 0; i < 30; i++)
                Assert.Equal(("ALARM_daily" + (30 - i), "The bricks are waiting", first.AddDays(i)), (list[i].key, list[i].title, list[i].time));
            Assert.StartsWith("Your next level is ready.", list[0].text);
            Assert.Contains("[Alarm] all unregistered (30)", t.Run("resume"));
            Assert.Empty(PriveLio.Alarm.Scheduled);
        }

        [Fact]
        public void RemindersAdvanceTheirStartTextShuffleInRegisterAndObeyTheSwitch()
        {
            using var t = new TestGame();
            t.Run("wait 1.5");
            // The asset's four texts as written (escapes kept) and as shown in order (unescaped).
            var asset = JSON.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "LocalNotification.asset")));
            var raw = asset["data"]["_messages"][0]["_descriptions"].Children.Select(n => n.Value).ToList();
            var d = raw.Select(System.Text.RegularExpressions.Regex.Unescape).ToArray();
            // Each in-order schedule starts one text later (counter % 4, counter 0..6 then 0), texts unescaped.
            foreach (var s in new[] { 0, 1, 2, 3, 0, 1, 2, 0 })
            {
                t.Run("pause");
                Assert.Equal((d[s], d[(s + 1) % 4]), (PriveLio.Alarm.Scheduled[0].text, PriveLio.Alarm.Scheduled[1].text));
                t.Run("resume");
            }

            // Register: random start, then the texts in turn (kept escaped), same keys and days.
            t.Run("call APLNManager.Register");
            var list = PriveLio.Alarm.Scheduled;
            Assert.Equal((30, "ALARM_daily1"), (list.Count, list[29].key));
            int k = raw.IndexOf(list[0].text);
            Assert.True(k >= 0);
            for (int i = 0; i < 30; i++) Assert.Equal(raw[(k + i) % 4], list[i].text);

            // Switch off: a pause registers nothing.
            APLNManager.IsEnabled = false;
            t.Run("resume", "pause");
            Assert.Empty(PriveLio.Alarm.Scheduled);
            Assert.Equal(0, PlayerPrefs.GetInt("LOCAL_NOTIFICATION", 1));
        }

        [Fact]
        public void PageFadeHooksAndSlidingPopupsWithCloseCallbacks()
        {
            using var t = new TestGame();
            t.Run("wait 1.5", "restart", "wait 1.5");
            // LevelPage.OnDidEnter shows the daily reward.
            Assert.Equal(("LevelPage", "DailyRewardPopup"), (APPageManager.CurrentPage.name, APPopupManager.CurrentPopup.name));
            t.Run("call DailyRewardPopup.OnClickClaim", "wait 1");
            Assert.Null(APPopupManager.CurrentPopup);

            // Popup slides in from a screen away, the close value reaches the page's callback.
            t.Run("call LevelPage.OnClickSetting", "wait 0.1");
            var popup = APPopupManager.CurrentPopup;
            var root = Scenes.Field<RectTransform>(popup.GetComponent<SlideAnimation>(), "_root");
            Assert.Equal("LevelSettingPopup", popup.name);
            Assert.NotEqual(Vector2.zero, root.anchoredPosition);
            t.Run("wait 0.5");
            Assert.Equal(Vector2.zero, root.anchoredPosition);
            t.Run("call LevelSettingPopup.OnClickHelp", "wait 0.6");
            Assert.Equal("HowToPlayPopup", APPopupManager.CurrentPopup.name);

            // Page change: fade out over the old page, then in; input returns after OnDidEnter.
            t.Run("call HowToPlayPopup.OnClickClose", "wait 0.6", "call APPageManager.Change EditPage", "wait 0.25");
            Assert.True(APPageManager.IsPlayingTransition && APPageManager.CurrentPage.name == "LevelPage");
            var fade = UnityEngine.Object.FindObjectsOfType<Image>().Single(i => i.transform.parent != null && i.transform.parent.name == "[FadeTransition]");
            Assert.InRange(fade.color.a, 0.3f, 0.7f);
            t.Run("wait 1");
            Assert.Equal(("EditPage", false, true, false), (APPageManager.CurrentPage.name, APPageManager.IsPlayingTransition,
                APPageManager.CurrentPage.InputEnabled, fade.gameObject.activeInHierarchy));

            // Leaving the editor (OnWillLeave) clears its board.
            var editor = UnityEngine.Object.FindObjectOfType<EditorManager>();
            t.Run("call EditPage.OnClickMakeBoard");
            Assert.Equal(11 * 11, editor.tileList.Count);
            t.Run("call APPageManager.Change LevelPage", "wait 1.2");
            Assert.Empty(editor.tileList);

            // The scene loaded anew: its popup manager registers its own popups again.
            UnityEngine.SceneManagement.SceneManager.LoadScene("play");
            t.Run("wait 1.5", "call LevelPage.OnClickSetting", "wait 0.6");
            Assert.Equal("LevelSettingPopup", APPopupManager.CurrentPopup.name);
        }

        sealed class GridListener : MonoBehaviour, IScrollRectLevel
        {
            public readonly List<string> Calls = new List<string>();
            public void OnUpdatePage(int pageIndex, RectTransform target) => Calls.Add("page " + pageIndex + " " + target.name);
            public void OnUpdateLevel(int pageIndex, int levelIndex, RectTransform target) => Calls.Add(pageIndex + ":" + levelIndex + " " + target.name);
        }

        // Page p of 3 x 2: the page, then levels 0..5 row by row, each the cell's "Level".
        static IEnumerable<string> Reports(int p) =>
            Enumerable.Range(0, 6).Select(l => p + ":" + l + " Level").Prepend("page " + p + " Page " + p);

        [Fact]
        public void LevelGridBuildsPagesOfRowsAndColumnsAndReportsThem()
        {
            using var t = new TestGame();
            t.Run("wait 1.5");
            // A level-select scroll view as a scene would hold it.
            var go = new GameObject("LevelGrid", typeof(RectTransform), typeof(ScrollRect));
            var content = new GameObject("content", typeof(RectTransform));
            content.transform.SetParent(go.transform);
            go.GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
            var listener = new GameObject("listener").AddComponent<GridListener>();
            var grid = go.AddComponent<APScrollRectLevel>();
            grid.EventListener = listener.gameObject;
            grid.LevelPrefab = new GameObject("cell", typeof(RectTransform)).GetComponent<RectTransform>();

            grid.Rebuild(2, 3, 2);
            Assert.Equal(2, content.transform.childCount);
            var page = content.transform.GetChild(1);
            Assert.Equal(("Page 1", 2, "Row 1", 3), (page.name, page.childCount, page.GetChild(1).name, page.GetChild(1).childCount));
            Assert.Equal(Reports(0).Concat(Reports(1)), listener.Calls);

            // Fewer pages: the pool keeps the second page, hidden, and only page 0 is reported.
            listener.Calls.Clear();
            grid.Rebuild(1, 3, 2);
            Assert.Equal(2, content.transform.childCount);
            Assert.False(content.transform.GetChild(1).gameObject.activeSelf);
            Assert.Equal(Reports(0), listener.Calls);

            // Fewer columns and rows: the hidden cells are not reported.
            listener.Calls.Clear();
            grid.Rebuild(1, 2, 1);
            Assert.Equal(new[] { "page 0 Page 0", "0:0 Level", "0:1 Level" }, listener.Calls);
        }

        [Fact]
        public void JsonParsesReadsWritesAndSerializes()
        {
            var root = JSON.Parse("{\"name\":\"brick\",\"level\":12,\"speed\":1.5,\"on\":true,\"rows\":[[1,2],[3]],\"pos\":{\"x\":-2}}");
            Assert.Equal(("brick", 12, 1.5f, true), (root["name"].Value, root["level"].AsInt, root["speed"].AsFloat, root["on"].AsBool));
            Assert.Equal((3, 2, -2), (root["rows"][1][0].AsInt, root["rows"][0].Count, root["pos"]["x"].AsInt));
            Assert.Equal("brick", root[0].Value);       // index order of the object
            Assert.Null(root[9]);
            Assert.Equal("", root["missing"]["deep"].Value);

            root["name"] = new JSONData("ball");
            root["level"].AsInt = 13;
            root["new"]["inner"].Value = "x";           // missing levels are made on write
            root[4] = new JSONData(7);                  // index write replaces "rows"
            root.Remove("speed");
            root.Remove("on");
            Assert.Equal("{\"name\":\"ball\", \"level\":\"13\", \"rows\":\"7\", \"pos\":{\"x\":\"-2\"}, \"new\":{\"inner\":\"x\"}}", root.ToString());
            Assert.Equal("{ \n  \"name\": \"ball\", \n  \"level\": 13, \n  \"rows\": 7, \n  \"pos\": { \n    \"x\": -2\n    }, \n  \"new\": { \n    \"inner\": \"x\"\n    }\n  }",
                root.ToJSON(0).ToString());
            Assert.Equal(root.ToJSON(0).ToString(), JSON.Parse(root.ToJSON(0).ToString()).ToJSON(0).ToString());

            var small = JSON.Parse("{\"a\":5,\"b\":\"hi\",\"c\":[true]}");
            var ms = new MemoryStream();
            small.Serialize(new BinaryWriter(ms));
            ms.Position = 0;
            // Tag byte, count, key + child...: Class 3 {a: Int 5, b: Value "hi", c: Array 1 [Bool true]}
            var r = new BinaryReader(ms);
            var read = new object[] { r.ReadByte(), r.ReadInt32(), r.ReadString(), r.ReadByte(), r.ReadInt32(), r.ReadString(), r.ReadByte(),
                r.ReadString(), r.ReadString(), r.ReadByte(), r.ReadInt32(), r.ReadByte(), r.ReadBoolean() };
            Assert.Equal(new object[] { (byte)2, 3, "a", (byte)4, 5, "b", (byte)3, "hi", "c", (byte)1, 1, (byte)6, true }, read);
            Assert.Equal(ms.Length, r.BaseStream.Position);
        }

        [Fact]
        public void JsonNestingEscapesAndMalformedInput()
        {
            var n = JSON.Parse(" [ {\"k\" : [ {\"q\":\"a\\\"b\\\\c\\n\\u0041\"} ] } , [] , {} ] ");
            Assert.Equal((3, 0, 0), (n.Count, n[1].Count, n[2].Count));
            Assert.Equal("a\"b\\c\nA", n[0]["k"][0]["q"].Value);
            Assert.Equal("[{\"k\":[{\"q\":\"a\\\"b\\\\c\\nA\"}]}, [], {}]", n.ToString());
            // Keys that need escaping, and the empty key, come back through ToJSON.
            var keys = JSON.Parse(JSON.Parse("{\"say \\\"hi\\\"\":1,\"back\\\\slash\":\"v\",\"\":5}").ToJSON(0).ToString());
            Assert.Equal((1, "v", 5, 3), (keys["say \"hi\""].AsInt, keys["back\\slash"].Value, keys[""].AsInt, keys.Count));
            foreach (var bad in new[] { "", "{", "{\"a\":1,}", "[1 2]", "{\"a\" 1}", "{a:1}", "\"open", "[1]]", "{\"a\":tru}" })
                Assert.Throws<FormatException>(() => JSON.Parse(bad));
        }

        [Fact]
        public void RandomSeededSequenceRangeAndAdIdIndex()
        {
            var r = new MSRandom(1);
            Assert.Equal(new[] { 41, 18467, 6334, 26500, 19169 }, Enumerable.Range(0, 5).Select(_ => r.Next()).ToArray());
            r.Seed = 1;
            Assert.Equal(41 % 10, r.Next(10));
            Assert.Equal(18467 % 5 + 3, r.Next(3, 8));

            // The data set comes from the ad id: "A" sums to 65, index 5 of 10 -> set B.
            using var t = new TestGame();
            PlayerPrefs.SetString("PriveLio.ADID", "A");
            Assert.Equal(5, new MSRandom(99).GetUniqueIndex(10));
            Assert.Equal(1, new MSRandom().GetUniqueIndex(4));
            Assert.Contains("dataset B", t.Run("wait 1.5", "show"));
        }
    }
}
