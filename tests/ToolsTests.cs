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
            string message = "test " + Guid.NewGuid();
            Tools.ShowLog(message, "42", false);

            string last = File.ReadLines(Path.Combine(Path.GetTempPath(), "TransformNotifier.log")).Last();
            Assert.Contains("42", last);
            Assert.EndsWith(message, last);
        }
    }
}
