/*
 * Defines the single main-menu option set. The option names serve both as display strings and as
 * keys into the inherited options table. The private constructor registers each option with its
 * default value. Entries with a null value carry no setting, while difficulty, mission text, sound
 * and music start at Easy, On, Medium and Low.
 */
using System.Diagnostics;

namespace Common.Options {
    public sealed class MainOptions : BaseOptions {
        // singleton instance
        private static readonly MainOptions instance = new MainOptions();
        public static MainOptions Instance { get { return instance; } }
        public enum BoardSize { Small, Medium, Large }
        public const string StartOption = "New Game";
        public const string ResumeOption = "Check Point";
        public const string DifficultyOption = "Difficulty";
        public const string AwardsOption = "High Scores";
        public const string MissionOption = "Mission Text";
        public const string SoundOption = "Sound";
        public const string MusicOption = "Music";
        public const string ControlsOption = "Controls";
        public const string BuyGameOption = "Unlock Full Game";
        public const string ThankYouOption = "Thank-You Note";
        public const string QuitOption = "Quit";

        private MainOptions() {
            options[StartOption] = new Option(StartOption, null);
            options[ResumeOption] = new Option(ResumeOption, null);
            options[DifficultyOption] = new Option(DifficultyOption, Difficulty.Easy);
            options[AwardsOption] = new Option(AwardsOption, null);
            options[MissionOption] = new Option(MissionOption, Switch.On);
            options[SoundOption] = new Option(SoundOption, LevelSwitch.Medium);
            options[MusicOption] = new Option(MusicOption, LevelSwitch.Low);
            options[ControlsOption] = new Option(ControlsOption, null);
            options[BuyGameOption] = new Option(BuyGameOption, null);
            options[ThankYouOption] = new Option(ThankYouOption, null);
            options[QuitOption] = new Option(QuitOption, null);
        }
    }
}
