/*
 * Checks that ShowLog appends its message and session id to TransformNotifier.log in the temp
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using StaticTools;
using Xunit;

namespace Tests
{
    public class ToolsTests
    {
        [Fact]
        public void ShowLogAppendsSessionIdAndMessage()
        {
            // A new Guid makes the message unique, so a match on the last line shows this call
            // wrote it.
            string message = "test " + Guid.NewGuid();
            Tools.ShowLog(message, "session-7", false);

            string last = File.ReadLines(Path.Combine(Path.GetTempPath(), "TransformNotifier.log")).Last();
            Assert.Contains("session-7", last);
            Assert.EndsWith(message, last);
        }
    }
}
