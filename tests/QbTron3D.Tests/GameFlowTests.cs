/*
 * Plays the game end to end through GameHarness: pieces settling, full slices scoring, a full
 * stack ending the game, high scores and check points saved and reloaded, timed slides, the side
 * panel's score count, the plasma layout and the last level granting awards. Tests read and write
 * the game's private fields by name through GameHarness.Get and Set. This sets up states that
 * would take long play to reach, such as pre-filled slices or a level already complete. The tests
 * then run frames until a condition holds.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Common;
using Common.Options;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using QbTron3D.GameStates;
using QbTron3D.Moves;
using QbTron3D.Panels;
using Xunit;
using Cube = Common.DefaultGameObject;

namespace QbTron3D.Tests
{
    public class GameFlowTests
    {
        private static Level Level(PlayState play) { return GameHarness.Get<Level>(play, "currentLevel"); }

        /// <summary>
        /// Setting datumCount equal to totalDatums makes the level count as done, so the next piece
        /// that settles finishes it, as the check point test shows.
        /// </summary>
        private static void Complete(Level level)
        {
            GameHarness.Set(level, "datumCount", GameHarness.Get<int>(level, "totalDatums"));
        }

        /// <summary>
        /// Taps Enter (down one frame, up the next) until the current piece settles or QbTron comes.
        /// </summary>
        private static void Drop(GameHarness harness, PlayState play)
        {
            DatumPiece piece = Level(play).CurrentDatum;
            // Each Frame holds Enter for one frame and then releases it, so every pass is a fresh
            // press. The loop stops once the level hands out another piece or QbTron becomes
            // active, and it fails after RunUntil's 20 s limit.
            harness.RunUntil(() =>
            {
                harness.Frame(Keys.Enter);
                return Level(play).CurrentDatum != piece || play.QbTron.IsActive;
            });
        }

        [Fact]
        public void PiecesSettleFullSlicesScoreAndAFullStackEndsTheGameWithTheScoreKept()
        {
            using (var harness = new GameHarness())
            {
                MainOptions.Instance["Difficulty"].Value = BaseOptions.Difficulty.Hard;
                PlayState play = harness.ToPlay();
                var stack = GameHarness.Get<Stack>(play, "stack");
                var fillers = new Cube[2 * 5 * 5];
                for (int i = 0; i < fillers.Length; i++)
                    stack.slices[i / 25].slots[i % 25 / 5][i % 5] = fillers[i] = new Cube();
                DatumPiece piece = Level(play).CurrentDatum;

                Drop(harness, play);
                // Both full slices went (bonus 2): 200 x Hard (3) x 2 squared; the piece fell two layers to the floor.
                Assert.All(fillers, c => Assert.False(c.live));
                Assert.Equal(2400, GameHarness.Get<int>(play, "score"));
                Assert.All(piece.GameObjects, c => Assert.True(c.live));
                Assert.Contains(stack.slices[0].slots.SelectMany(r => r), c => piece.GameObjects.Contains(c));
                // Every cube left in the stack must be one of the piece's, sit in the slice its
                // height gives and take that slice's colour. Slice z holds Z above 10z up to 10z +
                // 10; for example, Z = 15 gives ceil(1.5) - 1 = 1.
                for (int z = 0; z < stack.depth; z++)
                    foreach (GameObject cube in stack.slices[z].slots.SelectMany(r => r).Where(c => c != null))
                    {
                        Assert.Contains(cube, piece.GameObjects);
                        Assert.Equal(z, (int)Math.Ceiling(cube.position.Z / 10) - 1);
                        Assert.Equal(Stack.Colors[z], cube.color);
                    }

                // Fill the pit below the top layer (one hole a layer): the next piece is stuck as it spawns.
                for (int z = 0; z < stack.depth - 1; z++)
                    for (int i = 0; i < 24; i++)
                        if (stack.slices[z].slots[i / 5][i % 5] == null)
                            stack.slices[z].slots[i / 5][i % 5] = new Cube();
                harness.RunUntil(() => play.QbTron.HasFinished);
                Assert.True(stack.IsFull);
                Assert.False(play.QbTron.Lost);

                // QbTron wins and leaves; the new high score is shown, then saved on close.
                harness.RunUntil(() => harness.State is ScoresState);
                // One more frame draws the score screen, and the score must then show as eight
                // zero-padded digits within 3 s.
                harness.Game.RunOneFrame();
                harness.RunUntil(() => GraphicsDevice.ScreenText.Contains("00002400"), 3);
                // Enter leaves the score screen for the menu and writes Guest-hiscore.xml under
                // the QbTron folder.
                harness.Frame(Keys.Enter);
                Assert.IsType<MenuState>(harness.State);
                Assert.True(File.Exists(Path.Combine(harness.SaveFolder, "QbTron", "Guest-hiscore.xml")));
                // The second harness runs in full mode because High Scores is disabled in trial.
                // Its constructor clears HiScore.Instance and points storage at a new folder, so
                // resetting RootPath to the first folder means the score shown can only come from
                // the saved file.
                using (var again = new GameHarness(trial: false))
                {
                    StorageDevice.RootPath = harness.SaveFolder;
                    again.ToMenu();
                    again.Choose("High Scores");
                    Assert.Contains("00002400", GraphicsDevice.ScreenText);
                }
            }
        }

        [Fact]
        public void CompletedLevelSavesACheckPointThatResumesThere()
        {
            using (var harness = new GameHarness(trial: false))
            {
                MainOptions.Instance["Difficulty"].Value = BaseOptions.Difficulty.Medium;
                PlayState play = harness.ToPlay();
                // Completing level 1 and settling a piece moves play to level 2. It also saves a
                // check point whose level field holds 1, the level just finished, along with the
                // 20000 score.
                Complete(Level(play));
                Drop(harness, play);
                Assert.Equal(2, Level(play).ID);
                harness.Game.RunOneFrame();
                Assert.Contains("5x4x11", GraphicsDevice.ScreenText);
                Assert.Equal(20000, GameHarness.Get<int>(play, "score"));
                Assert.True(play.QbTron.IsActive);
                Assert.False(play.QbTron.HasFinished);
                GameSave save = StorageProxy.LoadGame("Guest", null);
                Assert.Equal(1, save.level);
                Assert.Equal(20000, save.score);

                // Pause, Exit to Main, then Check Point with another difficulty set.
                harness.Frame(Keys.Escape);
                harness.Game.RunOneFrame();
                GameHarness.Get<Common.Dialogs.OptionsDialog>(play, "gameOptionsDlg").Selected = 2;
                harness.Frame(Keys.Enter);
                Assert.IsType<MenuState>(harness.State);
                harness.Game.RunOneFrame();
                // Easy is set here so the asserts below show that the check point restores its own
                // difficulty, Medium, in both the options and the level. It also resumes the same
                // PlayState at level 2 with the score kept.
                MainOptions.Instance["Difficulty"].Value = BaseOptions.Difficulty.Easy;
                harness.Choose("Check Point");
                Assert.Same(play, harness.State);
                Assert.Equal(2, Level(play).ID);
                Assert.Equal(20000, GameHarness.Get<int>(play, "score"));
                Assert.Equal(BaseOptions.Difficulty.Medium, MainOptions.Instance["Difficulty"].Value);
                Assert.Equal(BaseOptions.Difficulty.Medium, GameHarness.Get<BaseOptions.Difficulty>(Level(play), "difficulty"));
                Assert.Contains("5x4x11", GraphicsDevice.ScreenText);
            }
        }

        [Fact]
        public void PieceSlidesInOnItsOwnOnceTheLevelsWaitIsOver()
        {
            using (var harness = new GameHarness())
            {
                PlayState play = harness.ToPlay();
                harness.RunUntil(() => GameHarness.Get<IMove>(play, "currentMove").IsComplete);
                // Level 1 waits 2000 ms between slides.
                foreach (double seconds in new[] { 1.5, 2.1 })
                {
                    // The wait is measured against DateTime.Now, so the test backdates lastMoved
                    // instead of running frames for two seconds. At 1.5 s, one frame leaves the
                    // field alone; at 2.1 s, the frame starts a slide and stores a new time.
                    DateTime lastMoved = DateTime.Now.AddSeconds(-seconds);
                    GameHarness.Set(play, "lastMoved", lastMoved);
                    harness.Game.RunOneFrame();
                    Assert.Equal(seconds > 2, GameHarness.Get<DateTime>(play, "lastMoved") != lastMoved);
                }
                Assert.IsType<Slide>(GameHarness.Get<IMove>(play, "currentMove"));
            }
        }

        [Fact]
        public void PanelScoreCountsUpToTheScoreAndStopsThere()
        {
            using (var harness = new GameHarness())
            {
                harness.Game.RunOneFrame();
                var panel = new RightPanel(GameHarness.Get<GraphicsDeviceManager>(harness.Game, "graphics"), harness.Game.Content);
                // A rise under 50, then one of 175, which steps by 3.
                foreach (int score in new[] { 30, 205 })
                {
                    // The rise of 175 at 3 a step needs 59 steps, well within the 100 sets, and
                    // the assert shows the count stops at 205 instead of passing it.
                    for (int i = 0; i < 100; i++) panel.Score = score;
                    Assert.Equal(score, GameHarness.Get<int>(panel, "displayedScore"));
                }
            }
        }

        [Fact]
        public void PlasmaOfAnyShapeIsLaidOutColumnByColumn()
        {
            // The test reads pixels as [x, y] with x below 3 and y below 2. The flat arrays hold
            // column x at indices 2x and 2x + 1, so x = 2, y = 1 is index 5.
            PlasmaGenerator.Init(2, 3);
            var pixels = (uint[,])typeof(PlasmaGenerator).GetField("pixels", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            uint[] plasma = PlasmaGenerator.Generate();
            uint[] colors = PlasmaGenerator.GetColors(plasma);
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 2; y++)
                {
                    // Each plasma value is the pixel plus LastShift, modulo 255, and its colour is
                    // the palette entry at that value.
                    Assert.Equal((pixels[x, y] + PlasmaGenerator.LastShift) % 255, plasma[x * 2 + y]);
                    Assert.Equal(PlasmaGenerator.palette[plasma[x * 2 + y]], colors[x * 2 + y]);
                }
        }

        [Fact]
        public void LastLevelClearedBeatsQbTronAndGrantsTheAwards()
        {
            using (var harness = new GameHarness(trial: false))
            {
                MainOptions.Instance["Difficulty"].Value = BaseOptions.Difficulty.Medium;
                // Filling every slot with 99999 keeps this run's score out of the table, so the
                // end screen leads straight to the menu.
                for (int i = 0; i < StorageProxy.MaxSlots; i++) HiScore.Instance.entries[i].score = 99999;
                PlayState play = harness.ToPlay();
                Level last = Level(play);
                while (last.NextLevel != null) last = last.NextLevel;
                Assert.Equal(10, last.ID);
                // Level 10 takes over the piece in play, with its last datum handed out.
                GameHarness.Set(last, "current", Level(play).CurrentDatum);
                Complete(last);
                GameHarness.Set(play, "currentLevel", last);
                Drop(harness, play);
                Assert.True(play.QbTron.HasFinished);
                Assert.True(play.QbTron.Lost);

                harness.RunUntil(() => harness.State is EndState);
                harness.Game.RunOneFrame();
                Assert.Contains("Award: Beginner Gem", GraphicsDevice.ScreenText);
                Assert.Contains("Award: Apprentice Gem", GraphicsDevice.ScreenText);
                Assert.DoesNotContain("Master Dragon Eye", GraphicsDevice.ScreenText);
                // A fresh instance is set first so that the flags checked come from the saved
                // file: Medium granted only the first two awards.
                Awards.Instance = new Awards(Awards.MaxAwards);
                Awards saved = StorageProxy.LoadAwards("Guest");
                Assert.Equal(new[] { true, true, false }, saved.awards.Select(a => a.Awarded));
                // No new high score: on to the menu.
                harness.Frame(Keys.Enter);
                Assert.IsType<MenuState>(harness.State);
            }
        }
    }
}
