/*
 * Runs a menu-time game state built around one AwardsDialog. LoadContent clears the complete flag,
 * then creates and loads the dialog, subscribes to its close event and shows it. Update and Draw
 * only pass the call on to the dialog. The close event sets complete whatever the user action was,
 * so IsComplete turns true from then on. LoadContent must run before Update or Draw, because the
 * dialog is created there.
 */
using Common.Dialogs;
using Common.GameStates;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace QbTron3D.GameStates
{
    /// <summary>
    /// Shows the high-score table; closing it ends the state.
    /// </summary>
    public sealed class ScoresState : BaseState
    {
        private AwardsDialog awardsDlg;
        private bool complete;

        public override GamerPresenceMode PresenceMode { get { return GamerPresenceMode.AtMenu; } }

        public override bool IsComplete { get { return complete; } }

        public ScoresState(GraphicsDeviceManager graphics, ContentManager content, IGameState previous, IGameState next)
            : base(graphics, content, previous, next)
        {
        }

        public override void LoadContent()
        {
            complete = false;
            awardsDlg = new AwardsDialog(graphics);
            awardsDlg.Load(content);
            awardsDlg.ClosedEvent += awardsDlg_ClosedEvent;
            awardsDlg.Show();
        }

        private void awardsDlg_ClosedEvent(Dialog.UserAction action)
        {
            complete = true;
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime)
        {
            awardsDlg.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            awardsDlg.Draw();
        }
    }
}
