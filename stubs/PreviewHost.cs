// Stand-in for the screen-saver settings dialog of Windows: it hosts SCR's preview in a panel.
using System.Diagnostics;
using System.Windows.Forms;

class PreviewHost
{
	static void Main(string[] args)
	{
		Form form = new Form();
		Panel panel = new Panel();
		panel.SetBounds(20, 20, 240, 180);
		form.Controls.Add(panel);
		// SCR (args[0]) starts before the window shows; 4 s later it shows, 4 s more and the panel hides.
		Process scr = Process.Start(args[0], "/p " + panel.Handle);
		Timer timer = new Timer();
		timer.Interval = 4000;
		timer.Tick += delegate
		{
			if (!form.Visible)
			{
				form.Show();
			}
			else
			{
				panel.Hide();
				scr.WaitForExit();
				Application.Exit();
			}
		};
		timer.Start();
		Application.Run();
	}
}
