// Items, result, revival, store and the rules they rest on.
// Levels are opened from data set A on a second launch (level 1's tutorial blocks items).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ItemResultTests
    {
        const string Aim = "down 360 900", Shoot = "up 360 900";

        // A second launch on data set A, the daily reward claimed (5 coins), then the level opened.
        // stacked: level 2 with its two rows given twice (four rows; no saved record).
        static TestGame Open(int level, int coins = 0, bool stacked = false)
        {
            var t = new TestGame();
            t.Run("wait 1.5");
            PlayerPrefs.SetString("DataSet", "A");
            PlayerPrefs.Save();
            t.Run("restart", "wait 3", "call DailyRewardPopup.OnClickClaim", "wait 1");
            if (coins > 0) PriveLio.Wallet.Gain("coin", coins, "test");
            var data = Levels[level - 1];
            if (stacked)
                data = new Data.LevelData { index = data.index, tiles = data.tiles.Concat(data.tiles).ToList(), ballCount = data.ballCount, star1 = data.star1, star2 = data.star2, star3 = data.star3 };
            Alpha.APPageManager.Change("PlayPage", data);
            t.Run("wait 1.5");
            return t;
        }

        static List<Data.LevelData> Levels => DataContainer<Data.Root>.Data.pack.levels;
        static int Coins => PriveLio.Wallet.GetItemCount("coin");
        static string Board(string show) => Fields(show, "row ");

        // Shoots straight up and recalls the balls before any hit: the turn ends and the blocks move down.
        static string EmptyTurn(TestGame t) => t.Run(Aim, Shoot, "wait 0.1", "call PlayPage.OnClickStopAllBall", "wait 2");

        static string Fields(string show, string prefix) => string.Join("\n", show.Split('\n').Where(l => l.StartsWith(prefix)));

        [Fact]
        public void Items_HammerMoreBallsAndStopAllBalls()
        {
            using var t = Open(2, 300);
            var o = t.Run("call GameManager.OnClickHammer", "wait 1", "show");
            Assert.Contains("[Wallet] coin -100 (hammer) = 205", o);
            Assert.Equal("row  1: 2:LU/1 5:NORMAL/2 8:RU/1", Board(o)); // the lowest row is gone

            o = t.Run("call GameManager.OnClickMoreBall", "wait 0.5", "show");
            Assert.Contains("[Wallet] coin -100 (moreball) = 105", o);
            Assert.Contains("ballText: x5", o); // 3 balls + 70 %

            o = EmptyTurn(t) + t.Show();
            Assert.Contains("state CAN_INPUT", o);
            Assert.Contains("balls 3  flying 0", o); // the bought balls last one turn
            Assert.Contains("ballText: x3", o);
            Assert.Equal("row  0: 2:LU/1 5:NORMAL/2 8:RU/1", Board(o));
        }

        [Fact]
        public void Booster_FullGaugeGivesPowerBallsWithSplash()
        {
            using var t = Open(3); // set A level 3: three booster blocks, and the booster tutorial
            t.Run("call TutorialHandler.OnClickOK", "call BoosterHandler.OnClickBooster");
            Assert.Contains("tutorialHandler/boosterTutorial", t.Show()); // empty gauge: the tutorial instead
            t.Run("call TutorialHandler.OnClickOK");

            // what the three booster blocks do when a ball passes them
            var o = t.Run("call BoosterHandler.UpdateGauge", "call BoosterHandler.UpdateGauge", "call BoosterHandler.UpdateGauge", "wait 5", "show");
            Assert.Contains("boosterHandler/boosterIdleParticle", o);
            o = t.Run("call BoosterHandler.UpdateGauge", "call BoosterHandler.OnClickBooster", "show"); // a pickup on a full gauge
            Assert.Contains("fill boosterGauge: 0.00", o);
            Assert.All(GameManager.Instance.BallList, b => Assert.Equal("obj_ball_power", b.GetComponent<SpriteRenderer>().sprite.name));

            // the first ball hits column 4 of row 0; the splash takes one life from column 3 of row 1
            o = t.Run("down 247 941", "up 247 941", "wait 0.4", "show");
            Assert.Contains("row  1: 1:BOOSTER/1 3:NORMAL/2 7:NORMAL/3", o);
            t.Run("wait 6");
            Assert.All(GameManager.Instance.BallList, b => Assert.Equal("obj_ball", b.GetComponent<SpriteRenderer>().sprite.name));
            Assert.DoesNotContain("fill boosterGauge: 0.00", t.Run("call BoosterHandler.UpdateGauge", "wait 1", "show")); // fills again
        }

        [Fact]
        public void FastForward_LongTurnSpeedsUpUntilItEnds()
        {
            using var t = Open(2);
            var o = t.Run("down 700 100", "up 700 100", "wait 3.5", "show"); // a flat shot: a long turn
            Assert.Contains("state MOVE_BALL  timeScale 1", o);
            Assert.Contains("state MOVE_BALL  timeScale 2", t.Run("wait 1", "show")); // 4 s after the launch
            Assert.Contains("state CAN_INPUT  timeScale 1", t.Run("call PlayPage.OnClickStopAllBall", "wait 2", "show"));
        }

        [Fact]
        public void Items_CoinAndStateChecks()
        {
            using var t = Open(2); // 5 coins
            var before = Board(t.Show());
            var o = t.Run("call GameManager.OnClickHammer", "wait 1", "show", "call StorePopup.OnClickClose", "wait 1",
                "call GameManager.OnClickMoreBall", "wait 1", "show", "call StorePopup.OnClickClose", "wait 1");
            Assert.DoesNotContain("[Wallet]", o);
            Assert.Equal(2, o.Split("popup StorePopup").Length - 1); // each opened the store
            Assert.Equal(before, Board(t.Show()));
            Assert.Contains("ballText: x3", t.Show());

            // undo: not without 200 coins (and no store), not without balls in flight
            o = t.Run(Aim, Shoot, "wait 0.3", "call GameManager.OnClickUndo", "show");
            Assert.Contains("popup -", o);
            PriveLio.Wallet.Gain("coin", 500, "test");
            o += t.Run("call GameManager.OnClickHammer", "call GameManager.OnClickMoreBall", "wait 6", "call GameManager.OnClickUndo");
            Assert.DoesNotContain("[Wallet] coin -", o); // hammer and more balls wait for input; undo for a flight
            Assert.Equal(505, Coins);
        }

        [Fact]
        public void Undo_RestoresLivesRemovedBlocksAndScore()
        {
            using var t = Open(2, 300);
            var before = Board(t.Show());
            var o = t.Run(Aim, Shoot, "wait 0.8", "show");
            Assert.DoesNotContain("5:NORMAL", o.Split("row  0:")[1].Split('\n')[0]); // column 5 broken
            Assert.Contains("state MOVE_BALL", o);

            o = t.Run("call GameManager.OnClickUndo", "wait 3", "show");
            Assert.Contains("[Wallet] coin -200 (undo) = 105", o);
            Assert.Equal(before, Board(o)); // lives back, the block back, nothing moved down
            Assert.Contains("scoreHandler/score: 0", o);
            Assert.Contains("state CAN_INPUT", o);

            // the restored block counts again: two hammers are needed to clear the board
            PriveLio.Wallet.Gain("coin", 100, "test");
            o = t.Run("call GameManager.OnClickHammer", "wait 1", "show");
            Assert.Contains("row  1:", o);
            Assert.DoesNotContain("row  0:", o);
        }

        [Fact]
        public void MoreBalls_KeptThroughAnUndoneTurnAndRemovedAfterTheNext()
        {
            using var t = Open(2, 600);
            var own = GameManager.Instance.BallList.ToList();
            t.Run("call GameManager.OnClickMoreBall", Aim, Shoot, "wait 0.3", "call GameManager.OnClickUndo", "wait 3");
            Assert.Contains("balls 5  flying 0", t.Show()); // the undone turn does not use them up
            Assert.Contains("ballText: x5", t.Show());
            Assert.Contains("ballText: x7", t.Run("call GameManager.OnClickMoreBall", "wait 0.5", "show")); // bought again
            var o = EmptyTurn(t) + t.Show();
            Assert.Contains("balls 3  flying 0", o); // the next full turn drops both purchases
            Assert.Equal(own, GameManager.Instance.BallList); // and keeps the level's own balls
            Assert.Contains("[Wallet] coin -100 (moreball) = 105", t.Run("call GameManager.OnClickMoreBall"));
            Assert.Contains("ballText: x5", t.Show()); // +70 % of the own balls again
        }

        [Fact]
        public void Result_ClearStarsVideoNextAndSavedProgress()
        {
            using var t = Open(2, 300);
            var o = t.Run("call GameManager.OnClickHammer", "wait 1", "call GameManager.OnClickHammer", "wait 4", "show");
            Assert.Contains("[Analytics] stage end clear 2", o);
            Assert.Contains("popup ResultPopup", o);
            Assert.Contains("ResultPopup/levelInfo: LEVEL - 2", o);
            Assert.Contains("ResultPopup/success", o);
            Assert.Contains("ResultPopup/starParticles1", o); // two stars
            Assert.DoesNotContain("starParticles2", o);
            Assert.Contains("ResultPopup/rewardCountText: 2/5", o); // reward block of levels 1-5
            Assert.Contains("fill rewardProgress: 0.40", o);
            Assert.DoesNotContain("itemShine", o);

            o = t.Run("call ResultPopup.OnClickVideo", "wait 2", "show");
            Assert.Contains("[Wallet] coin +10 (VideoReward) = 115", o);
            Assert.Contains("ResultPopup/coinText: 115", o);

            o = t.Run("call ResultPopup.OnClickNext", "wait 3", "show");
            Assert.Contains("popup -", o);
            Assert.Contains("levelInfo: LEVEL\\n3", o);

            o = t.Run("restart", "wait 3", "show");
            Assert.Contains("LevelWidget[1] level 2: open, cleared, stars 2", o);
            Assert.Contains("LevelWidget[2] level 3: open", o);
        }

        [Fact]
        public void Result_BlockRewardCounterAndBestStarsKept()
        {
            using var t = Open(10, 300);
            var level10 = Levels[9];
            level10.record.isClear = true;
            level10.record.starCount = 3; // an earlier three-star clear
            level10.SaveContext();

            var o = t.Run("call GameManager.OnClickHammer", "wait 1", "call GameManager.OnClickHammer", "wait 1", "call GameManager.OnClickHammer", "wait 4", "show");
            Assert.Contains("ResultPopup/alreadyClear", o);
            Assert.DoesNotContain("starParticles2", o); // this clear has fewer stars
            Assert.Contains("ResultPopup/rewardCountText: 5/5", o); // block 6-10 full: the next level, 11, is the progress
            Assert.Contains("ResultPopup/itemShine", o);

            o = t.Run("call ResultPopup.OnClickClose", "wait 3", "show"); // closing also pays the block reward
            Assert.Contains("[Wallet] coin +50 (ClearReward) = 55", o);
            Assert.Contains("page LevelPage", o);
            Assert.Equal(1, PlayerPrefs.GetInt("REWARD_GET_COUNT"));

            o = t.Run("restart", "wait 3", "show");
            Assert.Contains("LevelWidget[5] level 10: open, cleared, stars 3", o);
            Assert.Contains("LevelWidget[10] level 11: open", o);

            // failing level 11 shows the block of levels 11-25 and its reward, that of level 25
            t.Run("call LevelWidget[10].OnClickLevelWidget", "wait 1.5");
            for (int i = 0; i < 5; i++) EmptyTurn(t);
            o = t.Run("wait 2", "call RevivalPopup.OnClickNoThanks", "wait 2", "show");
            Assert.Contains("ResultPopup/levelInfo: LEVEL - 11", o);
            Assert.Contains("ResultPopup/rewardCountText: 0/15", o);
            Assert.Contains("ResultPopup/rubyCount: x100", o);
            Assert.Contains("LEVEL\\n11", t.Run("call ResultPopup.OnClickNext", "wait 3", "show")); // retry works
        }

        [Fact]
        public void Revival_PaysAndRemovesTheThreeLowestRows()
        {
            using var t = Open(2, 300, stacked: true);
            for (int i = 0; i < 5; i++) EmptyTurn(t);
            var o = t.Show();
            Assert.Contains("popup RevivalPopup", o);
            Assert.Contains("state GAMEOVER", o);

            // the first tap comes while "no thanks" is still fading in and is ignored
            o = t.Run("call RevivalPopup.OnClickPlay", "wait 2", "call RevivalPopup.OnClickPlay", "wait 3", "show");
            Assert.Single(o.Split('\n'), l => l.StartsWith("[Wallet]"));
            Assert.Contains("[Wallet] coin -200 (revival) = 105", o);
            Assert.Equal("row -2: 2:LU/1 5:NORMAL/2 8:RU/1", Board(o)); // only the top row is left
            Assert.Contains("state CAN_INPUT", o);
            Assert.Contains("popup -", o);
            Assert.Equal(2, PlayerPrefs.GetInt(RevivalPopup.FIRST_REVIVAL_LEVEL));
        }

        [Fact]
        public void Revival_ShortOfCoinsOpensStoreThenDeclineFailsAndRetry()
        {
            using var t = Open(2); // 5 coins
            var start = Board(t.Show());
            for (int i = 0; i < 5; i++) EmptyTurn(t);
            var o = t.Run("wait 2", "call RevivalPopup.OnClickPlay", "wait 1", "show");
            Assert.Contains("popup StorePopup,RevivalPopup", o);
            Assert.DoesNotContain("[Wallet]", o);

            o = t.Run("call StorePopup.OnClickClose", "wait 1", "call RevivalPopup.OnClickNoThanks", "wait 2", "show");
            Assert.Contains("[Analytics] stage end fail 0", o);
            Assert.Contains("popup ResultPopup", o);
            Assert.Contains("ResultPopup/fail", o);
            Assert.DoesNotContain("starParticles0", o);
            Assert.Contains("ResultPopup/rewardCountText: 0/5", o);

            o = t.Run("call ResultPopup.OnClickNext", "wait 3", "show"); // retry
            Assert.Contains("[Analytics] stage start 02", o);
            Assert.Equal(start, Board(o));
            Assert.Contains("state CAN_INPUT", o);
            Assert.Equal(0, Levels[1].record.starCount);
        }

        static RectTransform Item(int i) =>
            Object.FindObjectOfType<StorePopup>().GetComponentsInChildren<RectTransform>(true).First(r => r.name == "itemTransforms" + i);

        [Fact]
        public void Store_PricesUnpaidPurchaseAndLayout()
        {
            using var t = Open(2);
            var o = t.Run("call PlayPage.OnClickStore", "wait 1", "show");
            Assert.Equal("text StorePopup/prices0: $ 2.99\ntext StorePopup/prices1: $ 0.99\ntext StorePopup/prices2: $ 2.99\n" +
                "text StorePopup/prices3: $ 4.99\ntext StorePopup/prices4: $ 9.99\ntext StorePopup/prices5: $ 19.99",
                Fields(o, "text StorePopup/prices"));
            Assert.True(Item(0).gameObject.activeSelf);
            Assert.Equal(180f, Item(1).anchoredPosition.y);
            Assert.Equal(-292f, Item(5).anchoredPosition.y);

            o = t.Run("call StorePopup.OnClickItem 300coins", "wait 2", "show");
            Assert.Contains("[Store] buy coins_300 (consumable): unpaid", o);
            Assert.DoesNotContain("[Wallet]", o);
            Assert.DoesNotContain("storeCurtain", o); // the curtain lifted
            Assert.Equal(5, Coins);

            PriveLio.Wallet.Gain("RemoveAds", 1, "test");
            t.Run("call StorePopup.OnClickClose", "wait 1", "call PlayPage.OnClickStore", "wait 1");
            Assert.False(Item(0).gameObject.activeSelf);
            Assert.Equal(278f, Item(1).anchoredPosition.y);
            Assert.Equal(-294f, Item(5).anchoredPosition.y);
        }

        [Fact]
        public void Store_PaidPurchaseGrantsAndRefreshesLayout()
        {
            using var t = Open(2);
            PriveLio.Store.UncleBill.AnswerPaid = true; // the stand-in's test switch
            var o = t.Run("call PlayPage.OnClickStore", "wait 1", "call StorePopup.OnClickItem 300coins", "wait 2", "show");
            Assert.Contains("[Wallet] coin +300 (iap) = 305", o);
            Assert.Contains("StorePopup/coinText: 305", o);
            Assert.Contains("FIRST_BUY_LEVEL", o);

            o = t.Run("call StorePopup.OnClickItem RemoveAds", "wait 1");
            Assert.DoesNotContain("FIRST_BUY_LEVEL", o); // only the first purchase
            Assert.False(Item(0).gameObject.activeSelf);
            Assert.Equal(278f, Item(1).anchoredPosition.y);
        }
    }
}
