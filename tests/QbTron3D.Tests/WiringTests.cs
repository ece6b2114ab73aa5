/*
 * Drives the running game through GameHarness to check its wiring end to end. The harness presses
 * keys one frame at a time and runs frames until a condition holds. It reads, sets and calls
 * private members by their field and method names. The tests cover keyboard moves with the pause
 * dialog, the path from New Game through the mission briefing into play, picking a 1920x1080
 * display mode when the adapter lists one, and how the game's messages are picked and cycled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Dialogs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using QbTron3D.GameObjects;
using QbTron3D.GameStates;
using QbTron3D.Moves;
using Xunit;

namespace QbTron3D.Tests
{
    public class WiringTests
    {
        [Fact]
        public void KeyboardMovesThePieceAndEscapePauses()
        {
            using (var harness = new GameHarness())
            {
                var play = harness.ToPlay();
                // A function rather than a stored value, so each check reads whichever move object
                // the play state holds at that moment.
                Func<IMove> move = () => GameHarness.Get<IMove>(play, "currentMove");
                // The current move must end first so the piece's position is read at rest and the
                // next key starts a new move.
                harness.RunUntil(() => move().IsComplete);
                var piece = GameHarness.Get<Level>(play, "currentLevel").CurrentDatum;
                float x = piece.Position.X;
                // A fresh piece's 3-wide box touches the right wall of the 5-wide stack; Left is free.
                GameHarness.Set(play, "lastMoved", DateTime.Now);
                harness.Frame(Keys.A);
                harness.RunUntil(() => move().IsComplete);
                // One column is 10 units wide, so a single Left press takes the piece from x to x
                // - 10.
                Assert.Equal(x - 10, piece.Position.X);

                harness.Frame(Keys.Escape);
                // A further frame makes the pause dialog draw before its text is checked.
                harness.Game.RunOneFrame();
                var pause = GameHarness.Get<OptionsDialog>(play, "gameOptionsDlg");
                Assert.True(pause.IsActive);
                Assert.Contains("Resume", GraphicsDevice.ScreenText);

                // Down and back Up to Resume, then Enter: play goes on. The Down also queued a turn.
                foreach (Keys key in new[] { Keys.Down, Keys.Up, Keys.Enter }) harness.Frame(key);
                Assert.False(pause.IsActive);
                harness.RunUntil(() => move().IsComplete);
                // The position is read again because the queued turn may have moved the piece.
                x = piece.Position.X;
                GameHarness.Set(play, "lastMoved", DateTime.Now);
                harness.Frame(Keys.A);
                harness.RunUntil(() => move().IsComplete);
                Assert.Equal(x - 10, piece.Position.X);
            }
        }

        [Fact]
        public void NewGameWithMissionTextOnBriefsAndEnterStartsPlay()
        {
            using (var harness = new GameHarness())
            {
                harness.ToMenu();
                harness.Choose("New Game");
                Assert.IsType<MissionState>(harness.State);
                harness.Frame(Keys.Enter);
                harness.Game.RunOneFrame();
                Assert.IsType<PlayState>(harness.State);
            }
        }

        [Fact]
        public void DeviceTakesFullHdWhenTheAdapterOffersIt()
        {
            // This test changes the adapter's mode list, and the finally block puts the saved list
            // back so later tests see the original modes.
            IEnumerable<DisplayMode> saved = GraphicsAdapter.DefaultAdapter.SupportedDisplayModes;
            try
            {
                using (var harness = new GameHarness())
                {
                    // The mode is added after the harness is built but before its first frame, so
                    // it is in the list when that frame sets up the device.
                    GraphicsAdapter.DefaultAdapter.SupportedDisplayModes =
                        saved.Concat(new[] { new DisplayMode(1920, 1080, 60, SurfaceFormat.Color) }).ToArray();
                    harness.Game.RunOneFrame();
                    var graphics = GameHarness.Get<GraphicsDeviceManager>(harness.Game, "graphics");
                    Assert.Equal(1920, graphics.GraphicsDevice.Viewport.Width);
                    Assert.Equal(1080, graphics.GraphicsDevice.Viewport.Height);
                }
            }
            finally
            {
                GraphicsAdapter.DefaultAdapter.SupportedDisplayModes = saved;
            }
        }

        [Fact]
        public void RandomMessagesCanPickEveryEntryAndTauntsStartOverAfterTheLast()
        {
            using (var harness = new GameHarness())
            {
                // A frame runs first so the graphics manager has a device before the game object
                // is built on it.
                harness.Game.RunOneFrame();
                var qbTron = new QbTron(GameHarness.Get<GraphicsDeviceManager>(harness.Game, "graphics"));
                var seen = new HashSet<object>();
                // Two hundred picks from a two-entry array should reach both entries if every
                // index can be picked.
                for (int i = 0; i < 200; i++)
                    seen.Add(GameHarness.Call(qbTron, "GetRandomMessage", new object[] { new[] { "a", "b" } }));
                Assert.Equal(new HashSet<object> { "a", "b" }, seen);

                qbTron.Load(harness.Game.Content);
                var taunts = GameHarness.Get<string[]>(qbTron, "messages");
                // One Skip per taunt walks past the last one; with three taunts, three skips must
                // leave the iterator back on the first.
                for (int i = 0; i < taunts.Length; i++) qbTron.Skip();
                Assert.Equal(taunts[0], GameHarness.Get<IEnumerator<string>>(qbTron, "iterator").Current);
            }
        }
    }
}
