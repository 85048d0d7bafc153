/*
 * Shows a borderless, centred 500x400 splash image offering two choices and tracks the pointer
 * over two button areas. When the pointer is over an area, it swaps in one of three preloaded,
 * language-specific bitmaps to highlight that area. A click is judged by which bitmap is currently
 * shown, so it only acts after MouseMove has selected a highlight image. The left area enables the
 * free modeler, sets green theme colors and closes with OK. The right area sets orange theme
 * colors and closes with Cancel.
 */
using System;
using System.IO;
using System.Reflection;

using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.License;

using System.Drawing;
using System.Drawing.Imaging;

namespace PelvoLin.ProcessModeler.Addin.License
{
	public class StartupForm : Form, ILocalizableForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;
		
		private FormResourceManager formResourceManager;

		private static readonly Bitmap freemodeler0Bitmap;
		private static readonly Bitmap freemodeler1Bitmap;
		private static readonly Bitmap freemodeler2Bitmap;
		/// <summary>
		/// Near-white color that serves both as the form's TransparencyKey and as the color removed
		/// from each bitmap, so those pixels show through the window.
		/// </summary>
		private static readonly Color almostWhite = Color.FromArgb(255, 255, 254);

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartupForm));
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// $this
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(500, 400);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StartupForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "form.text";
			this.Click += new System.EventHandler(this.StartupForm_Click);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.StartupForm_MouseMove);

			this.ResumeLayout(false);
		}

		public StartupForm()
		{
			InitializeComponent();
			Init();
		}

		/// <summary>
		/// Runs once per process, so all instances share the same three bitmap objects; the
		/// reference comparisons in StartupForm_Click depend on that sharing.
		/// </summary>
		static StartupForm()
		{
			// get bitmaps. make enable buttons transparent
			freemodeler0Bitmap = new Bitmap(GetBackgroundImageStream(0));
			freemodeler0Bitmap.MakeTransparent(almostWhite);

			freemodeler1Bitmap = new Bitmap(GetBackgroundImageStream(1));
			freemodeler1Bitmap.MakeTransparent(almostWhite);

			freemodeler2Bitmap = new Bitmap(GetBackgroundImageStream(2));
			freemodeler2Bitmap.MakeTransparent(almostWhite);
		}

		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.License.Resources.StartupForm";
			}
		}

		public System.ComponentModel.IContainer Components
		{
			get
			{
				return this.components;
			}
		}

		public string GetFormResourceString(string key)
		{
			if (this.formResourceManager != null)
			{
				return this.formResourceManager.GetStringValueOrEmpty(key);
			}

			return "";
		}

		private void Init()
		{
			this.BackColor = almostWhite;
			this.TransparencyKey = almostWhite;

			// Localization runs after the back color is set but before the default image is
			// assigned, and it receives this form so it can reach the controls InitializeComponent
			// created.
			this.formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

			// The form uses a default freemodeler-image
			this.BackgroundImage = (Image)freemodeler0Bitmap;
		}

		private static Stream GetBackgroundImageStream(int index)
		{
			string key;

			// Locate the freemodeler-image in the embedded resources
			key = typeof(VisioDocument).Namespace + ".Images.freemodeler_" + index + "_";

			// compute the highest possible supported language
			string language = CurrentUICulture.Instance.CultureInfo.TwoLetterISOLanguageName.ToLower();

			// prepare the resources for countries not covered yet with english language					
			if (language != "de" && language != "ja")
			{
				language = "en";
			}

			key += language + ".png";
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(key);
		}

		#region actionPerformed handling

		private void StartupForm_Click(object sender, EventArgs e)
		{
			// Compares references, not pixels: the current background tells which area is hovered,
			// and a click while the default image is shown does nothing.
			if (this.BackgroundImage == freemodeler1Bitmap)
			{
				EnableFreeModeler();
			}
			else if (this.BackgroundImage == freemodeler2Bitmap)
			{
				EnableNormalModeler();
			}
		}

		private void StartupForm_MouseMove(object sender, MouseEventArgs e)
		{
			// Both areas are inclusive pixel rectangles 154 wide and 29 high in client
			// coordinates; any other point restores the default image and the arrow cursor.
			if (e.X >= 41 && e.X <= 194 && e.Y >= 350 && e.Y <= 378)
			{
				this.BackgroundImage = (Image)freemodeler1Bitmap;
				Cursor.Current = Cursors.Hand;
			}
			else if (e.X >= 307 && e.X <= 460 && e.Y >= 350 && e.Y <= 378)
			{
				this.BackgroundImage = (Image)freemodeler2Bitmap;
				Cursor.Current = Cursors.Hand;
			}
			else
			{
				this.BackgroundImage = (Image)freemodeler0Bitmap;
				Cursor.Current = Cursors.Default;
			}
		}

		private void EnableFreeModeler()
		{
			LicenseManager.GetInstance().GetLicense().EnableFREEProcessModeler();

			// Reset theme colors
			Preferences.Instance.SetString(Preferences.EntryId.ThemeColors, "itpThemeColorsGreen");
			// Setting DialogResult tells the caller which choice was made once Close ends the
			// dialog.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void EnableNormalModeler()
		{
			// Set default theme colors
			Preferences.Instance.SetString(Preferences.EntryId.ThemeColors, "itpThemeColorsOrange");
			DialogResult = DialogResult.Cancel;
			Close();
		}

		#endregion
	}
}
