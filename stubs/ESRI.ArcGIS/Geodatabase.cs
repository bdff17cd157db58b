//Stand-in for ArcGIS ArcObjects (ESRI.ArcGIS.Geodatabase): only what JALTAVIK/Raster.cs uses.
namespace ESRI.ArcGIS.Geodatabase {
	public interface IWorkspace {
	}

	public interface IWorkspaceFactory {
		IWorkspace OpenFromFile(string fileName, int hWnd);
	}
}
