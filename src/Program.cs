/*
 * Opens the log window, a form filled by one rich text box that the logger writes to. A 100 ms
 * Windows Forms timer flushes buffered log lines on the UI thread, and the bot runtime then
 * starts.
 */
using System;
using System.Windows.Forms;

internal static class Program
{
	[STAThread]
	private static void Main()
	{
		Form form = new Form {Text = BotRuntime.DisplayName};
		RichTextBox box = new RichTextBox {Dock = DockStyle.Fill};
		form.Controls.Add(box);
		Core.CoreForm = form;
		Logger.SetRTFBox(box);
		Timer flushTimer = new Timer {Interval = 100};
		flushTimer.Tick += (sender, e) => Logger.FlushMessageBuffer();
		flushTimer.Start();
		BotRuntime.Start();
		form.FormClosing += (sender, e) =>
		{
			SessionGuard.IsShuttingDown = true;
			BotRuntime.StopBot();
		};
		Application.Run(form);
	}
}
