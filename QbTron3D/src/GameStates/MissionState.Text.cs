using System;

namespace QbTron3D.GameStates
{
    public sealed partial class MissionState
    {
        /// <summary>
        /// Types the briefing into writtenText, one character every RepeatRate milliseconds, line
        /// by line.
        /// </summary>
        private void WriteText()
        {
            if ((DateTime.Now - lastTyped).TotalMilliseconds < RepeatRate)
            {
                return;
            }
            int line = GetCurrentLine();
            // GetCurrentLine gives 0 once every line is done.
            if (Mission[line].Equals(writtenText[line]))
            {
                return;
            }
            writtenText[line] = Mission[line].Substring(0, writtenText[line].Length + 1);
            lastTyped = DateTime.Now;
        }
    }
}
