/*
 * Reads hand-written ASCII grids through GeoMap, checking the header, the values, no-data cells
 * and malformed input. It also checks the mask that findMask writes beside a grid.
 */
using System;
using System.IO;
using JALTAVIK;
using Xunit;

namespace NetCDFtoGrid.Tests {
	public class GeoMapTests {
		/// <summary>
		/// Each call writes a 3 by 2 grid into a new temporary folder, so every grid sits alone in
		/// its folder.
		/// </summary>
		private static string Grid(string cellsize, string rows) {
			string file = Path.Combine(Input.Folder(), "grid.asc");
			File.WriteAllText(file, "ncols 3\nnrows 2\nxllcorner 463200\nyllcorner 2790000\ncellsize " + cellsize + "\nNODATA_value -1\n" + rows);
			return file;
		}

		[Fact]
		public void AnASCIIGridIsReadAndOneWithAShortRowOrAnUnparsableValueThrows() {
			GeoMap map = new GeoMap(Grid("400", "4 5 -1\n1 2 3\n"));
			Assert.Equal(new MapInfo(463200, 2790000, 400), map.MapInfo);
			// GetValue takes column then row, row 0 being the first data line; the -1 at (2, 0)
			// equals NODATA_value and reads as NaN.
			Assert.Equal(new double[] { 4, double.NaN, 3 }, new double[] { map.GetValue(0, 0), map.GetValue(2, 0), map.GetValue(2, 1) });

			Assert.ThrowsAny<Exception>(() => new GeoMap(Grid("400", "4 5 -1\n1 2\n")));
			Assert.ThrowsAny<Exception>(() => new GeoMap(Grid("400", "4 5 -1\n1 two 3\n")));
			Assert.ThrowsAny<Exception>(() => new GeoMap(Grid("four hundred", "4 5 -1\n1 2 3\n")));

			//a value near NODATA_value is not no data
			Assert.Equal(-1.5, new GeoMap(Grid("400", "4 5 -1\n-1.5 2 3\n")).GetValue(0, 1));
		}

		[Fact]
		public void TheMaskHoldsTheCellsThatAreNotZeroNorNoData() {
			string folder = Path.GetDirectoryName(Grid("400", "4 0 -1\n1 2 3\n"));
			GeoMap.findMask(folder);

			GeoMap mask = new GeoMap(Path.Combine(folder, "mask.asc"));
			// The 0 at (1, 0) and the no-data -1 at (2, 0) are NaN in the mask, while the nonzero
			// cells read 1.
			Assert.Equal(new double[] { 1, double.NaN, double.NaN, 1 }, new double[] { mask.GetValue(0, 0), mask.GetValue(1, 0), mask.GetValue(2, 0), mask.GetValue(0, 1) });
		}
	}
}
