/*
 * Checks the shared game library: the menu options and how they cycle, dialog navigation and
 * closing, high-score ranking, awards by difficulty, saving and loading per player, the scene's
 * object list and the explosion's particle limit. Several tests change process-wide singletons, so
 * each test object snapshots the Difficulty option and the score and award singletons and restores
 * them in Dispose. Tests that need a running game or saved files wrap their work in a GameHarness.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Dialogs;
using Common.Options;
using Common.Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using D = Common.Options.BaseOptions.Difficulty;

namespace QbTron3D.Tests
{
    /// <summary>
    /// xUnit builds a fresh instance for each test and disposes it afterwards, so the snapshots
    /// below are taken before each test and restored after it. Tests in this assembly run one at a
    /// time, so no other test sees the swapped singletons.
    /// </summary>
    public class CommonTests : IDisposable
    {
        readonly Option difficulty = MainOptions.Instance["Difficulty"];
        readonly object wasValue = MainOptions.Instance["Difficulty"].Value;
        readonly bool wasEnabled = MainOptions.Instance["Difficulty"].Enabled;
        readonly HiScore scores = HiScore.Instance;
        readonly Awards awards = Awards.Instance;

        public void Dispose()
        {
            difficulty.Value = wasValue;
            difficulty.Enabled = wasEnabled;
            HiScore.Instance = scores;
            Awards.Instance = awards;
        }

        // Keys up, down, up: Dialog's shared previous state starts and ends clear.
        static void Press(Dialog dialog, Keys key)
        {
            // The leading empty state makes the key read as newly pressed even when earlier input
            // left it down; the trailing one leaves nothing held for the next call.
            foreach (var keys in new[] { new Keys[0], new[] { key }, new Keys[0] })
            {
                Keyboard.SetState(new KeyboardState(keys));
                dialog.Update(new GameTime());
            }
        }

        static int Add(HiScore table, int score, bool isNew = false)
        {
            // SetScore returns the entry's index in the table, or -1 when the entry does not
            // place.
            var e = new HiScore.Entry { score = score, IsNew = isNew };
            return table.SetScore(ref e);
        }

        [Fact]
        public void OptionsKeepMenuOrderAndCycleOnlyWhenEnabled()
        {
            BaseOptions options = MainOptions.Instance;
            Assert.Equal(new[] { "New Game", "Check Point", "Difficulty", "High Scores", "Mission Text", "Sound", "Music",
                "Controls", "Unlock Full Game", "Thank-You Note", "Quit" }, options.Items.Select(o => o.Name));
            Assert.Same(difficulty, options[2]);
            difficulty.Value = D.Easy;
            difficulty.Enabled = true;
            var seen = new List<object>();
            // When the option is enabled, each Select steps Easy to Medium to Hard and wraps back
            // to Easy; when it is disabled, Select keeps the value.
            for (int i = 0; i < 3; i++) { difficulty.Select(); seen.Add(difficulty.Value); }
            Assert.Equal(new object[] { D.Medium, D.Hard, D.Easy }, seen);
            difficulty.Enabled = false;
            difficulty.Select();
            Assert.Equal(D.Easy, difficulty.Value);
        }

        [Fact]
        public void DialogsMoveOverVisibleEntriesAndCloseOnEnabledChoiceOrCancel()
        {
            using (var harness = new GameHarness())
            {
                harness.Game.RunOneFrame(); // trial: Check Point off, 8 and 9 hidden
                var graphics = GameHarness.Get<GraphicsDeviceManager>(harness.Game, "graphics");
                var dlg = new OptionsDialog(MainOptions.Instance, graphics, "maindlg");
                dlg.Load(harness.Game.Content);
                dlg.Show();
                var closed = new List<Dialog.UserAction>();
                dlg.ClosedEvent += closed.Add;
                var path = new List<int>();
                // Up wraps to Quit (10), a second Up skips the hidden 9 and 8 to reach 7, Down
                // goes back to 10 and wraps to 0, and the last Down stops on 1. So the disabled
                // Check Point can still be selected, and Enter on it closes nothing.
                foreach (Keys key in new[] { Keys.Up, Keys.Up, Keys.Down, Keys.Down, Keys.Down })
                {
                    Press(dlg, key);
                    path.Add(dlg.Selected);
                }
                Assert.Equal(new[] { 10, 7, 10, 0, 1 }, path);
                Press(dlg, Keys.Enter);
                Assert.Empty(closed);
                dlg.Selected = 4;
                // GameHarness set Mission Text On, so Enter turns it Off and reports OK while the
                // dialog stays active; only Escape deactivates it, reporting Cancel.
                Press(dlg, Keys.Enter);
                Assert.Equal(BaseOptions.Switch.Off, MainOptions.Instance["Mission Text"].Value);
                Assert.True(dlg.IsActive);
                Press(dlg, Keys.Escape);
                Assert.False(dlg.IsActive);
                Assert.Equal(new[] { Dialog.UserAction.OK, Dialog.UserAction.Cancel }, closed);

                var basic = new BasicDialog(graphics, "controlsdlg");
                basic.Load(harness.Game.Content);
                closed.Clear();
                basic.ClosedEvent += closed.Add;
                Press(basic, Keys.Enter);
                Assert.Empty(closed);
                foreach (Keys key in new[] { Keys.Enter, Keys.Escape })
                {
                    basic.Show();
                    Press(basic, key);
                    Assert.False(basic.IsActive);
                }
                Assert.Equal(new[] { Dialog.UserAction.OK, Dialog.UserAction.Cancel }, closed);
            }
        }

        [Fact]
        public void HiScoreRanksBelowEqualScoresAndDropsTheLast()
        {
            // Ten adds of 10 to 100 each return 0, since each new score tops the table. Then 55
            // goes in at 5, below 100, 90, 80, 70 and 60, and pushes 10 out. A second 90 goes in
            // at 2, below the equal 90, and pushes 20 out. Finally 30 would rank below the
            // existing 30 at index 10, past the last slot, so it returns -1.
            var table = new HiScore();
            for (int score = 10; score <= 100; score += 10) Assert.Equal(0, Add(table, score));
            Assert.False(table.HasNew);
            Assert.Equal(5, Add(table, 55, true));
            Assert.Equal(2, Add(table, 90));
            Assert.Equal(-1, Add(table, 30));
            Assert.Equal(new[] { 100, 90, 90, 80, 70, 60, 55, 50, 40, 30 }, table.entries.Select(e => e.score));
            Assert.True(table.HasNew);
            table.Touch();
            Assert.False(table.HasNew);
        }

        [Fact]
        public void HiScoresAreSavedAndLoadedPerPlayer()
        {
            using (new GameHarness())
            {
                StorageProxy.Initialize();
                HiScore saved = HiScore.Instance;
                var entry = new HiScore.Entry { score = 1234, date = new DateTime(2009, 5, 1), difficulty = D.Hard, IsNew = true };
                saved.SetScore(ref entry);
                StorageProxy.SaveHiscore(saved, "Guest");
                HiScore.Instance = new HiScore();
                // A player with no saved file gets the current instance back, while loading Guest
                // replaces HiScore.Instance with the loaded table.
                Assert.Same(HiScore.Instance, StorageProxy.LoadHiscore("Nobody"));
                HiScore loaded = StorageProxy.LoadHiscore("Guest");
                Assert.Same(loaded, HiScore.Instance);
                Assert.Equal(saved.entries, loaded.entries);
            }
        }

        [Fact]
        public void AwardsGoToFullGamesForTheLevelAndEasierOnesOnceAndAreSaved()
        {
            using (new GameHarness())
            {
                StorageProxy.Initialize();
                Assert.Empty(Awards.Instance.Apply(D.Hard));
                Guide.SimulateTrialMode = false;
                // A fresh table shows that each award is given only once: Easy grants the first,
                // then Hard grants the other two without repeating it.
                var other = new Awards(Awards.MaxAwards);
                Assert.Equal(new[] { "Beginner Gem" }, other.Apply(D.Easy).Select(a => a.Name));
                Assert.Equal(new[] { "Apprentice Gem", "Master Dragon Eye" }, other.Apply(D.Hard).Select(a => a.Name));
                // Medium grants the Easy and Medium awards together; a second Medium finds both
                // held and returns nothing.
                Assert.Equal(new[] { "Beginner Gem", "Apprentice Gem" }, Awards.Instance.Apply(D.Medium).Select(a => a.Name));
                Assert.Empty(Awards.Instance.Apply(D.Medium));

                StorageProxy.SaveAwards(Awards.Instance, "Guest");
                Awards.Instance = new Awards(Awards.MaxAwards);
                StorageProxy.LoadAwards("Guest");
                Assert.Equal(new[] { "Beginner GemTrue", "Apprentice GemTrue", "Master Dragon EyeFalse" },
                    Awards.Instance.awards.Select(a => a.Name + a.Awarded));
            }
        }

        [Fact]
        public void SceneKeepsLiveObjectsByIdInLoadOrder()
        {
            using (var harness = new GameHarness())
            {
                harness.Game.RunOneFrame();
                var scene = new DefaultScene(GameHarness.Get<GraphicsDeviceManager>(harness.Game, "graphics"));
                GameObject b = scene.Load("b", "cube", harness.Game.Content), a = scene.Load("a", "cube", harness.Game.Content);
                Assert.Same(a, scene["a"]);
                Assert.Equal(new[] { b, a }, scene.Objects);
                b.live = false;
                Assert.Equal(new[] { a }, scene.Objects);
                scene.Reset();
                Assert.Empty(scene.Objects);
            }
        }

        [Fact]
        public void ExplosionKeepsAtMostMaxParticlesUntilTheirDurationIsOver()
        {
            using (var harness = new GameHarness())
            {
                harness.Game.RunOneFrame();
                var boom = harness.Game.Components.OfType<ExplosionParticleSystem>().Single();
                var counts = new List<int>();
                foreach (double seconds in new[] { 1, 0.9, 0.2, 0.5, 0.5 })
                {
                    // Only the first two rounds add particles, 60 each; the limit of 100 keeps
                    // just 40 of the second batch.
                    for (int i = 0; counts.Count < 2 && i < 60; i++) boom.AddParticle(Vector3.Zero, Vector3.Zero);
                    // The updates last 1, 0.9, 0.2, 0.5 and 0.5 s. The first batch has lived 1.9 s
                    // after the second update and 2.1 s after the third, when it is gone and 40
                    // remain. Those 40 reach 2.1 s at the fifth update, which leaves none.
                    boom.Update(new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
                    counts.Add(GameHarness.Get<int>(boom, "activeCount"));
                }
                Assert.Equal(new[] { 60, 100, 40, 40, 0 }, counts);
            }
        }
    }
}
