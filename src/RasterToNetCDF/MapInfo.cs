/*
 * Places a grid through its lower-left corner coordinates and its cell size; GeoMap and TimeSeries
 * compare these values to decide whether grids can be combined.
 */
namespace JALTAVIK {
	//Information about Maps that usually needs to be the same
	//throughout a Time series or an entire application
	internal class MapInfo {
		public readonly double Xcorner;
		public readonly double Ycorner;
		public readonly double CellSize;

		public MapInfo(double xllcorner, double yllcorner, double cellSize) {
			this.Xcorner = xllcorner;
			this.Ycorner = yllcorner;
			this.CellSize = cellSize;
		}

		public MapInfo(MapInfo mapInfo) : this(mapInfo.Xcorner, mapInfo.Ycorner, mapInfo.CellSize) {
		}

		public override string ToString() {
			return "Xcorner: " + Xcorner + ", Ycorner: " + Ycorner + ", CellSize: " + CellSize;
		}

		/// <summary>
		/// Compares all three doubles exactly, so values that differ only by rounding count as
		/// unequal.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj == null || obj.GetType() != this.GetType()) return false;
			MapInfo temp = (MapInfo) obj;
			if (temp.Xcorner != this.Xcorner) return false;
			if (temp.Ycorner != this.Ycorner) return false;
			if (temp.CellSize != this.CellSize) return false;
			return true;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}
}
