/*
 * Runs MainForm's private WriteSeriesToFolder on netCDF files built by Input and checks what lands
 * in the output folder. A series that exists gives one folder per time step, named by a series
 * letter and the date. A series that is missing gives nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DorviRa;
using JALTAVIK;
using Xunit;

namespace NetCDFtoGrid.Tests {
	//MainForm.convert_Click tries each series in turn through WriteSeriesToFolder
	public class ConvertTests {
		private static void WriteSeriesToFolder(string input, string output, string series) {
			using(MainForm form = new MainForm())
			using(Progress progress = new Progress(false)) {
				try {
					typeof(MainForm).GetMethod("WriteSeriesToFolder", BindingFlags.NonPublic | BindingFlags.Instance)
						.Invoke(form, new object[] { input, output, series, progress });
				} catch(TargetInvocationException e) {
					// Rethrowing the inner exception lets ThrowsAny see the error the method
					// raised rather than the reflection wrapper.
					throw e.InnerException;
				}
			}
		}

		[Fact]
		public void WritesOneGridPerTimeStep() {
			string output = Input.Folder();
			WriteSeriesToFolder(Input.Make("stage"), output, "stage");

			Assert.Equal(new string[] { "s2000_01_01", "s2000_01_02", "s2000_02_01" },
				Directory.GetDirectories(output).Select(Path.GetFileName).OrderBy(name => name));
			Assert.Empty(Directory.GetFiles(output));
			// Input's first step holds 1 2 3 on the south row and 4 5 fill on the north, so the
			// north row is written first and the fill cell as -1. xllcorner 463200 is the first x
			// centre 463400 less half the 400 m cell.
			Assert.Equal(new string[] {
				"ncols         3", "nrows         2", "xllcorner     463200", "yllcorner     2790000", "cellsize      400", "NODATA_value  -1",
				"4 5 -1 ", "1 2 3 " }, File.ReadAllLines(Path.Combine(output, "s2000_01_01", "grid.asc")));
			Assert.Equal("10 11 12 ", File.ReadAllLines(Path.Combine(output, "s2000_02_01", "grid.asc"))[6]);
			Assert.Contains("Zone          17", File.ReadAllLines(Path.Combine(output, "s2000_01_01", "prj.adf")));
		}

		[Fact]
		public void DepthIsWrittenWhenThereIsNoStage() {
			string input = Input.Make("depth");
			string output = Input.Folder();

			// The file holds only depth, so asking for stage fails before any folder is made.
			Assert.ThrowsAny<Exception>(() => WriteSeriesToFolder(input, output, "stage"));
			Assert.Empty(Directory.GetFileSystemEntries(output));
			WriteSeriesToFolder(input, output, "depth");
			Assert.True(File.Exists(Path.Combine(output, "d2000_01_02", "grid.asc")));
		}
	}
}
