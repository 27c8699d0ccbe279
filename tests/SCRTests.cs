/*
 * Tests run the screen saver's entry point against a registry key that names its install folder.
 * That folder is a fresh temporary one holding, as each test needs, an ini file, a stub program or
 * a preview image. The constructor registers the folder under HKLM and Dispose removes both the
 * key and the folder. Run closes and records the caption of the first open form every 300 ms while
 * Main runs, so tests can assert on the message boxes it shows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;
using SCR.Screensaver;
using Xunit;

namespace SCR.Tests
{
	// SCRApp's state is static: the tests stay in this one class, so they never run in parallel.
	public class SCRTests : IDisposable
	{
		// The key's name is derived as SCRApp.Init derives it.
		private string name = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
		/// <summary>
		/// A random name keeps each test's files apart; xUnit creates a new instance for every
		/// test, so the constructor and Dispose bracket each one.
		/// </summary>
		private string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

		public SCRTests()
		{
			Install(dir);
		}

		public void Dispose()
		{
			// Passing false avoids an exception when a test has already deleted the key, as
			// InstallChecksShowTheirBoxes does.
			Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\" + name, false);
			Directory.Delete(dir, true);
		}

		private void Install(string path)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\" + name))
			{
				key.SetValue("Path", path);
			}
		}

		// The installed program: it writes its arguments to the file "args".
		private void InstallProgram()
		{
			string exe = Path.Combine(dir, name + ".exe");
			// The shell's echo "$*" joins the arguments with spaces and adds a newline, so the
			// arguments "/s" and "x" give "/s x\n".
			File.WriteAllText(exe, "#!/bin/sh\necho \"$*\" > \"" + Path.Combine(dir, "args") + "\"\n");
			// Waiting for chmod makes sure the file is executable before Main tries to start it.
			Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();
		}

		// Runs the program and gives the captions of the message boxes that it opened.
		private List<string> Run(params string[] args)
		{
			List<string> captions = new List<string>();
			using (Timer timer = new Timer())
			{
				timer.Interval = 300;
				timer.Tick += delegate
				{
					// Only one form is taken per tick, so a second box is recorded on a later
					// tick.
					if (0 < Application.OpenForms.Count)
					{
						Form box = Application.OpenForms[0];
						captions.Add(box.Text);
						box.Close();
					}
				};
				timer.Start();
				EntryPoint.Main(args);
			}
			return captions;
		}

		[Fact]
		public void StartRunsInstalledProgramWithArguments()
		{
			InstallProgram();
			Assert.Empty(Run("/s", "x"));
			Assert.Equal("/s x\n", File.ReadAllText(Path.Combine(dir, "args")));
		}

		[Fact]
		public void SettingsComeFromIniWithFallBacks()
		{
			string ini = Path.Combine(dir, "SCR.ini");
			SCRApp.Init();
			Assert.Equal(name, SCRApp.Name);

			// Only the section whose name matches "SCR" counts, and keys and values are trimmed,
			// so " name = Saver " yields "Saver"; #336699 with full alpha gives 0xFF336699.
			File.WriteAllText(ini, "[other]\nName=Other\n[SCR]\n name = Saver \nBackgroundColor=#336699\n");
			SCRApp.Init();
			Assert.Equal("Saver", SCRApp.Name);
			Assert.Equal(unchecked((int)0xFF336699), SCRApp.BackgroundColor.ToArgb());

			File.WriteAllText(ini, "[scr]\nName= \nBackgroundColor=336699\n");
			Assert.Equal(name, SCRApp.Name);
			Assert.Equal(unchecked((int)0xFF336699), SCRApp.BackgroundColor.ToArgb());

			File.WriteAllText(ini, "[scr]\nBackgroundColor=blue\n");
			Assert.Equal(Color.Black, SCRApp.BackgroundColor);
		}

		[Fact]
		public void ConfigureRequestAlertsWithIniName()
		{
			InstallProgram();
			File.WriteAllText(Path.Combine(dir, "SCR.ini"), "[scr]\nName=Saver\n");
			Assert.Equal(new[] { "Saver" }, Run("/c:123"));
			// A configure request shows the box but must not start the installed program, so no
			// "args" file appears.
			Assert.False(File.Exists(Path.Combine(dir, "args")));
		}

		// Alert is titled with the name, Fatal with "SCR".
		[Fact]
		public void InstallChecksShowTheirBoxes()
		{
			Assert.Equal(new[] { name }, Run("/s"));
			Install(Path.Combine(dir, "gone"));
			Assert.Equal(new[] { "SCR" }, Run("/s"));
			Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\" + name);
			Assert.Equal(new[] { "SCR" }, Run("/s"));
		}

		[Fact]
		public void PreviewDrawsImageUntilPanelHides()
		{
			using (Form form = new Form())
			using (Bitmap png = new Bitmap(40, 30))
			using (Bitmap shot = new Bitmap(1, 1))
			using (Timer timer = new Timer())
			{
				Panel panel = new Panel();
				form.Controls.Add(panel);
				form.Show();
				Graphics.FromImage(png).Clear(Color.Red);
				png.Save(Path.Combine(dir, "preview.png"), System.Drawing.Imaging.ImageFormat.Png);
				timer.Interval = 1000;
				timer.Tick += delegate
				{
					timer.Stop();
					// The screen pixel at (5, 5) inside the panel is sampled before the panel is
					// hidden, which is expected to end Main.
					Graphics.FromImage(shot).CopyFromScreen(panel.PointToScreen(new Point(5, 5)), Point.Empty, shot.Size);
					panel.Hide();
				};
				timer.Start();
				EntryPoint.Main(new[] { "/p", panel.Handle.ToString() });
				// The 40×30 red image is expected to cover the sampled point.
				Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(0, 0).ToArgb());
			}
		}
	}
}
