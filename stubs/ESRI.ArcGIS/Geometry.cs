//Stand-in for ArcGIS ArcObjects (ESRI.ArcGIS.Geometry): only what JALTAVIK/Raster.cs uses.
namespace ESRI.ArcGIS.Geometry {
	public interface IPoint {
		/// <summary>
		/// Get-only here; ArcObjects' IPoint also sets these.
		/// </summary>
		double X { get; }
		double Y { get; }
		void PutCoords(double x, double y);
	}

	public class PointClass : IPoint {
		public double X { get; private set; }
		public double Y { get; private set; }

		public void PutCoords(double x, double y) {
			this.X = x;
			this.Y = y;
		}
	}

	public interface IEnvelope {
		IPoint LowerLeft { get; }
		double Width { get; }
	}

	public class UnknownCoordinateSystemClass {
	}
}
