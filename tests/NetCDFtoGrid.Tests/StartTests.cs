/*
 * Builds the main window and the about window and drives their private click handlers. It checks
 * titles and resources, and that the netCDF library loads.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DorviRa;
using JALTAVIK;
using Xunit;

namespace NetCDFtoGrid.Tests {
	public class StartTests {
		/// <summary>
		/// Calls a private event handler by reflection, passing the form as sender and empty event
		/// arguments.
		/// </summary>
		private static void Invoke(object target, string method) {
			target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { target, EventArgs.Empty });
		}

		[Fact]
		public void TheMainWindowIsBuiltWithItsResources() {
			Assert.True(NetCDF.CheckDll());
			using(MainForm form = new MainForm()) {
				Assert.Equal("DRASARIO NetCDFtoGrid", form.Text);
				Assert.NotNull(form.Icon);
				Control panel = form.Controls[0];
				Assert.Equal(new string[] { "input netCDF file:", "", "", "output folder:", "", "", "convert" },
					panel.Controls.Cast<Control>().Where(control => !(control is PictureBox)).Select(control => control.Text));
				Assert.NotNull(panel.Controls.OfType<PictureBox>().Single().Image);
				Assert.All(panel.Controls.OfType<Button>().Where(button => button.Text == ""), button => Assert.NotNull(button.Image));
			}
		}

		[Fact]
		public void TheLogoOpensTheAboutWindowAndAClickClosesIt() {
			using(MainForm form = new MainForm()) {
				Invoke(form, "about_Click");
				// Single requires exactly one open Progress form, the one about_Click opened.
				Progress about = Application.OpenForms.OfType<Progress>().Single();
				Control panel = about.Controls[0];
				Assert.StartsWith("DRASARIO NetCDFtoGrid (v1.0)", panel.Controls[0].Text);

				// Clicking the about window's panel must dispose it.
				Invoke(about, "panel_Click");
				Assert.True(about.IsDisposed);
			}
		}
	}
}
