// Drives the program as a user would: Main opens Form1, and a Forms timer acts on the shown
// window and answers each modal dialog from inside that dialog's own message loop.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PDFEncrypt.Tests
{
	/// <summary>
	/// Every test goes through RunMain, which blocks inside the program's entry point while the
	/// main window's message loop runs, so scripts and dialog answers execute on the UI thread. The
	/// static failure field and Application.OpenForms are shared by all tests, which is why
	/// parallel runs are switched off for the assembly.
	/// </summary>
	public class FormTests
	{
		/// <summary>
		/// Carries an exception out of a timer tick so that it reaches xUnit on the test thread; a
		/// later failure overwrites an earlier one.
		/// </summary>
		static Exception failure;

		static void RunMain(Action<Form1> script)
		{
			// The reset comes before the timer is armed, so a failure left from an earlier test
			// cannot fail this one.
			failure = null;
			// Armed before Main is invoked, because that call does not return until its message
			// loop ends; the script then runs from a tick once Form1 is visible.
			WhenShown(f => f is Form1, f => script((Form1)f));
			// When the loop ends, either because the script closed the window or because WhenShown
			// closed it afterwards, control returns here and any stored failure is rethrown.
			typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
			if (failure != null)
				throw new Exception("script failed", failure);
		}

		// The next modal dialog to open is handed to answer, which must close it.
		static void Answer(Action<Form> answer) => WhenShown(f => f.Modal, answer);

		// Acts once on the first shown form that matches; a form left open, by a failure or by the
		// script, is closed so that its message loop ends.
		static void WhenShown(Func<Form, bool> which, Action<Form> act)
		{
			// A Forms timer ticks through whichever message loop is pumping, including a modal
			// dialog's nested one, so act runs while that dialog is open and can drive it.
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) => {
				// Visible skips forms that exist but are not shown yet; LastOrDefault takes the
				// most recently opened match.
				var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && which(f));
				if (form == null)
					return;
				// Stopped before act, because act may open a modal dialog whose nested loop would
				// keep ticking and run act a second time.
				timer.Stop();
				try {
					act(form);
				} catch (Exception ex) {
					failure = ex;
				}
				// A form the script already closed or disposed is no longer visible and is left
				// alone.
				if (form.Visible)
					form.Close();
			};
			timer.Start();
		}

		// Mono's message box draws its text itself, so the text is read from the form's own property.
		static string Message(Form box) => (string)box.GetType().GetProperty("UIAMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);

		/// <summary>
		/// The search is recursive through nested containers; Single throws when the name is
		/// missing or duplicated, which fails the test.
		/// </summary>
		static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

		/// <summary>
		/// Only the dialog's direct children are searched, matching on the button caption.
		/// </summary>
		static void Click(Form dialog, string text) => dialog.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();

		static void Pick(Form1 form, string path)
		{
			// Armed before the click, because PerformClick stays inside the open dialog until that
			// dialog is closed.
			Answer(dialog => {
				// The name box is the only combo box with empty text; the filter box already shows
				// its selected filter.
				dialog.Controls.OfType<ComboBox>().Single(c => c.Text == string.Empty).Text = path;
				Click(dialog, "Open");
			});
			Find<Button>(form, "BtImport").PerformClick();
		}

		static string TempFolder()
		{
			// A fresh folder per call keeps same-named outputs such as report-pass.pdf from
			// colliding between tests.
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			return folder;
		}

		static string MakePdf(string folder)
		{
			string path = Path.Combine(folder, "report.pdf");
			// A one-page unencrypted document, which the encryption test later checks by its page
			// count.
			var document = new PdfDocument();
			document.AddPage();
			document.Save(path);
			return path;
		}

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
		public void PickFillsThePathAndTheOutputName()
		{
			string folder = TempFolder();
			string path = MakePdf(folder);
			RunMain(form => {
				Answer(dialog => {
					// The filter box is told apart by having two items.
					Assert.Equal("Pliki pdf", dialog.Controls.OfType<ComboBox>().Single(c => c.Items.Count == 2).Text);
					Click(dialog, "Cancel");
				});
				Find<Button>(form, "BtImport").PerformClick();
				Assert.Equal("", Find<TextBox>(form, "TbImport").Text);
				Assert.Null(form.ExportFileName);

				Pick(form, path);
				Assert.Equal(path, Find<TextBox>(form, "TbImport").Text);
				// For example, folder/report.pdf gives folder/report-pass.pdf next to the input.
				Assert.Equal(Path.Combine(folder, "report-pass.pdf"), form.ExportFileName);
			});
		}

		[Fact]
		public void StartButtonNeedsAFileAndThreeCharactersAndPasswordIsMasked()
		{
			string path = MakePdf(TempFolder());
			RunMain(form => {
				var start = Find<Button>(form, "BtStart");
				var password = Find<TextBox>(form, "TbPassword");
				var show = Find<CheckBox>(form, "CbShowPassword");
				// Setting the password first shows that three characters alone do not enable Start
				// without a file.
				password.Text = "abc";
				Assert.False(start.Enabled);
				Pick(form, path);
				Assert.True(start.Enabled);
				// Dropping to two characters disables Start again, so three is the lower bound.
				password.Text = "ab";
				Assert.False(start.Enabled);
				password.Text = "abc";
				Assert.True(start.Enabled);

				Assert.True(password.UseSystemPasswordChar);
				show.Checked = true;
				Assert.False(password.UseSystemPasswordChar);
				show.Checked = false;
				Assert.True(password.UseSystemPasswordChar);
			});
		}

		[Fact]
		public void EncryptWritesAProtectedCopyAndClearsTheInputs()
		{
			string folder = TempFolder();
			string path = MakePdf(folder);
			// Kept to prove that the input file is left byte-for-byte unchanged.
			byte[] original = File.ReadAllBytes(path);
			string other = MakePdf(TempFolder());
			// Filled inside the dialog callback and checked after RunMain returns.
			string question = null;
			RunMain(form => {
				Pick(form, path);
				Find<TextBox>(form, "TbPassword").Text = "abc";
				Find<CheckBox>(form, "CbShowPassword").Checked = true;
				Answer(dialog => {
					question = dialog.Text + ": " + Message(dialog);
					Click(dialog, "No");
				});
				Find<Button>(form, "BtStart").PerformClick();
				Assert.Equal("", Find<TextBox>(form, "TbImport").Text);
				Assert.Equal("", Find<TextBox>(form, "TbPassword").Text);
				Assert.False(Find<CheckBox>(form, "CbShowPassword").Checked);
				Assert.False(Find<Button>(form, "BtStart").Enabled);

				// A path typed after a run gets its own copy, not the previous file's name.
				Find<TextBox>(form, "TbImport").Text = other;
				Find<TextBox>(form, "TbPassword").Text = "xyz";
				Answer(dialog => Click(dialog, "No"));
				Find<Button>(form, "BtStart").PerformClick();
			});
			// The second run writes its copy next to the other file, not next to the first input.
			Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(other), "report-pass.pdf")));
			Assert.Contains("Gotowe", question);
			Assert.Contains("report-pass.pdf", question);
			Assert.Equal(original, File.ReadAllBytes(path));
			string output = Path.Combine(folder, "report-pass.pdf");
			// Opening without a password must fail, proving the copy is encrypted.
			Assert.ThrowsAny<PdfReaderException>(() => PdfReader.Open(output, PdfDocumentOpenMode.Import));
			using (var document = PdfReader.Open(output, "abc", PdfDocumentOpenMode.Modify)) {
				Assert.Equal(1, document.PageCount);
				Assert.Equal(128, document.SecurityHandler.Elements.GetInteger("/Length"));
				Assert.False(document.SecuritySettings.PermitModifyDocument);
				Assert.True(document.SecuritySettings.PermitPrint);
			}
		}

		[Fact]
		public void AFileThatIsNotAPdfEndsInTheErrorMessage()
		{
			string folder = TempFolder();
			string path = Path.Combine(folder, "notes.txt");
			File.WriteAllText(path, "not a pdf");
			string message = null;
			RunMain(form => {
				Pick(form, path);
				Find<TextBox>(form, "TbPassword").Text = "abc";
				Answer(dialog => {
					message = Message(dialog);
					Click(dialog, "OK");
				});
				Find<Button>(form, "BtStart").PerformClick();
				Assert.Equal("", Find<TextBox>(form, "TbImport").Text);
				Assert.Equal("", Find<TextBox>(form, "TbPassword").Text);
				Assert.False(Find<Button>(form, "BtStart").Enabled);
			});
			Assert.StartsWith("Pojawił się błąd szyfrowania pliku PDF: ", message);
			// The folder holds only the input, so a failed run leaves no partial output behind.
			Assert.Equal(new[] { path }, Directory.GetFiles(folder));
		}

		[Fact]
		public void StatusLabelOpensTheAboutDialog()
		{
			string[] seen = null;
			RunMain(form => {
				Answer(dialog => {
					// Link texts are sorted so that the order of the controls does not matter.
					seen = new[] { dialog.GetType().Name, dialog.Text }
						.Concat(dialog.Controls.OfType<LinkLabel>().Select(l => l.Text).OrderBy(t => t))
						.Concat(dialog.Controls.OfType<Label>().Where(l => l.Text == "PDF Password lite").Select(l => l.Text))
						.ToArray();
					Click(dialog, "OK");
				});
				form.Controls.OfType<StatusStrip>().Single().Items.Cast<ToolStripItem>()
					.Single(i => i.Text == "Jan Kowalski 2025 - Informacje prawne").PerformClick();
				// By the time PerformClick returns, OK has closed the dialog and no About form
				// remains open.
				Assert.Empty(Application.OpenForms.OfType<About>());
			});
			Assert.Equal(new[] { "About", "O programie", "https://donate.example/vendor", "https://vendor.example/", "support@vendor.example", "PDF Password lite" }, seen);
		}

		[Fact]
		public void KoniecClosesTheMainWindow()
		{
			RunMain(form => {
				Find<Button>(form, "BtClose").PerformClick();
				// The form is disposed while the script is still running; WhenShown then skips its
				// own Close because the form is no longer visible.
				Assert.True(form.IsDisposed);
			});
			Assert.Empty(Application.OpenForms.OfType<Form1>());
		}
	}
}
