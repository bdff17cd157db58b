//Stand-in for ArcGIS ArcObjects (ESRI.ArcGIS.GeoAnalyst): only what JALTAVIK/Raster.cs uses.
//ImportFromASCII writes the grid as a folder holding the ASCII grid unchanged, as grid.asc.
using System.IO;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.GeoAnalyst {
	public interface IRasterImportOp {
		void ImportFromASCII(string inFile, IWorkspace workspace, string name, string format, bool isInteger);
	}

	public class RasterConversionOpClass : IRasterImportOp {
		public void ImportFromASCII(string inFile, IWorkspace workspace, string name, string format, bool isInteger) {
			string grid = Path.Combine(((RasterWorkspace) workspace).Folder, name);
			Directory.CreateDirectory(grid);
			File.Copy(inFile, Path.Combine(grid, "grid.asc"));
		}
	}
}
