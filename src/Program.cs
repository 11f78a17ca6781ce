/*
 * Password-protects a PDF through a small Windows Forms window and shows an about dialog with
 * contact links. Main starts Form1, where picking a file fills the path box and computes a sibling
 * output name. The password and path boxes together enable the start button. Starting calls
 * EncryptPdf, which sets one password as both user and owner password, denies editing, saves the
 * copy and offers to open its folder; the form then clears its inputs.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using PdfSharpCore.Pdf.Security;

namespace PDFEncrypt
{
	public class About : Form
	{
		private System.ComponentModel.IContainer components = null;

		private Button BtCloseAbout;

		private LinkLabel linkLabel1;

		private Label label1;

		private Label label2;

		private Label label3;

		private Label label4;

		private LinkLabel linkLabel2;

		private Label label5;
		private Label label6;
		private Label label7;
		private Label label8;
		private LinkLabel linkLabel3;

		public About()
		{
			InitializeComponent();
		}

		private void BtCloseAbout_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				string url = "https://vendor.example";
				// UseShellExecute must be true so the shell hands the URL to the default browser;
				// on .NET its default is false, and starting a URL that way fails into the catch
				// below.
				Process.Start(new ProcessStartInfo
				{
					FileName = url,
					UseShellExecute = true
				});
			}
			catch (Exception ex)
			{
				MessageBox.Show("Nie można otworzyć linku: " + ex.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				string url = "https://donate.example/vendor";
				Process.Start(new ProcessStartInfo
				{
					FileName = url,
					UseShellExecute = true
				});
			}
			catch (Exception ex)
			{
				MessageBox.Show("Nie można otworzyć linku: " + ex.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void linkLabel3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				string email = "support@vendor.example";
				string subject = "PDF Password - Feedback/Support";
				string body = "Wiadomość dotycząca PDF Encrypt:";

				// EscapeDataString percent-encodes each part, so the subject becomes
				// "PDF%20Password%20-%20Feedback%2FSupport" and spaces or the slash cannot break
				// the mailto query.
				string mailto = $"mailto:{email}?subject={Uri.EscapeDataString(subject)}&body={Uri.EscapeDataString(body)}";

				Process.Start(new ProcessStartInfo
				{
					FileName = mailto,
					UseShellExecute = true
				});
			}
			catch (Exception)
			{
				throw;
			}
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			BtCloseAbout = new Button();
			linkLabel1 = new LinkLabel();
			label1 = new Label();
			label2 = new Label();
			label3 = new Label();
			label4 = new Label();
			linkLabel2 = new LinkLabel();
			label5 = new Label();
			label6 = new Label();
			label7 = new Label();
			label8 = new Label();
			linkLabel3 = new LinkLabel();
			SuspendLayout();
			// 
			// BtCloseAbout
			// 
			BtCloseAbout.Location = new Point(255, 342);
			BtCloseAbout.Name = "BtCloseAbout";
			BtCloseAbout.Size = new Size(130, 45);
			BtCloseAbout.TabIndex = 0;
			BtCloseAbout.Text = "OK";
			BtCloseAbout.UseVisualStyleBackColor = true;
			BtCloseAbout.Click += BtCloseAbout_Click;
			// 
			// linkLabel1
			// 
			linkLabel1.AutoSize = true;
			linkLabel1.Location = new Point(391, 262);
			linkLabel1.Name = "linkLabel1";
			linkLabel1.Size = new Size(199, 25);
			linkLabel1.TabIndex = 1;
			linkLabel1.TabStop = true;
			linkLabel1.Text = "https://donate.example/vendor";
			linkLabel1.LinkClicked += linkLabel1_LinkClicked;
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new Point(36, 262);
			label1.Name = "label1";
			label1.Size = new Size(349, 25);
			label1.TabIndex = 2;
			label1.Text = "Jeśli chcesz podziękować, postaw mi kawę:";
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new Point(36, 50);
			label2.Name = "label2";
			label2.Size = new Size(426, 25);
			label2.TabIndex = 3;
			label2.Text = "Program do użytku prywatnego oraz komercyjnego,";
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.Location = new Point(36, 100);
			label3.Name = "label3";
			label3.Size = new Size(398, 25);
			label3.TabIndex = 4;
			label3.Text = "dodatkowe funkcjonalności dostępne są w wersji";
			// 
			// label4
			// 
			label4.AutoSize = true;
			label4.Location = new Point(36, 125);
			label4.Name = "label4";
			label4.Size = new Size(257, 25);
			label4.TabIndex = 5;
			label4.Text = "standard, dostępnej na stronie:";
			// 
			// linkLabel2
			// 
			linkLabel2.AutoSize = true;
			linkLabel2.Location = new Point(36, 150);
			linkLabel2.Name = "linkLabel2";
			linkLabel2.Size = new Size(201, 25);
			linkLabel2.TabIndex = 6;
			linkLabel2.TabStop = true;
			linkLabel2.Text = "https://vendor.example/";
			linkLabel2.LinkClicked += linkLabel2_LinkClicked;
			// 
			// label5
			// 
			label5.AutoSize = true;
			label5.Location = new Point(36, 207);
			label5.Name = "label5";
			label5.Size = new Size(177, 25);
			label5.TabIndex = 7;
			label5.Text = "Autor: Jan Kowalski";
			// 
			// label6
			// 
			label6.AutoSize = true;
			label6.Location = new Point(36, 75);
			label6.Name = "label6";
			label6.Size = new Size(426, 25);
			label6.TabIndex = 8;
			label6.Text = "użytkowanie programu na własną odpowiedzialność";
			// 
			// label7
			// 
			label7.AutoSize = true;
			label7.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
			label7.Location = new Point(36, 9);
			label7.Name = "label7";
			label7.Size = new Size(217, 32);
			label7.TabIndex = 9;
			label7.Text = "PDF Password lite";
			// 
			// label8
			// 
			label8.AutoSize = true;
			label8.Location = new Point(36, 299);
			label8.Name = "label8";
			label8.Size = new Size(371, 25);
			label8.TabIndex = 10;
			label8.Text = "Jeśli masz sugestie lub uwagi napisz na maila:";
			// 
			// linkLabel3
			// 
			linkLabel3.AutoSize = true;
			linkLabel3.Location = new Point(413, 299);
			linkLabel3.Name = "linkLabel3";
			linkLabel3.Size = new Size(231, 25);
			linkLabel3.TabIndex = 11;
			linkLabel3.TabStop = true;
			linkLabel3.Text = "support@vendor.example";
			linkLabel3.LinkClicked += linkLabel3_LinkClicked;
			// 
			// About
			// 
			AutoScaleDimensions = new SizeF(10F, 25F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(685, 399);
			Controls.Add(linkLabel3);
			Controls.Add(label8);
			Controls.Add(label7);
			Controls.Add(label6);
			Controls.Add(label5);
			Controls.Add(linkLabel2);
			Controls.Add(label4);
			Controls.Add(label3);
			Controls.Add(label2);
			Controls.Add(label1);
			Controls.Add(linkLabel1);
			Controls.Add(BtCloseAbout);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Name = "About";
			Text = "O programie";
			ResumeLayout(false);
			PerformLayout();
		}
	}

	public class Form1 : Form
	{
		private System.ComponentModel.IContainer components = null;

		private TextBox TbImport;

		private Button BtImport;

		private Button BtStart;
		private OpenFileDialog openFileDialog1;
		private SaveFileDialog saveFileDialog1;
		private TextBox TbPassword;
		private Label label1;
		private Label label2;
		private CheckBox CbShowPassword;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel toolStripStatusLabel1;
		private Button BtClose;

		public string ExportFileName {get; set;}

		public Form1()
		{
			// The UI culture is set before InitializeComponent so resource lookups made while
			// building the form, such as the icon, use it.
			Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en");
			InitializeComponent();
		}

		private void BtImport_Click(object sender, EventArgs e){
			if (openFileDialog1.ShowDialog() == DialogResult.OK){
				TbImport.Text = openFileDialog1.FileName;
				// Inserts "-pass" before the extension in the same folder, e.g. C:\docs\report.pdf
				// gives C:\docs\report-pass.pdf; a null directory is replaced by an empty string,
				// leaving a relative name.
				ExportFileName = Path.Combine(Path.GetDirectoryName(TbImport.Text) ?? string.Empty,
					Path.GetFileNameWithoutExtension(TbImport.Text) + "-pass" + Path.GetExtension(TbImport.Text));
				checkButtonEnabled();
			}
		}

		private void checkButtonEnabled() {
			// Length greater than 2 means at least three characters: "ab" keeps the button
			// disabled, while "abc" with a chosen file enables it. This check runs on every
			// password edit, after a file is picked and after each run.
			if (TbPassword.Text.Length > 2 && !string.IsNullOrEmpty(TbImport.Text)) {
				BtStart.Enabled = true;
			} else {
				BtStart.Enabled = false;
			}
		}

		private void BtStart_Click(object sender, EventArgs e)
		{
			// The path box can also be typed into, so the output name follows its current text.
			ExportFileName = Path.Combine(Path.GetDirectoryName(TbImport.Text) ?? string.Empty,
				Path.GetFileNameWithoutExtension(TbImport.Text) + "-pass" + Path.GetExtension(TbImport.Text));
			EncryptPdf(TbImport.Text, ExportFileName, TbPassword.Text);
			// Inputs are cleared whether encryption succeeded or not, because EncryptPdf reports
			// its own errors and returns nothing. Clearing the password also raises TextChanged,
			// so the button is already disabled before the explicit check.
			TbImport.Text = string.Empty;
			TbPassword.Text = string.Empty;
			CbShowPassword.Checked = false;
			checkButtonEnabled();
		}

		private static void EncryptPdf(string inputPath, string outputPath, string password)
		{
			try
			{
				// Modify mode lets the document be changed and saved; a file that cannot be read
				// as a PDF throws here and ends in the catch below.
				using (PdfDocument document = PdfReader.Open(inputPath, PdfDocumentOpenMode.Modify))
				{
					document.Version = 17; // PDF 1.7
										   // Ustawienia szyfrowania
					PdfSecuritySettings security = document.SecuritySettings;
					// Hasło użytkownika (wymagane do otwarcia dokumentu)
					security.UserPassword = password;
					// Hasło właściciela (można mieć taki sam, jak hasło użytkownika)
					security.OwnerPassword = password;
					security.DocumentSecurityLevel = PdfDocumentSecurityLevel.Encrypted128Bit;
					// Zezwolenia
					security.PermitPrint = true; // Zezwól na drukowanie
					security.PermitExtractContent = true; // Zezwól na kopiowanie treści
					security.PermitAnnotations = true; // Zezwól na dodawanie komentarzy
					security.PermitAssembleDocument = true; // Zezwól na składanie dokumentu
					security.PermitFormsFill = true; // Zezwól na wypełnianie formularzy
					security.PermitFullQualityPrint = true; // Zezwól na drukowanie wysokiej jakości
					security.PermitModifyDocument = false; // Zakaz modyfikacji dokumentu


					// The copy goes to a different path, so the original file stays untouched; the
					// prompt below appears only after Save returns, so a failed save goes straight
					// to the error message.
					document.Save(outputPath);

					var otworz = MessageBox.Show("Hasło w pliku PDF zostało ustawione.\nPlik: " + Path.GetFileName(outputPath) + "\nCzy otworzyć folder z plikiem?", "Gotowe", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if(otworz == DialogResult.Yes){
						string folderPath = Path.GetDirectoryName(outputPath) ?? string.Empty;

						Process.Start(new ProcessStartInfo
						{
							FileName = "explorer.exe",
							Arguments = folderPath,
							UseShellExecute = true
						});
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Pojawił się błąd szyfrowania pliku PDF: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private static string GenerateOutputPath(string inputPath)
		{
			string directory = Path.GetDirectoryName(inputPath) ?? string.Empty;
			string fileNameWithoutExt = Path.GetFileNameWithoutExtension(inputPath);
			string extension = Path.GetExtension(inputPath);

			// Nowa nazwa pliku (np. "plik.pdf" -> "plik-sign.pdf")
			string newFileName = fileNameWithoutExt + "-sign" + extension;
			return Path.Combine(directory, newFileName);
		}

		private void CbShowPassword_CheckedChanged(object sender, EventArgs e)
		{
			if (CbShowPassword.Checked)
			{
				TbPassword.UseSystemPasswordChar = false;
			}
			else
			{
				TbPassword.UseSystemPasswordChar = true;
			}
		}

		private void TbPassword_TextChanged(object sender, EventArgs e)
		{
			checkButtonEnabled();
		}

		private void Form1_Load(object sender, EventArgs e)
		{
			// Masking is switched on at load, so the password stays hidden until the checkbox is
			// ticked.
			TbPassword.UseSystemPasswordChar = true;
		}

		private void toolStripStatusLabel1_Click(object sender, EventArgs e)
		{
			About about = new About();
			about.ShowDialog();
		}

		private void BtClose_Click(object sender, EventArgs e)
		{
			Close();
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			TbImport = new TextBox();
			BtImport = new Button();
			BtStart = new Button();
			openFileDialog1 = new OpenFileDialog();
			saveFileDialog1 = new SaveFileDialog();
			TbPassword = new TextBox();
			label1 = new Label();
			label2 = new Label();
			CbShowPassword = new CheckBox();
			statusStrip1 = new StatusStrip();
			toolStripStatusLabel1 = new ToolStripStatusLabel();
			BtClose = new Button();
			statusStrip1.SuspendLayout();
			SuspendLayout();
			// 
			// TbImport
			// 
			TbImport.Location = new Point(35, 37);
			TbImport.Name = "TbImport";
			TbImport.Size = new Size(428, 31);
			TbImport.TabIndex = 0;
			// 
			// BtImport
			// 
			BtImport.Location = new Point(469, 32);
			BtImport.Name = "BtImport";
			BtImport.Size = new Size(120, 41);
			BtImport.TabIndex = 1;
			BtImport.Text = "&Przeglądaj";
			BtImport.UseVisualStyleBackColor = true;
			BtImport.Click += BtImport_Click;
			// 
			// BtStart
			// 
			BtStart.Enabled = false;
			BtStart.Location = new Point(469, 225);
			BtStart.Name = "BtStart";
			BtStart.Size = new Size(130, 45);
			BtStart.TabIndex = 3;
			BtStart.Text = "&Zakoduj";
			BtStart.UseVisualStyleBackColor = true;
			BtStart.Click += BtStart_Click;
			// 
			// openFileDialog1
			// 
			openFileDialog1.Filter = "Pliki pdf|*.pdf|Wszystkie pliki|*.*";
			// 
			// TbPassword
			// 
			TbPassword.Font = new Font("Segoe UI", 11F);
			TbPassword.Location = new Point(212, 98);
			TbPassword.Name = "TbPassword";
			TbPassword.Size = new Size(251, 37);
			TbPassword.TabIndex = 2;
			TbPassword.TextChanged += TbPassword_TextChanged;
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new Point(35, 9);
			label1.Name = "label1";
			label1.Size = new Size(76, 25);
			label1.TabIndex = 6;
			label1.Text = "Plik pdf:";
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new Point(35, 105);
			label2.Name = "label2";
			label2.Size = new Size(171, 25);
			label2.TabIndex = 7;
			label2.Text = "Hasło: (min. 3 znaki)";
			// 
			// CbShowPassword
			// 
			CbShowPassword.AutoSize = true;
			CbShowPassword.Location = new Point(212, 153);
			CbShowPassword.Name = "CbShowPassword";
			CbShowPassword.Size = new Size(132, 29);
			CbShowPassword.TabIndex = 8;
			CbShowPassword.Text = "Pokaż hasło";
			CbShowPassword.UseVisualStyleBackColor = true;
			CbShowPassword.CheckedChanged += CbShowPassword_CheckedChanged;
			// 
			// statusStrip1
			// 
			statusStrip1.ImageScalingSize = new Size(24, 24);
			statusStrip1.Items.AddRange(new ToolStripItem[] { toolStripStatusLabel1 });
			statusStrip1.Location = new Point(0, 314);
			statusStrip1.Name = "statusStrip1";
			statusStrip1.Size = new Size(627, 32);
			statusStrip1.TabIndex = 9;
			statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			toolStripStatusLabel1.Size = new Size(332, 25);
			toolStripStatusLabel1.Text = "Jan Kowalski 2025 - Informacje prawne";
			toolStripStatusLabel1.Click += toolStripStatusLabel1_Click;
			// 
			// BtClose
			// 
			BtClose.Location = new Point(35, 225);
			BtClose.Name = "BtClose";
			BtClose.Size = new Size(130, 45);
			BtClose.TabIndex = 4;
			BtClose.Text = "&Koniec";
			BtClose.UseVisualStyleBackColor = true;
			BtClose.Click += BtClose_Click;
			// 
			// Form1
			// 
			AutoScaleDimensions = new SizeF(10F, 25F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(627, 346);
			Controls.Add(BtClose);
			Controls.Add(statusStrip1);
			Controls.Add(CbShowPassword);
			Controls.Add(label2);
			Controls.Add(label1);
			Controls.Add(TbPassword);
			Controls.Add(BtStart);
			Controls.Add(BtImport);
			Controls.Add(TbImport);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Icon = (Icon)resources.GetObject("$this.Icon");
			Name = "Form1";
			Text = "Kodowanie PDF";
			Load += Form1_Load;
			statusStrip1.ResumeLayout(false);
			statusStrip1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}

	static class Program
	{
		/// <summary>
		///  The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// To customize application configuration such as set high DPI settings or default font,
			// see https://aka.ms/applicationconfiguration.
			ApplicationConfiguration.Initialize();
			// Configuration runs first because visual styles and text rendering must be set before
			// any window exists; Run then processes messages until Form1 closes.
			Application.Run(new Form1());
		}
	}
}
