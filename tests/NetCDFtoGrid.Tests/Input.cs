using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NetCDFtoGrid.Tests {
	//DRASARIO-like netCDF inputs, made from CDL with ncgen
	static class Input {
		//x from 463400 (cell centres 400 m apart), y ascending; cell (2, 0) of the first step is a fill cell
		public static string Make(string variable, string y = "2790200, 2790600", string start = "2000-01-01", string time = "0, 1, 31") {
			// The eighteen values are three steps of two rows by three columns. The _ marks the
			// fill value, which is read as no data. With x centres 400 m apart, xllcorner is
			// 463400 - 200.
			return Generate("netcdf input {\ndimensions:\n time = UNLIMITED ;\n y = 2 ;\n x = 3 ;\n"
				+ "variables:\n double time(time) ;\n  time:units = \"days since " + start + " 00:00:00\" ;\n"
				+ " double y(y) ;\n double x(x) ;\n float " + variable + "(time, y, x) ;\n  " + variable + ":_FillValue = -9999.f ;\n"
				+ "data:\n time = " + time + " ;\n y = " + y + " ;\n x = 463400, 463800, 464200 ;\n"
				+ " " + variable + " = 1, 2, 3, 4, 5, _, 1.5, 2.5, 3.5, 4.5, 5.5, 6.5, 7, 8, 9, 10, 11, 12 ;\n}\n");
		}

		//a netCDF file from other CDL text
		public static string Generate(string text) {
			string folder = Folder();
			string cdl = Path.Combine(folder, "input.cdl");
			File.WriteAllText(cdl, text);
			string nc = Path.Combine(folder, "input.nc");
			// ncgen must be on the PATH, and a nonzero exit fails the test.
			Process ncgen = Process.Start(new ProcessStartInfo("ncgen", "-o \"" + nc + "\" \"" + cdl + "\"") { UseShellExecute = false });
			ncgen.WaitForExit();
			Assert.Equal(0, ncgen.ExitCode);
			return nc;
		}

		public static string Folder() {
			// A GUID name gives each call its own folder.
			string folder = Path.Combine(Path.GetTempPath(), "netcdftogrid-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}
	}
}
