//Stand-in for ArcGIS ArcObjects (ESRI.ArcGIS.Carto): only what JALTAVIK/Raster.cs uses.
using System;
using ESRI.ArcGIS.DataSourcesRaster;

namespace ESRI.ArcGIS.Carto {
	public interface IRasterLayer {
		IRaster Raster { get; }
		void CreateFromDataset(IRasterDataset dataset);
	}

	/// <summary>
	/// Both members throw here; ArcObjects creates and returns the layer's raster.
	/// </summary>
	public class RasterLayerClass : IRasterLayer {
		public IRaster Raster {
			get { throw new NotSupportedException("the ArcGIS stand-in does not read rasters"); }
		}

		public void CreateFromDataset(IRasterDataset dataset) {
			throw new NotSupportedException("the ArcGIS stand-in does not read rasters");
		}
	}
}
