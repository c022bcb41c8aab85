using System;
using System.IO;

namespace StaticTools
{
    public static class Tools
    {
        /// <summary>
        /// Appends the local time, the session id and the message as one line to
        /// TransformNotifier.log in the user's temp folder, and to the console when showConsole is
        /// true. A failed write is ignored, since the callers log from their own catch blocks.
        /// </summary>
        public static void ShowLog(string message, string sessionId, bool showConsole)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + sessionId + "] " + message;
            if (showConsole)
                Console.WriteLine(line);
            try
            {
                File.AppendAllText(Path.Combine(Path.GetTempPath(), "TransformNotifier.log"), line + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
