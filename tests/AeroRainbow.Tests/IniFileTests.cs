/*
 * Checks IniFile against small temp files: case-insensitive matching, trimmed values, empty
 * results for missing files, sections or keys, and writes that replace, add and remove. The
 * attribute below turns off parallel runs for the whole test assembly.
 */
using System.IO;
using Ini;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AeroRainbow.Tests
{
    public class IniFileTests
    {
        /// <summary>
        /// Each call writes its own temp file, so no test sees another's data.
        /// </summary>
        static IniFile Make(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return new IniFile(path);
        }

        [Fact]
        public void ReadsValuesOfItsOwnSectionAndEmptyWhenMissing()
        {
            IniFile inf = Make("[general]\nColorMode = 2\n[other]\ninterval=5\n");
            Assert.Equal("2", inf.IniReadValue("General", "colormode"));
            // interval exists only under [other], and a lookup in [general] stops at the next
            // header.
            Assert.Equal("", inf.IniReadValue("general", "interval"));
            Assert.Equal("", inf.IniReadValue("missing", "ColorMode"));
            Assert.Equal("", new IniFile(inf.path + ".none").IniReadValue("general", "ColorMode"));
        }

        [Fact]
        public void GetKeysGivesTheSectionsLinesOnly()
        {
            IniFile inf = Make("[colors]\n-16776961=\n; note\n\n-65536=\n[general]\ninterval=5\n");
            Assert.Equal(new[] { "-16776961=", "-65536=" }, inf.GetKeys("colors"));
            Assert.Empty(inf.GetKeys("missing"));
        }

        [Fact]
        public void WriteReplacesAddsAndRemovesSections()
        {
            IniFile inf = Make("[general]\ninterval=5\n[colors]\n1=\n2=\n");
            inf.IniWriteValue("general", "interval", "250");
            inf.IniWriteValue("general", "trayicon", "0");
            inf.IniWriteValue("colors", null, null);
            // The removed section comes back at the file's end holding only the new key, while
            // trayicon was inserted just before the [colors] header.
            inf.IniWriteValue("colors", "3", "");
            Assert.Equal(new[] { "interval=250", "trayicon=0" }, inf.GetKeys("general"));
            Assert.Equal(new[] { "3=" }, inf.GetKeys("colors"));
        }
    }
}
