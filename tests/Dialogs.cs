using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Dispatcher.Tests
{
	/// <summary>
	/// Closes the modal dialogs (message boxes too) that the code under test opens in their own
	/// message loop, and keeps their captions, so that a test neither hangs on one nor misses a
	/// "Fel" box.
	/// </summary>
	public sealed class Dialogs : IDisposable
	{
		public readonly List<string> Captions = new List<string>();
		private readonly Timer timer = new Timer { Interval = 50 };

		public Dialogs()
		{
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
					if (f.Modal && f.Visible)
					{
						Captions.Add(f.Text);
						f.Close();
					}
			};
			timer.Start();
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}

	/// <summary>
	/// A test whose dialogs are closed by <see cref="Dialogs"/>, created on the test's own thread.
	/// </summary>
	public abstract class DialogTest : IDisposable
	{
		protected readonly Dialogs dialogs = new Dialogs();

		public void Dispose()
		{
			dialogs.Dispose();
		}
	}
}
