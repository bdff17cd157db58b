/*
 * Holds one raster grid of float values along with its corner and cell-size georeferencing and an
 * optional date, and moves it between formats. It loads from a binary stream, a NetCDF variable,
 * an ASCII grid file or an array, and it writes ASCII grid text or binary in the field order the
 * binary constructor reads back. NaN marks missing cells: loading turns NODATA values into NaN,
 * and writing picks a fresh integer NoData below every real value. Min, max, average and cell
 * count are computed on first use and then cached. Maps sort by date, subtraction needs matching
 * grids, and findMask builds a 1/NaN coverage mask from a folder of grids.
 */
using System;

namespace JALTAVIK {
	//"Geo" implying that this is a geographic map.
	internal class GeoMap : IComparable {

		#region Private Variables
		/// <summary>
		/// Grid values are indexed [x, y] (column, row), and row 0 is the top row, as the flip in
		/// the point lookup shows. Every file format writes row 0 first.
		/// </summary>
		Compressed2dArray map;

		Date date;
		MapInfo mapInfo;
		string name;

		//Statistics
		double max;
		double min;
		double average;
		int numCells;
		/// <summary>
		/// Set by calculateStatistics; the four statistics properties compute on first read and
		/// return the cached fields afterwards.
		/// </summary>
		bool statsCalculated;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructs a Map from a previously Serialized Map
		/// </summary>
		public GeoMap(System.IO.BinaryReader br) {
			// The field order here must mirror ToFileBinary: date type, year, month, a day only
			// for YearMonthDay dates, then columns, rows, corner, cell size, and the cells row by
			// row with x varying fastest.
			Date.DateType type = (Date.DateType) (br.ReadInt32());
			int year = br.ReadInt32();
			int month = br.ReadInt32();
			if (type == Date.DateType.YearMonthDay) {
				int day = br.ReadInt32();
				this.date = new Date(year, month, day);
			}
			else {
				this.date = new Date(year, month);
			}

			int NCols = br.ReadInt32();
			int NRows = br.ReadInt32();
			double Xcorner = br.ReadDouble();
			double Ycorner = br.ReadDouble();
			double CellSize = br.ReadDouble();

			this.mapInfo = new MapInfo(Xcorner, Ycorner, CellSize);

			//Read in Map
			float[,] tem = new float[NCols, NRows];
			for (int y = 0; y < NRows; y++) {
				for (int x = 0; x < NCols; x++) {
					tem[x, y] = br.ReadSingle();
				}
			}
			map = new Compressed2dArray(tem);

			statsCalculated = false;
		}

		public GeoMap(string netCdfFile, string variableName) {
			this.name = variableName;

			int ncid;
			// nc_close sits in the finally block so the handle is released even when reading
			// fails; the null MapInfo check only runs after the file is closed.
			NetCDF.nc_open(netCdfFile, NetCDF.cmode.NC_NOWRITE, out ncid);
			float[,] tem;
			try {
				tem = NetCDF.readVariable2D(ncid, variableName);
				this.mapInfo = NetCDF.getMapInfo(ncid);
			}
			finally {
				NetCDF.nc_close(ncid);
			}
			this.date = Date.NOT_A_DATE;

			if (this.mapInfo == null) throw new Exception("Unable to construct GeoMap from NetCDF file: " + netCdfFile);

			this.map = new Compressed2dArray(tem);
		}

		/// <summary>
		/// Constructs a Map from a file.
		/// </summary>
		/// <param name="fileName">The name of the file containing a Map</param>
		public GeoMap(string fileName) {
			readASCIIFile(fileName);
		}

		public GeoMap(float[,] map, MapInfo mapInfo, Date date) {
			this.map = new Compressed2dArray(map);

			this.mapInfo = new MapInfo(mapInfo);
			this.date = date;

			statsCalculated = false;
		}

		public GeoMap(GeoMap map) : this(map.Map, map.MapInfo, map.Date) {
		}
		#endregion

		#region File Input and Output
		private void readASCIIFile(string fileName) {
			//Date
			try {
				// The date is parsed from the file name; any failure leaves the map undated as
				// NOT_A_DATE instead of failing the load.
				date = Date.fromFileName(fileName);
			}
			catch {
				this.date = Date.NOT_A_DATE;
			}

			//Get MapInfo
			System.IO.StreamReader inputFile = new System.IO.FileInfo(fileName).OpenText();
			int NCols, NRows, NoData;
			// Consumes exactly the six header lines, leaving the reader positioned at the first
			// data row.
			mapInfo = GetMapInfo(inputFile, out NCols, out NRows, out NoData);
			
			float[,] m = new float[NCols, NRows];
			char[] split = { ' ' };
			try {
				// A null header leaves NCols and NRows at zero; throwing inside the try lets the
				// catch close the file before rethrowing.
				if (mapInfo == null) throw new Exception("Unable to read the header of ASCII grid: " + fileName);
				string[] values;
				float value;
				for (int y = 0; y < NRows; y++) {
					// Runs of spaces collapse into one separator. A row with fewer than NCols
					// tokens throws, and extra tokens are ignored.
					values = inputFile.ReadLine().Split(split, StringSplitOptions.RemoveEmptyEntries);
					for (int x = 0; x < NCols; x++) {
						value = float.Parse(values[x]);
						// Any value equal to the integer NODATA_value becomes NaN.
						if (value == NoData) {
							m[x, y] = float.NaN;
						}
						else {
							m[x, y] = value;
						}
					}
				}
			}
			catch {
				inputFile.Close();
				throw;
			}
			inputFile.Close();

			map = new Compressed2dArray(m);
		}

		/// <summary>
		/// Returns an integer below every numeric cell, or 0 when the grid has no numeric cell. It
		/// starts one below cell (0,0), and any cell whose truncation minus 1 is not above the
		/// current candidate pulls it down to truncation minus 2. Example: cells 5 and 3.7 start at
		/// 4; 5 lowers it to 3; 3.7 truncates to 3, 2 &lt;= 3, so the result is 1.
		/// </summary>
		int findNoDataValue() {
			//Find the existing NoData value
			int noData;
			if (Double.IsNaN(this.GetValue(0, 0))) {
				noData = 0;
			}
			else {
				noData = (int) GetValue(0, 0) - 1;
			}

			int NCols = this.NCols;
			int NRows = this.NRows;
			
			//The new NoData value must be less than all other cells
			for (int y = 0; y < NRows; y++) {
				for (int x = 0; x < NCols; x++) {
					if (!Double.IsNaN(GetValue(x, y)) && (int) GetValue(x, y) - 1 <= noData) {
						noData = (int) GetValue(x, y) - 2;
					}
				}
			}
			return noData;
		}

		/// <summary>
		/// The header lines follow the fixed order that GetMapInfo parses, so the string
		/// constructor can read the output back.
		/// </summary>
		public void ToFileASCII(string fileName) {
			//Find the new NoData value
			int noData = findNoDataValue();

			//Write to a file
			System.IO.FileInfo file = new System.IO.FileInfo(fileName);
			System.IO.StreamWriter sw = file.CreateText();
			sw.WriteLine("ncols         " + this.NCols);
			sw.WriteLine("nrows         " + this.NRows);
			sw.WriteLine("xllcorner     " + this.MapInfo.Xcorner);
			sw.WriteLine("yllcorner     " + this.MapInfo.Ycorner);
			sw.WriteLine("cellsize      " + this.MapInfo.CellSize);
			// The integer NoData from findNoDataValue parses back through Int32.Parse and cannot
			// equal any real cell value.
			sw.WriteLine("NODATA_value  " + noData);

			int NCols = this.NCols;
			int NRows = this.NRows;
			for (int y = 0; y < NRows; y++) {
				string row = "";
				for (int x = 0; x < NCols; x++) {
					if (Double.IsNaN(GetValue(x, y))) {
						row += noData + " ";
					}
					else {
						row += GetValue(x, y) + " ";
					}
				}
				sw.WriteLine(row);
			}
			sw.Close();
		}

		/// <summary>
		/// The writer is not closed here; the caller owns it.
		/// </summary>
		public void ToFileBinary(System.IO.BinaryWriter bw) {
			bw.Write((int) this.date.TypeOfDate);
			bw.Write(date.Year);
			bw.Write(date.Month);
			if (date.TypeOfDate == Date.DateType.YearMonthDay) {
				bw.Write(date.Day);
			}

			bw.Write(this.NCols);
			bw.Write(this.NRows);
			bw.Write(this.MapInfo.Xcorner);
			bw.Write(this.MapInfo.Ycorner);
			bw.Write(this.MapInfo.CellSize);

			int NCols = this.NCols;
			int NRows = this.NRows;
			for (int y = 0; y < NRows; y++) {
				for (int x = 0; x < NCols; x++) {
					bw.Write((float) GetValue(x, y));
				}
			}
		}
		#endregion

		#region Value Access
		public double GetValue(int x, int y) {
			// Out-of-range indices yield NaN instead of throwing, so off-grid lookups read as
			// missing data.
			if (x < 0 || x > NCols - 1 || y < 0 || y > NRows - 1) return Double.NaN;

			return map.GetValue(x, y);
		}

		/// <summary>
		/// Returns null when the file cannot be opened or its header does not parse.
		/// </summary>
		public static MapInfo GetMapInfo(string fileName) {
			System.IO.StreamReader inputFile;
			try {
				inputFile = new System.IO.FileInfo(fileName).OpenText();
			}
			catch {
				return null;
			}
			MapInfo mapInfo = GetMapInfo(inputFile);
			inputFile.Close();
			return mapInfo;
		}

		static MapInfo GetMapInfo(System.IO.StreamReader file) {
			int NCols, NRows, NoData;
			return GetMapInfo(file, out NCols, out NRows, out NoData);
		}

		/// <summary>
		/// Labels are not checked: each of the six lines is split into a label and a value, and
		/// only the value is parsed, so the lines must come in this order. A NODATA_value that is
		/// not an integer, such as one with a decimal point, makes the whole result null with zero
		/// counts.
		/// </summary>
		static MapInfo GetMapInfo(System.IO.StreamReader file, out int ncols, out int nrows, out int noData) {
			try {
				//Read the file, but only the first six lines
				char[] split = { ' ' };
				ncols = Int32.Parse(file.ReadLine().Split(split, 2, StringSplitOptions.RemoveEmptyEntries)[1]);
				nrows = Int32.Parse(file.ReadLine().Split(split, 2, StringSplitOptions.RemoveEmptyEntries)[1]);
				double xllcorner = Double.Parse(file.ReadLine().Split(split, 2, StringSplitOptions.RemoveEmptyEntries)[1]);
				double yllcorner = Double.Parse(file.ReadLine().Split(split, 2, StringSplitOptions.RemoveEmptyEntries)[1]);
				double cellsize = Double.Parse(file.ReadLine().Split(split, 2, StringSplitOptions.RemoveEmptyEntries)[1]);
				noData = Int32.Parse(file.ReadLine().Split(split, 2, StringSplitOptions.RemoveEmptyEntries)[1]);

				return new MapInfo(xllcorner, yllcorner, cellsize);
			}
			catch {
				//These will all produce an error if there is an invalid entry
				ncols = 0;
				nrows = 0;
				noData = 0;
				return null;
			}
		}
		#endregion

		#region Mask Finding
		//Only called when creating the standard mask
		public static void findMask(string folder) {
			// Every file that parses as a grid counts, dated or not, and files that fail to load
			// are skipped. A mask cell becomes 1 when any slice sharing the first slice's MapInfo
			// has a non-zero, non-NaN value there; otherwise it stays NaN. The mask is written as
			// mask.asc in the same folder.
			string[] files = System.IO.Directory.GetFiles(folder);
			System.Collections.Generic.List<GeoMap> slices = new System.Collections.Generic.List<GeoMap>();
			for (int z = 0; z < files.Length; z++) {
				Console.WriteLine(files[z]);
				try {
					slices.Add(new GeoMap(files[z]));
				}
				catch {
				}
			}
			if (slices.Count == 0) return;

			float[,] t_mask = new float[slices[0].NCols, slices[0].NRows];
			//Fill mask with NaN's
			for (int i = 0; i < t_mask.GetLength(1); i++) {
				for (int j = 0; j < t_mask.GetLength(0); j++) {
					t_mask[j, i] = Single.NaN;
				}
			}

			for (int z = 0; z < slices.Count; z++) {
				if (slices[z].MapInfo.Equals(slices[0].MapInfo)) {
					//Update t_mask so that it accounts for currently considered slice
					for (int y = 0; y < slices[z].NRows; y++) {
						for (int x = 0; x < slices[z].NCols; x++) {
							if (slices[z].GetValue(x, y) != 0 && !Double.IsNaN(slices[z].GetValue(x, y)))
								t_mask[x, y] = 1;
						}
					}
				}
			}

			GeoMap finalMask = new GeoMap(t_mask, slices[0].MapInfo, null);
			finalMask.ToFileASCII(folder + "\\mask.asc");
		}
		#endregion

		#region Statistics
		/// <summary>
		/// NaN cells are skipped, and the first numeric cell seeds both min and max. With no
		/// numeric cells, numCells stays 0 and min, max and average all come out NaN (0/0 for the
		/// average).
		/// </summary>
		void calculateStatistics() {
			double sum = 0;
			numCells = 0;
			min = Double.NaN;
			max = Double.NaN;
			double currVal;
			int NCols = this.NCols;
			int NRows = this.NRows;
			for (int y = 0; y < NRows; y++) {
				for (int x = 0; x < NCols; x++) {
					currVal = GetValue(x, y);
					if (!Double.IsNaN(currVal)) {
						numCells++;
						if (Double.IsNaN(max)) max = currVal;
						else if (currVal > max) max = currVal;
						if (Double.IsNaN(min)) min = currVal;
						else if (currVal < min) min = currVal;
						sum += currVal;
					}
				}
			}
			this.average = sum / numCells;

			statsCalculated = true;
		}
		#endregion

		#region Public Properties
		public double Max {
			get {
				if (!statsCalculated) calculateStatistics();
				return max;
			}
		}

		public double Min {
			get {
				if (!statsCalculated) calculateStatistics();
				return min;
			}
		}

		public double Average {
			get {
				if (!statsCalculated) calculateStatistics();
				return average;
			}
		}

		public int NumCells {
			get {
				if (!statsCalculated) calculateStatistics();
				return numCells;
			}
		}

		public int NCols {
			get {
				return this.map.GetLength(0);
			}
		}

		public int NRows {
			get {
				return this.map.GetLength(1);
			}
		}

		public MapInfo MapInfo {
			// Returns a new copy on every call.
			get { return new MapInfo(this.mapInfo); }
		}

		public Date Date {
			get {
				return date;
			}
			set { this.date = value; }
		}

		public float[,] Map {
			get { return map.GetArray(); }
		}
		#endregion

		#region Comparison
		/// <summary>
		/// Orders by date, so List.Sort arranges a TimeSeries chronologically; a null or non-GeoMap
		/// argument is treated as sorting before this map.
		/// </summary>
		int IComparable.CompareTo(object obj) {
			if (obj == null) return 1;
			if (obj.GetType() != this.GetType()) return 1;

			GeoMap otherMap = (GeoMap) obj;
			if (Date.isAfter(otherMap.Date)) return 1;
			else if (Date.isBefore(otherMap.Date)) return -1;
			else return 0;
		}
		#endregion

		#region Incompleted Methods

		//Finds the cell that is associated with the given point.
		public double GetValue(DPoint utmPoint) {
			//Calculate the cell that the point is in
			int x = (int)Math.Floor((utmPoint.X - mapInfo.Xcorner) / mapInfo.CellSize);
			// The row is counted up from Ycorner and then flipped, because row 0 is the top.
			// Example: Ycorner 0, CellSize 10, NRows 5 and Y 12 give floor(1.2) = 1, so y = 5 - 1
			// - 1 = 3. Points off the grid fall through to NaN.
			int y = NRows - (int)Math.Floor((utmPoint.Y - mapInfo.Ycorner) / this.MapInfo.CellSize) - 1;

			return GetValue(x, y);
		}
		#endregion

		#region Operators

		public static GeoMap operator -(GeoMap minuend, GeoMap subtrahend) {
			// Both maps need identical MapInfo and dimensions. NaN in either operand gives NaN in
			// the result, which keeps the minuend's date.
			if (!minuend.MapInfo.Equals(subtrahend.MapInfo) 
			    || minuend.NCols != subtrahend.NCols || minuend.NRows != subtrahend.NRows) {
				throw new ArgumentException("spatial properties of maps must be the same");
			}

			int NCols = minuend.NCols;
			int NRows = minuend.NRows;
			float[,] result = new float[NCols, NRows];
			for (int y = 0; y < NRows; y++) {
				for (int x = 0; x < NCols; x++) {
					result[x, y] = (float) (minuend.GetValue(x, y) - subtrahend.GetValue(x, y));
				}
			}

			return new GeoMap(result, minuend.MapInfo, minuend.Date);
		}
		#endregion
	}
}
