/*
 * Starts the application by enabling visual styles. It then opens MainForm only if NetCDF.CheckDll
 * succeeds; otherwise it shows an error box and exits without opening a window.
 */
using System;
using System.Windows.Forms;
using JALTAVIK;

namespace DorviRa {
	static class Program {
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			if(NetCDF.CheckDll()) {
				Application.Run(new MainForm());
			} else {
				MessageBox.Show("The netCDF dll, required for this application," +
					"\nwas not found on your system" +
					"\n\nPlease install this file before running this application", "netCDF dll not found",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
