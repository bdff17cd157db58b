/*
 * Reads netCDF files built by Input through TimeSeries and GeoMap. It checks dates, grid
 * placement, row order and no-data cells, failures on wrong input, and that no file handle stays
 * open afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JALTAVIK;
using Xunit;

namespace NetCDFtoGrid.Tests {
	public class NetCDFTests {
		private const string COORDINATES = " y = 2790200, 2790600 ;\n x = 463400, 463800, 464200 ;\n";

		//the files this process holds open
		private static int OpenFiles() {
			// Forcing collection and finalizers first releases handles held only by unreachable
			// objects before /proc/self/fd, a Linux listing of this process's descriptors, is
			// counted.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			return Directory.GetFileSystemEntries("/proc/self/fd").Length;
		}

		[Fact]
		public void ReadsTheTimeSeriesOfADrasarioFile() {
			TimeSeries series = new TimeSeries(Input.Make("stage"), "stage", true);

			List<Date> dates = series.getDates();
			// Time values 0, 1 and 31 days since 2000-01-01 give January 1, January 2 and February
			// 1.
			Assert.Equal(new string[] { "2000_01_01", "2000_01_02", "2000_02_01" }, dates.ConvertAll(date => date.ToString()));
			// The lower left corner lies half a 400 m cell below and left of the smallest centres:
			// 463400 - 200 and 2790200 - 200.
			Assert.Equal(new MapInfo(463200, 2790000, 400), series.MapInfo);

			//the north row (y 2790600) comes first, and the fill cell is no data
			GeoMap first = series.getMap(dates[0]);
			Assert.Equal(new double[] { 4, 5, double.NaN, 1, 2, 3 },
				new double[] { first.GetValue(0, 0), first.GetValue(1, 0), first.GetValue(2, 0), first.GetValue(0, 1), first.GetValue(1, 1), first.GetValue(2, 1) });
			Assert.Equal(12, series.getMap(dates[2]).GetValue(2, 0));
		}

		[Fact]
		public void RowsOfADescendingYAreKeptInOrder() {
			TimeSeries series = new TimeSeries(Input.Make("stage", "2790600, 2790200"), "stage", true);

			GeoMap first = series.getMap(series.StartDate);
			// With y descending, the file's first row, 1 2 3, is already the north one and stays
			// row 0. MapInfo is unchanged because it uses the smallest y.
			Assert.Equal(1, first.GetValue(0, 0));
			Assert.Equal(new MapInfo(463200, 2790000, 400), series.MapInfo);
		}

		[Fact]
		public void DatesCrossMonthEndsAndLeapDays() {
			TimeSeries series = new TimeSeries(Input.Make("stage", start: "2000-02-28", time: "0, 1, 2"), "stage", true);

			// 2000 is a leap year, so one day after February 28 is February 29.
			Assert.Equal(new string[] { "2000_02_28", "2000_02_29", "2000_03_01" }, series.getDates().ConvertAll(date => date.ToString()));
		}

		[Fact]
		public void AMissingVariableOrAnotherShapeOrAFileThatIsNotNetCDFThrows() {
			string file = Input.Make("stage");
			Assert.ThrowsAny<Exception>(() => new TimeSeries(file, "depth", true));
			// stage has three dimensions, so reading it as a single grid throws.
			Assert.ThrowsAny<Exception>(() => new GeoMap(file, "stage"));

			string text = Path.Combine(Input.Folder(), "text.nc");
			File.WriteAllText(text, "not netCDF");
			Assert.ThrowsAny<Exception>(() => new TimeSeries(text, "stage", true));
		}

		[Fact]
		public void AFileWithNoTimeStepsIsRefusedAsOne() {
			string file = Input.Generate("netcdf input {\ndimensions:\n time = UNLIMITED ;\n y = 2 ;\n x = 3 ;\nvariables:\n double time(time) ;\n"
				+ "  time:units = \"days since 2000-01-01\" ;\n double y(y) ;\n double x(x) ;\n float stage(time, y, x) ;\ndata:\n" + COORDINATES + "}\n");

			// Throws demands exactly Exception, not a subtype, and the message prefix ties the
			// failure to the TimeSeries constructor.
			Exception e = Assert.Throws<Exception>(() => new TimeSeries(file, "stage", true));
			Assert.StartsWith("Unable to construct TimeSeries from NetCDF file", e.Message);
		}

		[Fact]
		public void TheFileIsClosedAfterAGridIsReadAndWhenItsVariableIsMissing() {
			string grid = Input.Generate("netcdf input {\ndimensions:\n y = 2 ;\n x = 3 ;\nvariables:\n double y(y) ;\n double x(x) ;\n float stage(y, x) ;\n"
				+ "data:\n" + COORDINATES + " stage = 1, 2, 3, 4, 5, 6 ;\n}\n");
			string depth = Input.Make("depth");
			int open = OpenFiles();

			// This grid's y ascends, so the north row 4 5 6 comes first.
			Assert.Equal(4, new GeoMap(grid, "stage").GetValue(0, 0));
			Assert.ThrowsAny<Exception>(() => new TimeSeries(depth, "stage", true));
			Assert.Equal(open, OpenFiles());
		}
	}
}
