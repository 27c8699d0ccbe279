/*
 * Resolves the running executable's long file name, reads its install directory from a registry
 * key named after it, and opens an optional SCR.ini there. All state is static and is set once by
 * Init, which must run before AppDir, Name or BackgroundColor give useful values. Name and
 * BackgroundColor read the ini's scr section and fall back to the executable name or black on any
 * failure, including when no ini was found.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

using Microsoft.Win32;

namespace SCR
{
	public class SCRApp
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetLongPathName([MarshalAs(UnmanagedType.LPTStr)] string path, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder longPath, int longPathLength);

		private static string appName;
		private static string appDir;

		private static Ini.IniFile ini = null;

		public static string AppName
		{
			get { return appName; }
		}
		public static string AppDir
		{
			get { return appDir; }
		}

		public static void Init()
		{
			StringBuilder sb = new StringBuilder(255);
            // Expands a possibly short (8.3) executable path, so the registry key and the
            // companion exe use the long name.
            GetLongPathName(System.Windows.Forms.Application.ExecutablePath, sb, sb.Capacity);
            appName = Path.GetFileNameWithoutExtension(sb.ToString());

			RegistryKey regkey = null;
			try
			{
				// Opened read-only; a missing key makes OpenSubKey return null, so the next line
				// throws and the catch turns that into a reinstall message.
				regkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + appName, false);
				appDir = regkey.GetValue("Path") as string;
			}
			catch (Exception e)
			{
				throw new Exception("Registry does not exist.\nPlease re-install application.\nSOFTWARE\\" + appName + "\n" + e.Message);
			}
            finally
            {
                if (regkey != null)
                {
                    regkey.Close();
                }
            }

			// A missing Path value leaves appDir null, which also fails here.
			if (appDir == null || !Directory.Exists(appDir))
			{
				throw new Exception("\"" + appDir + "\" does not exist.\nPlease re-install application.");
			}

			string iniPath = Path.Combine(AppDir, "SCR.ini");
			// Without the file, ini stays null and the getters below fall back to their defaults.
			if (File.Exists(iniPath))
			{
				ini = new Ini.IniFile(iniPath);
			}
		}

		public static string Name
		{
			get
			{
				try
				{
					string s = ini.IniReadValue("scr", "Name");
					return (s == null || s.Trim() == String.Empty) ? AppName : s;
				}
				catch
				{
					return AppName;
				}
			}
		}

		public static Color BackgroundColor
		{
			get
			{
				try
				{
					string rgb = ini.IniReadValue("scr", "BackgroundColor");
					// "#336699" parses to 0x336699 and the next line adds the full alpha byte; a
					// missing ini, a missing value or bad hex all end in black.
					int i = int.Parse(rgb.TrimStart('#'), System.Globalization.NumberStyles.HexNumber | System.Globalization.NumberStyles.AllowLeadingWhite);
					return Color.FromArgb(i | unchecked((int)0xff000000)); // 不透明
				}
				catch
				{
					return Color.Black;
				}
			}
		}

		/// <summary>
		/// Uses the fixed caption "SCR" rather than Name, so the caption doesn't depend on Init
		/// having succeeded.
		/// </summary>
		public static void Fatal(string msg)
		{
			System.Windows.Forms.MessageBox.Show(msg, "SCR", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
		}
		public static void Alert(string msg)
		{
			System.Windows.Forms.MessageBox.Show(msg, Name, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
		}
	}
}
