using Common.Options;

namespace QbTron3D
{
    /// <summary>
    /// Pause menu entries keyed by their display text; all of them are actions.
    /// </summary>
    public sealed class GameOptions : BaseOptions
    {
        public const string ResumeOption = "Resume";
        public const string ControlsOption = "Controls";
        public const string ExitOption = "Exit to Main";

        public GameOptions()
        {
            options[ResumeOption] = new Option(ResumeOption, null);
            options[ControlsOption] = new Option(ControlsOption, null);
            options[ExitOption] = new Option(ExitOption, null);
        }
    }
}
