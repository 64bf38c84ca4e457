/*
 * Reads and writes an ini file of [section] headers and key=value lines. Sections and keys match
 * without regard to case. The file is read and written here, with no kernel32 call, so it works
 * on any platform.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ini
{
    public class IniFile
    {
        public string path;

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Sets a key in a section, adding the section or key when missing. A null key removes the
        /// whole section, as WritePrivateProfileString does.
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            List<string> lines = ReadLines();
            int start = SectionStart(lines, Section);
            if (start == 0)
            {
                if (Key == null) { return; }
                lines.Add("[" + Section + "]");
                start = lines.Count;
            }
            int end = SectionEnd(lines, start);
            if (Key == null)
            {
                lines.RemoveRange(start - 1, end - start + 1);
            }
            else
            {
                int i = lines.FindIndex(start, end - start, l => KeyOf(l).Equals(Key, StringComparison.OrdinalIgnoreCase));
                if (i < 0) { lines.Insert(end, Key + "=" + Value); } else { lines[i] = Key + "=" + Value; }
            }
            File.WriteAllLines(path, lines.ToArray());
        }

        /// <summary>
        /// Returns the value of a key, or "" when the file, section or key is missing.
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            foreach (string line in GetKeys(Section))
            {
                if (KeyOf(line).Equals(Key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the section's lines as key=value, without blank lines and ; comments.
        /// </summary>
        public string[] GetKeys(string Section)
        {
            List<string> lines = ReadLines();
            int start = SectionStart(lines, Section);
            int end = start > 0 ? SectionEnd(lines, start) : 0;
            List<string> keys = new List<string>();
            for (int i = start; i < end; i++)
            {
                string line = lines[i].Trim();
                if (line.Length > 0 && !line.StartsWith(";")) { keys.Add(line); }
            }
            return keys.ToArray();
        }

        private List<string> ReadLines()
        {
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
        }

        /// <summary>
        /// The index of the line after the section's header, or 0 when the section is missing.
        /// </summary>
        private static int SectionStart(List<string> lines, string Section)
        {
            return lines.FindIndex(l => IsSection(l, Section)) + 1;
        }

        /// <summary>
        /// The index of the next section's header, or the line count.
        /// </summary>
        private static int SectionEnd(List<string> lines, int start)
        {
            int end = start;
            while (end < lines.Count && !lines[end].TrimStart().StartsWith("[")) { end++; }
            return end;
        }

        private static bool IsSection(string line, string Section)
        {
            return line.Trim().Equals("[" + Section + "]", StringComparison.OrdinalIgnoreCase);
        }

        private static string KeyOf(string line)
        {
            return line.Split('=')[0].Trim();
        }
    }
}
