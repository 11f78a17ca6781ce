// Drives the program as a user would: Main opens Form1, and a Forms timer acts on the shown
// window and answers each modal dialog from inside that dialog's own message loop.
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PDFEncrypt.Tests
{
	public class FormTests
	{
		static Exception failure;

		static void RunMain(Action<Form1> script)
		{
			failure = null;
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) => {
				var form = Application.OpenForms.OfType<Form1>().FirstOrDefault(f => f.Visible);
				if (form == null)
					return;
				timer.Stop();
				try {
					script(form);
				} catch (Exception ex) {
					failure = ex;
				}
				if (!form.IsDisposed)
					form.Close();
			};
			timer.Start();
			typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
			if (failure != null)
				throw new Exception("script failed", failure);
		}

		// The next modal dialog to open is handed to answer, which must close it.
		static void Answer(Action<Form> answer)
		{
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) => {
				var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
				if (dialog == null)
					return;
				timer.Stop();
				try {
					answer(dialog);
				} catch (Exception ex) {
					failure = ex;
					dialog.Close();
				}
			};
			timer.Start();
		}

		static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

		static void Click(Form dialog, string text) => dialog.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();

		[Fact]
		public void StartOpensTheMainWindow()
		{
			RunMain(form => {
				Assert.Equal("Kodowanie PDF", form.Text);
				Assert.NotNull(form.Icon);
				Assert.False(Find<Button>(form, "BtStart").Enabled);
			});
		}

		[Fact]
		public void StatusLabelOpensTheAboutDialog()
		{
			string[] seen = null;
			RunMain(form => {
				Answer(dialog => {
					seen = new[] { dialog.GetType().Name, dialog.Text }
						.Concat(dialog.Controls.OfType<LinkLabel>().Select(l => l.Text).OrderBy(t => t))
						.Concat(dialog.Controls.OfType<Label>().Where(l => l.Text == "PDF Password lite").Select(l => l.Text))
						.ToArray();
					Click(dialog, "OK");
				});
				form.Controls.OfType<StatusStrip>().Single().Items.Cast<ToolStripItem>()
					.Single(i => i.Text == "Jan Kowalski 2025 - Informacje prawne").PerformClick();
				Assert.Empty(Application.OpenForms.OfType<About>());
			});
			Assert.Equal(new[] { "About", "O programie", "https://donate.example/vendor", "https://vendor.example/", "support@vendor.example", "PDF Password lite" }, seen);
		}

		[Fact]
		public void KoniecClosesTheMainWindow()
		{
			Form1 shown = null;
			RunMain(form => {
				shown = form;
				Find<Button>(form, "BtClose").PerformClick();
				Assert.True(form.IsDisposed);
			});
			Assert.Empty(Application.OpenForms.OfType<Form1>());
		}
	}
}
