/*
 * Runs the game frame by frame until the intro state is reached, checks the intro prompt, presses
 * Enter and runs on until the menu state. It then checks that the menu shows its entries and the
 * mission text option.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using QbTron3D.GameStates;
using Xunit;

namespace QbTron3D.Tests
{
    public class StateChainTests
    {
        [Fact]
        public void LogoLeadsToIntroAndEnterToTheMenu()
        {
            using (var harness = new GameHarness())
            {
                harness.RunUntil(() => harness.State is IntroState);
                Assert.Contains("Press START or ENTER", GraphicsDevice.ScreenText);
                harness.Frame(Keys.Enter);
                harness.RunUntil(() => harness.State is MenuState);
                // One more frame lets the menu draw its items before the screen text is read.
                harness.Game.RunOneFrame();
                Assert.Contains("New Game", GraphicsDevice.ScreenText);
                Assert.Contains("Mission Text:On", GraphicsDevice.ScreenText);
            }
        }
    }
}
