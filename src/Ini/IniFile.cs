using System;
using System.IO;

namespace Ini
{
	public class IniFile
	{
		private string path;

		public IniFile(string iniPath)
		{
			path = iniPath;
		}

		public string IniReadValue(string section, string key)
		{
			// Like the Windows ini call: section and key match without regard to case, the value
			// is trimmed, and a missing one gives "".
			string current = null;
			foreach (string line in File.ReadAllLines(path))
			{
				string s = line.Trim();
				int eq = s.IndexOf('=');
				if (s.StartsWith("[") && s.EndsWith("]"))
				{
					current = s.Substring(1, s.Length - 2).Trim();
				}
				else if (0 < eq && String.Equals(current, section, StringComparison.OrdinalIgnoreCase) && String.Equals(s.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
				{
					return s.Substring(eq + 1).Trim();
				}
			}
			return "";
		}
	}
}
