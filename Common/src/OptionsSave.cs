/*
 * Plain holder for persisted option values: difficulty, sound and music levels, and one on/off
 * switch.
 */
using Common.Options;

namespace Common {
    public sealed class OptionsSave {
        public BaseOptions.Difficulty difficulty;
        public BaseOptions.LevelSwitch sound;
        public BaseOptions.LevelSwitch music;
        public BaseOptions.Switch text;
    }
}
