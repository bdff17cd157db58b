//Stand-in for ArcGIS ArcObjects (ESRI.ArcGIS.DataSourcesRaster): only what JALTAVIK/Raster.cs uses.
//A workspace is a folder; reading and editing rasters is not done by the stand-in.
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.DataSourcesRaster {
	/// <summary>
	/// Only two members, numbered from zero, while the ArcObjects enumeration holds more pixel
	/// types with other numeric values.
	/// </summary>
	public enum rstPixelType {
		PT_FLOAT,
		PT_DOUBLE
	}

	public class RasterWorkspaceFactoryClass : IWorkspaceFactory {
		/// <summary>
		/// Keeps only the path and checks nothing, unlike ArcObjects, which opens the raster
		/// workspace; hWnd is ignored.
		/// </summary>
		public IWorkspace OpenFromFile(string fileName, int hWnd) {
			return new RasterWorkspace(fileName);
		}
	}

	internal class RasterWorkspace : IWorkspace {
		public readonly string Folder;

		public RasterWorkspace(string folder) {
			this.Folder = folder;
		}
	}

	public interface IRasterWorkspace {
		IRasterDataset OpenRasterDataset(string name);
	}

	public interface IRasterWorkspace2 {
		IRasterDataset CreateRasterDataset(string name, string format, IPoint origin, int columnCount, int rowCount,
			double cellSizeX, double cellSizeY, int numBands, rstPixelType pixelType, object spatialReference, bool permanent);
	}

	public interface IRasterDataset {
	}

	public interface IRasterDataset2 {
		IRaster CreateFullRaster();
		void Copy(string name, IWorkspace workspace);
	}

	public interface IRaster {
		IPixelBlock CreatePixelBlock(IPnt size);
		IRasterCursor CreateCursor();
	}

	public interface IRasterProps {
		IEnvelope Extent { get; }
		int Width { get; }
		int Height { get; }
		object NoDataValue { get; }
	}

	public interface IRasterEdit {
		void Write(IPnt topLeft, IPixelBlock block);
	}

	public interface IRasterBandCollection {
		object Item(int index);
	}

	public interface IRawPixels {
		IPixelBlock CreatePixelBlock(IPnt size);
		void Read(IPnt topLeft, IPixelBlock block);
		void Write(IPnt topLeft, IPixelBlock block);
		object AcquireCache();
		void ReturnCache(object cache);
	}

	public interface IRasterCursor {
		bool Next();
		IPnt TopLeft { get; }
		IPixelBlock PixelBlock { get; }
	}

	public interface IPixelBlock {
		int Width { get; }
		int Height { get; }
		object GetVal(int band, int x, int y);
	}

	public interface IPixelBlock3 {
		object get_PixelDataByRef(int band);
		void set_PixelData(int band, object data);
	}

	public interface IPnt {
		double X { get; }
		double Y { get; }
		void SetCoords(double x, double y);
	}

	public class PntClass : PointClass, IPnt {
		public void SetCoords(double x, double y) {
			this.PutCoords(x, y);
		}
	}

	public class DblPnt : PntClass {
	}
}
