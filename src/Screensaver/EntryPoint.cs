/*
 * Screensaver entry point that handles the preview and configure switches itself and passes
 * anything else on. With no arguments or other switches, it starts AppName.exe from AppDir with
 * the same arguments and waits for it to exit. Any exception ends in a fatal message box.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;

using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SCR.Screensaver
{
	public class EntryPoint
	{
        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);

		[STAThread]
		public static void Main(string[] args)
		{
			try
			{
				SCRApp.Init();
				if (0 < args.Length)
				{
					string cmd = args[0];
					if (0 <= cmd.IndexOf("/c:"))
					{
						SCRApp.Alert("No options.");
						return;
					}
					if (args.Length == 2 && cmd == "/p")
					{
						// The second argument is the host window handle, given in decimal.
						IntPtr hwnd = (IntPtr)uint.Parse(args[1]);
						ShowPreview(hwnd);
						return;
					}
				}
				string exe = Path.Combine(SCRApp.AppDir, SCRApp.AppName + ".exe");
				if (File.Exists(exe))
				{
					ProcessStartInfo psi = new ProcessStartInfo();
					psi.FileName = exe;
					psi.Arguments = String.Join(" ", args);
					psi.UseShellExecute = false;
					psi.CreateNoWindow = true;
					Process p = Process.Start(psi);
					p.WaitForExit();
				}
				else
				{
					SCRApp.Alert("\"" + exe + "\" does not exist.\nPlease re-install application.");
				}
			}
			catch (Exception e)
			{
				SCRApp.Fatal(e.Message + "\n" + e.StackTrace);
			}
		}

		private static void ShowPreview(IntPtr hwnd)
		{
			// Waits up to 15 seconds for the host window to appear, pumping messages; if it never
			// does, nothing is drawn.
			DateTime deadline = DateTime.Now + TimeSpan.FromSeconds(15);
			while (!IsWindowVisible(hwnd))
			{
				if (deadline < DateTime.Now)
				{
					return;
				}
				Application.DoEvents();
			}

			Image img = Image.FromFile(Path.Combine(SCRApp.AppDir, "preview.png"));

			using (Graphics g = Graphics.FromHwnd(hwnd))
			{
				// Repaints the image about every 200 ms while the window stays visible, then
				// returns.
				while (IsWindowVisible(hwnd))
				{
					Application.DoEvents();
					g.DrawImage(img, 0, 0, img.Width, img.Height);
					Thread.Sleep(200);
				}
			}

			img.Dispose();
		}

	}
}
