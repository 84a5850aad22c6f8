// Playing a level, joystick aim, special blocks, tutorials and the rules they rest on.
// Special blocks run on small levels built here; a straight-up shot (slider at 90) from the centre
// flies up column 5 and lands back at x = 0, so each turn is the same.
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test opens a level, drives it through script commands passed to TestGame.Run, and
    /// checks the text dump from show or live GameManager objects. Tile type codes in these tests
    /// match the names the dump prints: 0 NORMAL, 1 LD, 5 ROWHIT, 6 COLUMNHIT, 7 MOVEUP, 8 FIXED, 9
    /// INFINITYFIXED, 10 CO, 11 CC, 13 FCC, 15 BALLADD and 16 booster.
    /// </summary>
    public class PlayTests
    {
        /// <summary>
        /// Turn and several tests use this fixed angle, so the special-block levels below play out
        /// the same way each turn.
        /// </summary>
        const string Up = "call GameManager.MoveAsJoystickUp 90";

        /// <summary>
        /// Tiles are stored row by row with 11 columns, so tile (c, r) sits at index r * 11 + c.
        /// For example, (5, 2, 0, 50) in a 3-row level lands at index 27 as a normal block with
        /// life 50. A row at or beyond rows throws from the list indexer, and when two tuples name
        /// the same cell the later one wins.
        /// </summary>
        static Data.LevelData Level(int rows, int balls, params (int c, int r, int type, int life)[] tiles)
        {
            // No star thresholds are set here; a test that needs them assigns star1 to star3 on
            // the returned level.
            var level = new Data.LevelData { index = 4, ballCount = balls, tiles = new List<Data.TileData>() };
            // Every cell starts as type -1 with life 0, which these tests treat as empty.
            for (int i = 0; i < rows * 11; i++) level.tiles.Add(new Data.TileData(-1, 0));
            foreach (var t in tiles) level.tiles[t.r * 11 + t.c] = new Data.TileData(t.type, t.life);
            return level;
        }

        /// <summary>A new install (first run: level 1), then the given level opened on the play page.</summary>
        static TestGame Open(Data.LevelData level)
        {
            var t = new TestGame();
            t.Run("wait 1.5");
            // The level object is handed straight to the play page, so a test can build any board
            // without touching saved level data.
            Alpha.APPageManager.Change("PlayPage", level);
            // The wait lets the play page build its board before the test reads it.
            t.Run("wait 1.5");
            return t;
        }

        /// <summary>A first run on data set A (the ad id picks it: byte sum 100 % 10 &lt; 5): level 1 opens.</summary>
        static TestGame FirstRunA()
        {
            var t = new TestGame();
            // The ad id and the cleared launch flag make the restart below behave as a first run
            // on data set A.
            PlayerPrefs.SetString("PriveLio.ADID", "d");
            PlayerPrefs.DeleteKey("PriveLio.Launched");
            // The prefs are saved before the restart command so that the relaunch sees them.
            PlayerPrefs.Save();
            t.Run("restart", "wait 1.5");
            return t;
        }

        /// <summary>
        /// Each loop pass fires one straight-up shot and then polls in 0.5 s steps while balls fly
        /// or blocks move. The poll stops after 80 steps, which is about 40 s more per turn. Only
        /// one dump is returned, taken after the last turn, so a test with turns = 3 sees the board
        /// once, three rows lower.
        /// </summary>
        static string Turn(TestGame t, int turns = 1)
        {
            for (int i = 0; i < turns; i++)
            {
                // The one-second wait lets the shot get under way, so the poll below does not read
                // a state from before the launch.
                t.Run(Up, "wait 1");                                               // then until the turn is over
                for (int s = 0; s < 80 && GameManager.Instance.State is GameManager.STATE.MOVE_BALL or GameManager.STATE.MOVE_BLOCK; s++)
                    t.Run("wait 0.5");
            }
            return t.Show();
        }

        /// <summary>
        /// Removed blocks and NONE tiles are skipped. The result is null when no live block sits at
        /// that column and row.
        /// </summary>
        static CBlock At(int c, int r) => GameManager.Instance.Blocks.FirstOrDefault(b => !b.IsRemove && b.X == c && b.Height == r && b.TT != TileType.NONE);

        /// <summary>
        /// The block's spriteRenderer field is read by name. A sprite name such as obj_brick_12
        /// carries the tier that GetSpriteIndex chose for it.
        /// </summary>
        static string Sprite(CBlock b) => Scenes.Field<SpriteRenderer>(b, "spriteRenderer").sprite?.name;

        /// <summary>
        /// Restricted to reference types, so it suits Transform and GameObject fields.
        /// </summary>
        static T Field<T>(object o, string name) where T : class => Scenes.Field<T>(o, name);

        // ---- play a level -----------------------------------------------------------------------

        [Fact]
        public void PlayLevelOne_DragAimsReleaseShootsAndTheBoardMovesDown()
        {
            using var t = FirstRunA();
            var o = t.Show();
            Assert.Contains("dataset A", o);
            Assert.Contains("row  1: 4:NORMAL/1 5:NORMAL/2 6:NORMAL/1", o);       // from A/levels/1.txt
            Assert.Contains("row  0: 3:NORMAL/1 4:NORMAL/1 5:NORMAL/1 6:NORMAL/1 7:NORMAL/1", o);
            Assert.Equal("obj_brick_12", Sprite(At(5, 1)));                        // life 2 of max 2
            Assert.Equal("obj_brick_6", Sprite(At(4, 1)));                         // life 1 of 2
            // Kept so the end point after the turn can be compared against it.
            var start = GameManager.Instance.EndPoint;

            o = t.Run("down 300 900", "show");
            Assert.Matches(@"guide dots [1-9]\d*", o);
            // The release point differs from the press point, so the shot follows the dragged aim.
            o = t.Run("up 320 900", "wait 0.5", "show");
            Assert.Contains("state MOVE_BALL", o);
            Assert.Contains("guide dots 0", o);

            o = t.Run("wait 8", "show");
            Assert.Contains("state CAN_INPUT", o);
            Assert.Contains("text scoreHandler/score: 60", o);                     // three blocks: 10 + 20 + 30
            Assert.Contains("row  0: 4:NORMAL/1 6:NORMAL/1", o);                   // moved down one row
            Assert.Contains("row -1: 3:NORMAL/1 6:NORMAL/1 7:NORMAL/1", o);
            Assert.Equal("obj_brick_12", Sprite(At(4, 0)));                        // max life is now 1
            var end = GameManager.Instance.EndPoint;
            Assert.NotEqual(start.x, end.x, 3);                                    // first ball home moved it
            Assert.Equal(-3.115f, end.y, 3);
            // Every ball gathers at the new end point's x before the next turn.
            Assert.All(GameManager.Instance.BallList, b => Assert.Equal(end.x, b.transform.position.x, 3));
        }

        // ---- joystick ---------------------------------------------------------------------------

        [Fact]
        public void Joystick_SliderAimsReleaseOverItShootsReleaseOutsideRecentres()
        {
            // Three balls, with a single life-50 block in column 5, row 2.
            using var t = Open(Level(3, 3, (5, 2, 0, 50)));
            var slider = (UnityEngine.UI.Slider)Game.Instances(typeof(UnityEngine.UI.Slider))[0];
            var o = t.Run("pointer down JoystickHandler", "set Slider.value 60", "show");
            Assert.Matches(@"guide dots [1-9]\d*", o);
            // Leaving the joystick cancels the aim, so the dots vanish.
            o = t.Run("pointer exit JoystickHandler", "show");
            Assert.Contains("guide dots 0", o);
            o = t.Run("pointer up JoystickHandler", "wait 0.5", "show");
            Assert.Contains("state CAN_INPUT", o);
            Assert.Contains("flying 0", o);
            // Releasing outside fires nothing and puts the slider back at 90, the straight-up
            // angle.
            Assert.Equal(90f, slider.value);

            o = t.Run("pointer down JoystickHandler", "set Slider.value 90", "pointer up JoystickHandler", "wait 0.3", "show");
            Assert.Contains("state MOVE_BALL", o);
            Assert.Contains("flying 3", o);
            o = t.Run("wait 4", "show");
            Assert.Contains("state CAN_INPUT", o);
            Assert.Contains("row  1: 5:NORMAL/47", o);                             // each of 3 balls hit once
        }

        // ---- special blocks ---------------------------------------------------------------------

        [Fact]
        public void RowHitHitsItsRow_BombClearsOrdinaryBlocksOfItsRow_FixedStays()
        {
            // One turn moves the ordinary blocks down one row, so the dump below is read one row
            // lower than this layout.
            using var t = Open(Level(5, 3,
                (5, 0, 5, 1), (3, 0, 0, 1), (7, 0, 1, 9), (9, 0, 9, 5),               // row hit, normal, LD, infinity
                (0, 1, 8, 9),                                                          // fixed
                (5, 2, 14, 1), (2, 2, 0, 9), (8, 2, 8, 9), (9, 2, 11, 3), (10, 2, 15, 1), // bomb row
                (5, 4, 0, 30)));
            var o = Turn(t);
            Assert.Contains("row  3: 5:NORMAL/28", o);                             // ball 1 set off the bomb
            // The fixed block at (0, 1) still sits on row 1, while the blocks from row 2 have
            // moved down beside it.
            Assert.Contains("row  1: 0:FIXED/9 9:CO/3 10:BALLADD/1", o);          // bomb spared change and ball add
            Assert.Contains("row -1: 7:LD/3", o);                                  // six passes through the row hit
            Assert.Equal("obj_brick_2_ld", Sprite(At(7, -1)));                     // 3 of max 28
            Assert.Contains("row  0: 9:INFINITYFIXED/5", o);                       // row hit can't hurt it; never moves
        }

        [Fact]
        public void ColumnHitHitsItsWholeColumn()
        {
            using var t = Open(Level(5, 3, (5, 0, 6, 1), (5, 2, 0, 50), (5, 4, 0, 1)));
            // The block at (5, 4) would show as row 3 after the move down if it had survived.
            var o = Turn(t);
            Assert.DoesNotContain("COLUMNHIT", o);                                 // used: gone next turn
            Assert.DoesNotContain("row  3", o);                                    // (5,4) only reachable by the item
            Assert.Contains("row  1: 5:NORMAL/41", o);                             // 3 direct + 6 passes through the item
        }

        [Fact]
        public void MoveUpIsUsedUpOnceTouched()
        {
            // The move-up block sits in the shot's column below a life-40 block in row 3.
            using var t = Open(Level(4, 3, (5, 0, 7, 1), (5, 3, 0, 40)));
            var o = Turn(t);
            Assert.DoesNotContain("MOVEUP", o);                                    // touched: removed on the move down
            Assert.Contains("state CAN_INPUT", o);
            // The life-40 block moved down one row; its life is not pinned here.
            Assert.Matches(@"row  2: 5:NORMAL/\d+", o);
        }

        [Fact]
        public void ChangeBlocksOpenAndCloseEachTurn()
        {
            // An FCC block at the bottom of the shot's column, plus a CC and a CO pair that swap
            // each turn.
            using var t = Open(Level(5, 3, (5, 0, 13, 2), (1, 2, 11, 3), (3, 2, 10, 3), (5, 4, 0, 30)));
            var o = t.Show();
            Assert.Contains("row  2: 1:CC/3 3:CO/3", o);
            Assert.Contains("row  0: 5:FCC/2", o);
            o = Turn(t);
            Assert.Contains("row  0: 5:FCO/2", o);                                 // closed: no damage, not moved
            Assert.Contains("row  1: 1:CO/3 3:CC/3", o);
            // The block above still has full life, so no ball got past the closed block in column
            // 5.
            Assert.Contains("row  3: 5:NORMAL/30", o);
            o = Turn(t);
            Assert.DoesNotContain("FCO", o);                                       // open: three hits kill it
            Assert.DoesNotContain("FCC", o);
            Assert.Contains("row  0: 1:CC/3 3:CO/3", o);
        }

        [Fact]
        public void BallAddGivesABallNextTurn_BoosterBlockFillsTheGauge()
        {
            // Both the ball-add block and one booster block lie in the shot's column; the booster
            // at column 0 is out of reach.
            using var t = Open(Level(5, 3, (5, 1, 15, 1), (5, 2, 16, 1), (0, 2, 16, 1), (5, 4, 0, 30)));
            var o = Turn(t);
            Assert.DoesNotContain("BALLADD", o);
            // Three balls plus one from the ball-add block.
            Assert.Contains("text PlayPage/ballText: x4", o);
            Assert.Contains("balls 4", o);
            Assert.Contains("fill boosterGauge: 0.50", o);                         // one of two booster blocks
            // The extra ball is launched on the very next shot.
            o = t.Run(Up, "wait 0.5", "show");
            Assert.Contains("flying 4", o);
        }

        // ---- tutorials --------------------------------------------------------------------------

        [Fact]
        public void LevelOneTutorial_StepsHandAndBackKey()
        {
            using var t = FirstRunA();
            var o = t.Show();
            var tut = GameManager.Instance.tutorialHandler;
            // The hand is read from the handler's private field so that its visibility can be
            // checked directly.
            var hand = Field<Transform>(tut, "hand");
            Assert.Contains("text tutorialHandler/text: Tap and Drag\\nto control balls’ way!", o);
            Assert.True(hand.gameObject.activeSelf);
            o = t.Run("key escape", "show");                                       // step 1 ignores back
            Assert.Contains("Tap and Drag", o);
            Assert.Contains("popup -", o);

            // The shot hides the hand at once, before the turn ends.
            t.Run(Up, "wait 0.3");
            Assert.False(hand.gameObject.activeSelf);
            o = t.Run("wait 1.9", "show");                                        // turn over: step 2 (closes by itself 2 s later)
            Assert.Contains("text tutorialHandler/text: Perfect!\\nLet’s you break all bricks!", o);
            Assert.False(hand.gameObject.activeSelf);
            o = t.Run("key escape", "wait 0.1", "show");                           // step 2 closes on back
            Assert.DoesNotContain("Perfect!", o);
            Assert.False(tut.IsTutorial);
            Assert.Contains("popup -", o);
        }

        [Fact]
        public void BoosterTutorial_Level3InSetA_Level11InSetB_OncePerDevice()
        {
            using var t = new TestGame();
            t.Run("wait 1.5");
            foreach (var set in new[] { "A", "B" })
            {
                // The flag is cleared so that each data set starts with the booster tutorial
                // unseen.
                PlayerPrefs.DeleteKey("SHOW_BOOSTER_TUTORIAL");
                PlayerPrefs.SetString("DataSet", set);
                PlayerPrefs.Save();
                // The daily reward is claimed so that its popup does not cover the level.
                t.Run("restart", "wait 2", "call DailyRewardPopup.OnClickClaim", "wait 1");
                GameObject booster = null;
                bool Opened(int number)                                                // the set's shipped level
                {
                    Alpha.APPageManager.Change("PlayPage", DataContainer<Data.Root>.Data.pack.levels[number - 1]);
                    t.Run("wait 1.5");
                    // The tutorial object is looked up on the first open of each set and reused
                    // for the later checks.
                    booster ??= Field<GameObject>(GameManager.Instance.tutorialHandler, "boosterTutorial");
                    return booster.activeSelf;
                }
                // The other set's level number does not show it: set A shows it on level 3 only,
                // set B on level 11 only.
                Assert.False(Opened(set == "A" ? 11 : 3), set);
                Assert.True(Opened(set == "A" ? 3 : 11), set);
                Assert.True(GameManager.Instance.tutorialHandler.IsTutorial);
                var o = t.Run("key escape", "show");                                   // back closes it
                Assert.False(booster.activeSelf);
                Assert.False(GameManager.Instance.tutorialHandler.IsTutorial);
                Assert.Contains("popup -", o);
                // Reopening the same level after closing the tutorial does not show it again.
                Assert.False(Opened(set == "A" ? 3 : 11), set);                        // once per device
            }
        }

        // ---- rules ------------------------------------------------------------------------------

        [Fact]
        public void OnlyCountableBlocksHoldOffTheClear()
        {
            // row hit, column hit, move up, infinity fixed, ball add, booster and empty never count
            using (var t = Open(Level(2, 3, (5, 1, 0, 3), (0, 0, 5, 1), (1, 0, 6, 1), (2, 0, 7, 1), (8, 0, 9, 1), (9, 0, 15, 1), (10, 0, 16, 1))))
            {
                // Three balls each hit the life-3 block in column 5 once and break it, leaving
                // only blocks that do not count.
                var o = Turn(t);
                Assert.Contains("state GAMECLEAR", o);
                Assert.Contains("popup ResultPopup", o);
            }
            // With the fixed block left, the level is not cleared after the same turn.
            using (var t = Open(Level(2, 3, (5, 1, 0, 3), (0, 0, 8, 1))))             // a fixed block counts
            {
                var o = Turn(t);
                Assert.Contains("state CAN_INPUT", o);
                Assert.Contains("popup -", o);
            }
        }

        [Fact]
        public void WarningAtRowMinus4_GameOverAtRowMinus5()
        {
            // The shot goes up the empty column 5 and hits nothing, so this row only moves down,
            // one row per turn.
            using var t = Open(Level(1, 3, (0, 0, 0, 1), (1, 0, 15, 1), (2, 0, 5, 1)));
            var warning = Field<GameObject>(GameManager.Instance, "warning");
            // Three turns bring the row to -3, one short of the warning.
            var o = Turn(t, 3);
            Assert.Contains("row -3:", o);
            Assert.False(warning.activeSelf);
            o = Turn(t);
            Assert.Contains("row -4: 0:NORMAL/1 1:BALLADD/1 2:ROWHIT/1", o);
            Assert.True(warning.activeSelf);
            Assert.Contains("state CAN_INPUT", o);
            // Shooting while the warning is up hides it.
            t.Run(Up, "wait 0.2");
            Assert.False(warning.activeSelf);                                       // hidden while balls fly
            o = t.Run("wait 4", "show");
            Assert.Contains("row -5: 0:NORMAL/1", o);                               // item blocks dropped at -5
            Assert.Contains("state GAMEOVER", o);
            Assert.Contains("popup RevivalPopup", o);
        }

        [Fact]
        public void SlotsRowsAndSpriteTiers()
        {
            using var t = Open(Level(3, 1, (5, 2, 0, 12), (0, 1, 0, 3), (4, 0, 0, 6)));   // one ball
            var gm = GameManager.Instance;
            // 13 rows of 11 slots.
            Assert.Equal(143, gm.Slots.Count);
            // The 55 slots before row 0 are five rows of 11. For example, tile (5, 2) maps to 55 +
            // 22 + 5 = 82.
            var b = gm.Slots[55 + 2 * 11 + 5].Block;                               // slot = 55 + tile index
            Assert.Equal((5, 2), (b.X, b.Height));
            // With r = 2, the block sits at y = 2 * 0.5 - 0.2 = 0.8.
            Assert.Equal(0.8f, b.transform.position.y, 3);                         // row r at r * 0.5 - 0.2
            // With c = 5, the block sits at x = 5 * 0.5 - 2.5 = 0.
            Assert.Equal(0f, b.transform.position.x, 3);                           // column c at c * 0.5 - 2.5
            // The second argument is the row plus the same 5-row offset, and a block exists at
            // column 0, row 1. Column 1 of that row is empty.
            Assert.True(gm.IsExistUnderBlock(0, 1 + 5));
            Assert.False(gm.IsExistUnderBlock(1, 1 + 5));
            Assert.Equal("obj_brick_3", Sprite(At(0, 1)));                          // 3 / 12 = 0.25
            Assert.Equal("obj_brick_6", Sprite(At(4, 0)));                          // 6 / 12 = 0.5
            Assert.Contains("state CAN_INPUT", Turn(t));                           // its landing ends the turn
            // After the turn the block sits one row lower, in slot 55 + 11 + 5 = 71.
            Assert.Same(b, gm.Slots[55 + 11 + 5].Block);
            Assert.Null(gm.Slots[55 + 2 * 11 + 5].Block);
            Assert.Equal("obj_brick_12", Sprite(b));                               // 11 of 11: still the max

            // life n of max 12 gives tier n (0 gives 1); a rate outside 0..1 gives 1
            for (int n = 0; n <= 12; n++) Assert.True(gm.GetSpriteIndex(n / 12f) == Math.Max(n, 1), $"{n}/12 -> {gm.GetSpriteIndex(n / 12f)}");
            Assert.Equal(1, gm.GetSpriteIndex(1.5f));
            Assert.Equal(1, gm.GetSpriteIndex(-0.1f));
        }

        [Fact]
        public void ScoreChainsWithinATurn_StarsFromThresholds()
        {
            // three blocks in column 5: 10 + 20 + 30 = 60; fill 0.6 + 0.4 * 60 / 100 = 0.84, two stars
            var level = Level(3, 3, (5, 0, 0, 1), (5, 1, 0, 1), (5, 2, 0, 1));
            // With 60 points, the score passes the first two thresholds but not the third.
            level.star1 = 10; level.star2 = 30; level.star3 = 100;
            using (var t = Open(level))
            {
                var o = Turn(t);
                Assert.Contains("text scoreHandler/score: 60", o);
                Assert.Contains("fill progress: 0.84", o);
                Assert.Equal(2, GameManager.Instance.scoreHandler.starCount);
                // All three blocks are broken in one turn, so the level is cleared and the result
                // opens.
                Assert.Contains("popup ResultPopup", o);
            }
            // no thresholds: 100 per countable block (30, 120, 240); the chain restarts each turn
            using (var t = Open(Level(3, 3, (5, 0, 0, 1), (5, 1, 0, 4), (0, 2, 0, 9))))
            {
                var o = Turn(t);
                // The first turn breaks only the life-1 block, scoring 10.
                Assert.Contains("text scoreHandler/score: 10", o);
                o = Turn(t);
                // The second turn breaks one more block, and its chain starts again at 10.
                Assert.Contains("text scoreHandler/score: 20", o);                  // 10 + 10, not 10 + 20
                Assert.Contains("fill progress: 0.13", o);                          // 0.2 * 20 / 30
                // A score of 20 is below the lowest derived threshold of 30, so no star is given.
                Assert.Equal(0, GameManager.Instance.scoreHandler.starCount);
            }
        }
    }
}
