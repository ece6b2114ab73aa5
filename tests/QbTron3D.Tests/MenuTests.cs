/*
 * Drives the main menu through GameHarness: option cycling shown on screen, Quit saving the
 * options and ending the game, and what trial mode disables or shows, including the change when
 * the full game is bought mid-run. Each test checks results in the drawn screen text and in the
 * menu's public dialogs.
 */
using System.IO;
using Common.Options;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using QbTron3D.GameStates;
using Xunit;

namespace QbTron3D.Tests
{
    public class MenuTests
    {
        [Fact]
        public void SoundAndMusicCycleAndQuitSavesThemAndEndsTheGame()
        {
            using (var harness = new GameHarness())
            {
                MenuState menu = harness.ToMenu();
                // GameHarness set Sound to Medium and Music to Low, so Sound goes from Medium to
                // Off to Low, and Music goes from Low to Medium.
                harness.Choose("Sound");
                Assert.Contains("Sound:Off", GraphicsDevice.ScreenText);
                harness.Choose("Sound");
                harness.Choose("Music");
                Assert.Contains("Sound:Low", GraphicsDevice.ScreenText);
                Assert.Contains("Music:Medium", GraphicsDevice.ScreenText);

                harness.Choose("Quit");
                // Quit completes the menu with no next state and sets the game's exiting flag.
                Assert.True(menu.IsComplete);
                Assert.Null(menu.Next);
                Assert.True(GameHarness.Get<bool>(harness.Game, "exiting"));
                Assert.True(File.Exists(Path.Combine(harness.SaveFolder, "QbTron", "Guest-options.xml")));

                // The new harness resets Sound and Music and gets its own folder. Pointing
                // RootPath back at the first folder shows that the values come from
                // Guest-options.xml.
                using (var again = new GameHarness())
                {
                    StorageDevice.RootPath = harness.SaveFolder;
                    again.ToMenu();
                    again.Game.RunOneFrame();
                    Assert.Contains("Sound:Low", GraphicsDevice.ScreenText);
                    Assert.Contains("Music:Medium", GraphicsDevice.ScreenText);
                }
            }
        }

        [Fact]
        public void TrialDisablesScoresDifficultyAndCheckPointAndCannotBuy()
        {
            using (var harness = new GameHarness())
            {
                MenuState menu = harness.ToMenu();
                // In trial mode these entries change nothing: the state stays the menu, and
                // Difficulty stays Easy.
                foreach (string entry in new[] { "High Scores", "Difficulty", "Check Point" })
                {
                    harness.Choose(entry);
                    Assert.Same(menu, harness.State);
                    Assert.False(menu.IsComplete);
                }
                Assert.Equal(BaseOptions.Difficulty.Easy, MainOptions.Instance["Difficulty"].Value);

                // Nobody is signed in and the marketplace throws: the error dialog replaces the menu.
                harness.Choose("Unlock Full Game");
                Assert.True(menu.errorDlg.IsActive);
                Assert.DoesNotContain("New Game", GraphicsDevice.ScreenText);
                // Escape closes the error dialog, and the next frame brings the main dialog back.
                harness.Frame(Keys.Escape);
                harness.Game.RunOneFrame();
                Assert.True(menu.mainOptionsDlg.IsActive);
                Assert.Contains("New Game", GraphicsDevice.ScreenText);

                harness.Choose("Controls");
                Assert.True(menu.controlsDlg.IsActive);
                Assert.DoesNotContain("New Game", GraphicsDevice.ScreenText);
                harness.Frame(Keys.Enter);
                harness.Game.RunOneFrame();
                Assert.True(menu.mainOptionsDlg.IsActive);

                // Bought while running: the next frame enables them and hides Unlock Full Game.
                Assert.Contains("Unlock Full Game", GraphicsDevice.ScreenText);
                // Leaving trial mode takes effect on the next frame. After that, Difficulty cycles
                // from Easy to Medium and High Scores opens the score screen.
                Guide.SimulateTrialMode = false;
                harness.Game.RunOneFrame();
                Assert.DoesNotContain("Unlock Full Game", GraphicsDevice.ScreenText);
                harness.Choose("Difficulty");
                Assert.Equal(BaseOptions.Difficulty.Medium, MainOptions.Instance["Difficulty"].Value);
                harness.Choose("High Scores");
                Assert.IsType<ScoresState>(harness.State);
            }
        }
    }
}
