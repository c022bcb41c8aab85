/*
 * Checks that loading reads ShowToast from config.xml beside the test binaries, and that it stays
 * true when the file is missing or its XML is cut off.
 */
using System;
using System.IO;
using ConfigLib;
using Xunit;

namespace Tests
{
    public class ConfigTests
    {
        [Theory]
        [InlineData("<Config><ShowToast>false</ShowToast></Config>", false)]
        [InlineData("<Config><ShowToast>true</ShowToast></Config>", true)]
        [InlineData(null, true)]
        [InlineData("<Config><ShowToast>false", true)]
        public void LoadFromFileReadsShowToastAndKeepsTrueOtherwise(string fileText, bool expected)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "config.xml");
            // Deleting first keeps a file from an earlier case out of the null case.
            File.Delete(path);
            if (fileText != null)
                File.WriteAllText(path, fileText);

            Config config = new Config();
            config.LoadFromFile();
            File.Delete(path);

            Assert.Equal(expected, config.ShowToast);
        }
    }
}
