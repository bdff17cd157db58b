/*
 * Keeps a list of dated GeoMaps, sorted by date, that all share one MapInfo and one column and row
 * count. A series is built from a folder of ASCII grids, a three-dimensional NetCDF variable, or
 * the union of two series, or is derived from a depth series as a running wet-duration count.
 * addMap enforces the shared grid and unique dates, and sorting after changes keeps StartDate and
 * EndDate at the ends of the list. getMapArray and get2dSlice convert between the list and a [x,
 * y, time] array.
 */
using System;
using System.Collections.Generic;

namespace JALTAVIK {
	internal class TimeSeries {
		/// <summary>
		/// Sorted by date through GeoMap's CompareTo, so index 0 holds the start date and the last
		/// index the end date.
		/// </summary>
		List<GeoMap> maps;
		MapInfo mapInfo;
		int nCols;
		int nRows;

		string name;

		TimeSeries() { }

		public TimeSeries(string name) {
			this.name = name;
			maps = new List<GeoMap>();
		}

		public TimeSeries(string folder, string name) {
			this.name = name;
			maps = new List<GeoMap>();

			string[] fileNames = System.IO.Directory.GetFiles(folder);

			//Fill up the List of GeoMaps
			GeoMap slice;
			// The first dated file fixes the MapInfo and dimensions. Later files that are undated,
			// such as a mask, or that differ spatially are dropped, and files that fail to load
			// are skipped silently.
			for (int i = 0; i < fileNames.Length; i++) {
				try {
					slice = new GeoMap(fileNames[i]);
					//Initialize Default Properties
					if (maps.Count == 0) {
						//Make sure that it is a valid slice and not a mask
						if (slice.Date != null && !slice.Date.Equals(Date.NOT_A_DATE)) {
							this.maps.Add(slice);
							this.mapInfo = slice.MapInfo;
							nCols = slice.NCols;
							nRows = slice.NRows;
						}
					}
					else {
						//Make sure that it is a valid slice and not a mask
						if (slice.Date != null && !slice.Date.Equals(Date.NOT_A_DATE) && slice.MapInfo.Equals(this.mapInfo)
							&& slice.NCols == nCols && slice.NRows == nRows) {
							this.maps.Add(slice);
						}
					}
				}
				catch {
				}
			}

			this.maps.Sort();

			if (maps.Count == 0) {
				throw new Exception("No maps were added to the new TimeSeries, " + folder);
			}
		}

		//Only temporarily nontemporal.
		//NOT_USED is only there to distinguish the otherwise
		//identical constructor definition that takes a folder path.
		public TimeSeries(string netCdfFile, string variableName, bool NOT_USED) {
			this.name = variableName;

			//Read in the 2-Dimensional variable from the NetCDF file
			int ncid;
			NetCDF.nc_open(netCdfFile, NetCDF.cmode.NC_NOWRITE, out ncid);
			float[,,] tem;
			List<Date> dates;
			try {
				tem = NetCDF.readVariable3D(ncid, variableName);
				this.mapInfo = NetCDF.getMapInfo(ncid);
				dates = NetCDF.getDates(ncid);
			}
			finally {
				NetCDF.nc_close(ncid);
			}

			this.maps = new List<GeoMap>();

			//Create a Map for each 2-Dimensional slice
			int numberOfMaps = tem.GetLength(2);
			if (numberOfMaps == 0 || this.mapInfo == null || this.name == null)
				throw new Exception("Unable to construct TimeSeries from NetCDF file: " + netCdfFile);
			for (int i = 0; i < numberOfMaps; i++) {
				float[,] currSlice = get2dSlice(tem, i);
				maps.Add(new GeoMap(currSlice, mapInfo, dates[i]));
			}

			this.nRows = maps[0].NRows;
			this.nCols = maps[0].NCols;

			maps.Sort();
		}

		/// <summary>
		/// The names are joined with "/" unless they are equal, and addMap throws if a date appears
		/// in both series.
		/// </summary>
		public TimeSeries(TimeSeries ts1, TimeSeries ts2) {
			//Combine the names
			if (ts1.Name == ts2.Name) this.name = ts1.Name;
			else this.name = ts1.Name + "/" + ts2.Name;
			//Check if the maps are different sizes
			if (!ts1.MapInfo.Equals(ts2.MapInfo) || ts1.NCols != ts2.NCols
				|| ts1.NRows != ts2.NRows) {
				throw new Exception("spatial properties are different -- cannot combine TimeSeries");
			}
			this.mapInfo = ts1.MapInfo;
			this.nCols = ts1.NCols;
			this.nRows = ts1.NRows;

			List<Date> dates1 = ts1.getDates();
			List<Date> dates2 = ts2.getDates();

			this.maps = new List<GeoMap>();

			//Fill the maps
			GeoMap map;
			Date date;
			for (int i = 0; i < dates1.Count; i++) {
				date = dates1[i];
				map = ts1.getMap(date);
				this.addMap(map);
			}
			for (int i = 0; i < dates2.Count; i++) {
				this.addMap(ts2.getMap(dates2[i]));
			}

			this.maps.Sort();
		}

		//The input depth should be continous, but it is not required
		public TimeSeries(TimeSeries depth) {
			// Each output cell is NaN where depth is NaN and 0 where depth is at or below zero.
			// Otherwise it is 1 on the first date, and on later dates the previous value plus the
			// day distance to the previous date. Example: depths 2, 2, 0 with a 2-day gap give 1,
			// 3, 0.
			this.name = depth.Name + " -- days since dry";
			this.mapInfo = depth.mapInfo;
			this.nCols = depth.NCols;
			this.nRows = depth.NRows;

			//Get Dates
			List<Date> dates = depth.getDates();

			//Compute new values
			maps = new List<GeoMap>();
			float[,] currMap = new float[nCols, nRows];
			double cellValue;
			GeoMap dMap = depth.getMap(dates[0]);
			for (int y = 0; y < nRows; y++) {
				for (int x = 0; x < nCols; x++) {
					cellValue = dMap.GetValue(x, y);
					if (double.IsNaN(cellValue)) {
						currMap[x, y] = float.NaN;
					}
					else if (cellValue <= 0) {
						currMap[x, y] = 0;
					}
					else {
						currMap[x, y] = 1;
					}
				}
			}
			maps.Add(new GeoMap(currMap, MapInfo, dates[0]));
			// tMap holds the previous date's output, and currMap gets a fresh array each step so
			// writing never overwrites tMap while it is being read.
			float[,] tMap = currMap;
			currMap = new float[nCols, nRows];

			for (int i = 1; i < dates.Count; i++) {
				//Use the days between the current and previous date
				dMap = depth.getMap(dates[i]);
				int days = dates[i].distance(dates[i - 1]);

				for (int y = 0; y < nRows; y++) {
					for (int x = 0; x < nCols; x++) {
						cellValue = dMap.GetValue(x, y);
						if (double.IsNaN(cellValue)) {
							currMap[x, y] = float.NaN;
						}
						else if (cellValue <= 0) {
							currMap[x, y] = 0;
						}
						else {
							currMap[x, y] = tMap[x, y] + days;
						}
					}
				}
				maps.Add(new GeoMap(currMap, MapInfo, dates[i]));
				tMap = currMap;
				currMap = new float[nCols, nRows];
			}
		}

		/// <summary>
		/// Subtracts the GeoMap from each map, keeping each map's date; the result's name stays
		/// null.
		/// </summary>
		public static TimeSeries operator -(TimeSeries minuend, GeoMap subtrahend) {
			if (!minuend.MapInfo.Equals(subtrahend.MapInfo)) {
				throw new ArgumentException("MapInfo of TimeSeries and GeoMap must be the same");
			}

			List<Date> dates = minuend.getDates();

			//Compute difference of each GeoMap
			TimeSeries result = new TimeSeries();
			result.maps = new List<GeoMap>();
			result.nCols = minuend.NCols;
			result.nRows = minuend.NRows;
			result.mapInfo = minuend.MapInfo;
			for (int i = 0; i < dates.Count; i++) {
				result.maps.Add(minuend.getMap(dates[i]) - subtrahend);
			}

			return result;
		}

		public float[,,] getMapArray() {
			// The layout [x, y, time index] matches what get2dSlice reads back.
			float[,,] m = new float[nCols, nRows, maps.Count];
			for (int i = 0; i < maps.Count; i++) {
				float[,] tMap = maps[i].Map;
				for (int y = 0; y < this.nRows; y++) {
					for (int x = 0; x < this.nCols; x++) {
						m[x, y, i] = tMap[x, y];
					}
				}
			}
			return m;
		}

		public static float[,] get2dSlice(float[,,] array3d, int index) {
			int NCols = array3d.GetLength(0);
			int NRows = array3d.GetLength(1);

			float[,] slice = new float[NCols, NRows];

			for (int y = 0; y < NRows; y++) {
				for (int x = 0; x < NCols; x++) {
					slice[x, y] = array3d[x, y, index];
				}
			}

			return slice;
		}

		/// <summary>
		/// Rejects undated maps, duplicate dates and grids that differ from the series; the first
		/// map added fixes the grid.
		/// </summary>
		public void addMap(GeoMap map) {
			if (map.Date == null || map.Date.Equals(Date.NOT_A_DATE)) {
				throw new ArgumentException("Only maps with valid dates may be added to a time series");
			}
			int index = this.maps.FindIndex(mapIter => mapIter.Date.Equals(map.Date));
			if (index >= 0) {
				throw new ArgumentException("Map date already exists in the time series");
			}

			if (maps.Count == 0) {
				maps.Add(map);
				this.mapInfo = map.MapInfo;
				nCols = map.NCols;
				nRows = map.NRows;
			}
			//Ensure that the map has the same spatial extent
			else if (map.MapInfo.Equals(this.mapInfo) && map.NCols == nCols && map.NRows == nRows) {
				maps.Add(map);
			}
			else {
				throw new ArgumentException("Spatial properties of map do not match time series");
			}

			maps.Sort();
		}

		//does the same thing as addMap, but will overwrite existing
		public void replaceMap(GeoMap map) {
			if (map.Date == null) {
				throw new ArgumentException("Only maps with valid dates may be added to a time series");
			}
			// Removing the map with the same date first lets addMap's duplicate check pass.
			int index = this.maps.FindIndex(mapIter => mapIter.Date.Equals(map.Date));
			if (index >= 0) {
				maps.RemoveAt(index);
			}
			this.addMap(map);
		}

		public List<Date> getDates() {
			List<Date> dates = new List<Date>();
			for (int i = 0; i < this.maps.Count; i++) {
				dates.Add(maps[i].Date);
			}
			return dates;
		}

		public GeoMap getMap(Date date) {
			// Linear search; returns null when no map has the date.
			int index = this.maps.FindIndex(map => map.Date.Equals(date));
			if (index >= 0) {
				return this.maps[index];
			}
			else {
				return null;
			}
		}

		public Date StartDate {
			get {
				// Returns null for an empty series.
				if (maps.Count == 0) return null;
				return maps[0].Date;
			}
		}

		public Date EndDate {
			get {
				return maps[maps.Count - 1].Date;
			}
		}

		public string Name {
			get { return this.name; }
		}

		public MapInfo MapInfo {
			get {
				return this.mapInfo;
			}
		}

		public int NCols {
			get {
				return this.nCols;
			}
		}

		public int NRows {
			get {
				return this.nRows;
			}
		}

		public int NumMaps {
			get { return maps.Count; }
		}
	}
}
