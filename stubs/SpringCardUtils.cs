/*
 * Stand-in for the card reader SDK's console log (not this project's code; see the README).
 */
using System;

namespace SpringCardUtils
{
    public static class SystemConsole
    {
        private static bool shown;

        /// <summary>Turns the console log on.</summary>
        public static void Show()
        {
            shown = true;
        }

        public static void Verbose(string text)
        {
            if (shown) Console.WriteLine(text);
        }
    }
}
