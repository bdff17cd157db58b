using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.GeoAnalyst;
using System;
using System.IO;

namespace JALTAVIK {
	class Raster {

		public static IRaster getRaster(string rasterPath, string rasterName) {
			IWorkspaceFactory wf = new RasterWorkspaceFactoryClass();
			IRasterWorkspace rws = (IRasterWorkspace) wf.OpenFromFile(rasterPath, 0);
			IRasterDataset rd = rws.OpenRasterDataset(rasterName);
			IRasterLayer rl = new RasterLayerClass();
			rl.CreateFromDataset(rd);
			return rl.Raster;
		}

		//converts an existing raster to a GeoMap, performing an appropriate cast that converts from
		//ESRI raster handling to a two-dimentional JALTAVIK array
		public static GeoMap toGeoMap(IRaster raster) {
			IRasterProps rp = (IRasterProps) raster;
			IEnvelope extent = rp.Extent;

			double originX = extent.LowerLeft.X;
			double originY = extent.LowerLeft.Y;
			// Only the horizontal size is used, so cells are taken as square. Example: a width of
			// 114800 over 287 columns gives 400.
			double cellSize = extent.Width / rp.Width; 

			float[,] vals;
			vals = toFloatArray(raster);

			MapInfo mapinfo = new MapInfo(originX, originY, cellSize);
			Date noDate = null;
			return new GeoMap(vals, mapinfo, noDate);
		}

		/// <summary>
		/// Fills band 0 so that column x holds 2*x, writes the block at (0,0), then copies the
		/// dataset as "test2" into the same workspace. The fixed folder must already exist.
		/// </summary>
		public static void WriteTestGrid() {

			string testFolder = @"c:\testGridFolder";

			//open a workspace... regular READONLY for arcview
			IWorkspaceFactory rfc = new RasterWorkspaceFactoryClass();
			IRasterWorkspace2 workspace = (IRasterWorkspace2) rfc.OpenFromFile(testFolder, 0);

			//establish a default upper left corner of the output grid for witing
			IPoint UpperLeft = new PointClass();
			UpperLeft.PutCoords(17.17, 34.34);

			//now we can create the output
			int nbands = 10;
			int nHeight = 10;
			double offset = 400;

			IRasterDataset2 outgrid = (IRasterDataset2)
				workspace.CreateRasterDataset("test", "GRID", UpperLeft,
					nHeight, nbands, offset,
					offset, 1,
					rstPixelType.PT_FLOAT, null, false);
			IRaster raster;
			raster = outgrid.CreateFullRaster();

			//PIXEL BLOCK
			//Pixel block to hold the data grid.  Pixel blocks will write out all bands - without
			//respect to what will fit into the pixel block.  If the block is too small, errors will
			//occur.  The block can be an adequate width or height (partial row widths), but must
			//be height x width (depth=1).  If the block is too large, the data will not be seen at all.
			//I recommend creating a PixelBlock with the same dimensions as the raster

			//get the IRasterProps from the IRaster interface
			IRasterProps RasterProps;
			RasterProps = (IRasterProps) raster;

			double val = 0.0;
			int x = 0, y = 0;

			//create a POINT to tell the pixel block what to write and from where to write it.
			//e.g. (0,0) means write the upper right pixel

			//POINT - like POINT in Win32 graphics.
			IPnt pnt2 = new PntClass();
			pnt2.SetCoords(x, y);

			//make the new pixel block - remember this is a SET for the data to be written.  So 
			//the height and width of this pixel block should be the size of the area to be written
			//NOT including what the pixel block contained before.  
			//NOTE: IPixelBlock3, not IPixelBlock
			IPixelBlock3 outpixelBlock = (IPixelBlock3) raster.CreatePixelBlock(pnt2);

			//this is where to begin the top corner of the output
			IPnt pnt = new PntClass();
			pnt.SetCoords(0, 0);

			//this is the array with data
			float[, ] tempData;

			//geometry
			int nrows = nHeight;

			//create some data
			for(y = 0;y < nHeight;y++) {
				for(x = 0;x < nrows;x++) {
					val = x * 2;
					tempData = (float[, ]) outpixelBlock.get_PixelDataByRef(0);
					tempData[x, y] = (int) val;
				}
			}

			//write the pixel block to the raster... two objections here about this process
			//1. raster.Write works with only IPixelBlocks NOT 2
			//2. I want to be able to extract a sub block to look at via GetVal

			//just write it out
			IRasterEdit rEdit;
			rEdit = (IRasterEdit) raster;
			rEdit.Write(pnt2, (IPixelBlock) outpixelBlock);

			//finally copy the raster to the corner of the pile to look at.
			outgrid.Copy("test2", (IWorkspace) workspace);
		}


		/// <summary>
		/// Removes the info folder and log for the whole directory, plus this grid's folder and
		/// .aux, before creating the grid under the same name.
		/// </summary>
		public static IRasterDataset createFileRasterDataset(string directoryName, string fileName) {
			if(Directory.Exists(directoryName + "\\info")) {
				Directory.Delete(directoryName + "\\info", true);
			}
			if(Directory.Exists(directoryName + "\\" + fileName)) {
				Directory.Delete(directoryName + "\\" + fileName, true);
			}
			if(File.Exists(directoryName + "\\log")) {
				File.Delete(directoryName + "\\log");
			}
			if(File.Exists(directoryName + "\\" + fileName + ".aux")) {
				File.Delete(directoryName + "\\" + fileName + ".aux");
			}

			IRasterDataset outRasterDataset = null;
			IPoint UpperLeft = new PointClass();
			UpperLeft.PutCoords(0, 0);//set it at 0,0 as this is simply an example
			IRasterWorkspace2 outRasterWorkspace = null;
			//this helper function merely returns an IRasterWorkspace2 from a given directory string
			outRasterWorkspace = createRasterWorkspace(directoryName);

			// 200 columns by 100 rows, cell size 1, one band of double pixels, kept as a permanent
			// dataset.
			outRasterDataset =
				outRasterWorkspace.CreateRasterDataset(fileName, "GRID", UpperLeft, 200, 100,
					1, 1, 1, rstPixelType.PT_DOUBLE, new UnknownCoordinateSystemClass(), true);

			//make the raster processable
			IRawPixels outRawPixels = null;
			IPixelBlock3 outPixelBlock = null;
			IPnt startCell = null;
			IPnt blockSize = null;

			IRasterBandCollection rasterBands = (IRasterBandCollection) outRasterDataset;

			//returns 0 based collection of bands - band zero is the first band. IRaster works similarly
			outRawPixels = (IRawPixels) rasterBands.Item(0);
			IRasterProps rasterProps = (IRasterProps) outRawPixels;	//done to get the width and height
			startCell = new DblPnt();
			startCell.SetCoords(0, 0);
			blockSize = new DblPnt();
			blockSize.SetCoords(rasterProps.Width, rasterProps.Height);

			outPixelBlock = (IPixelBlock3) outRawPixels.CreatePixelBlock(blockSize);
			// Reading into the block first gives band 0 an array of the right type and shape to
			// fill.
			outRawPixels.Read(startCell, (IPixelBlock) outPixelBlock);

			System.Array pixels;
			pixels = (System.Array) outPixelBlock.get_PixelDataByRef(0);

			for(int x = 0;x < rasterProps.Width;x++) {
				for(int y = 0;y < rasterProps.Height;y++) {
					// (x * y) % 255, so values run 0 to 254. Example: x = 20, y = 13 gives 260 %
					// 255 = 5.
					pixels.SetValue(Convert.ToByte((x * y % 255)), x, y);
				}
			}
			//if you desired 3 bands... you would repeat this to create three different data arrays, bands start at zero

			//this is no longer an IPixelBlock3, but the appropriate CLR array with the data inserted
			outPixelBlock.set_PixelData(0, pixels);

			//write it out... first an obligatory flush
			object cache;
			// The cache is acquired before the write and returned after it, bracketing the write.
			cache = outRawPixels.AcquireCache();
			outRawPixels.Write(startCell, (IPixelBlock) outPixelBlock);
			outRawPixels.ReturnCache(cache);

			return outRasterDataset;
		}

		//returns a rasterworkspace2, where rasterworkspace2 handles outputs of raster files
		public static IRasterWorkspace2 createRasterWorkspace(string pathName) {
			IWorkspaceFactory workspaceFactory = new RasterWorkspaceFactoryClass();
			return workspaceFactory.OpenFromFile(pathName, 0) as IRasterWorkspace2;
		}


		/// <summary>
		/// Writes the map as a temporary ASCII grid, imports it as a GRID named outName, deletes
		/// the temporary file, then writes a fixed projection file. Throws if the folder does not
		/// exist.
		/// </summary>
		public static void FromGeoMap(GeoMap map, string outFolder, string outName) {
			//confirm existance of dir
			if(!System.IO.Directory.Exists(outFolder)) {
				throw new Exception("output folder does not exist");
			}

			//write ascii to temp file in given directory
			string outPath = outFolder + @"\temp.asc";
			int len = 0;
			//name variation to insure we can make the file
			while(System.IO.File.Exists(outPath)) {
				outPath = outFolder + @"\temp" + len++ + ".asc";
			}

			//remove existing folder, if necessary
			if(System.IO.Directory.Exists(outFolder + @"\info")) {
				System.IO.Directory.Delete(outFolder + @"\info", true);
			}
			if(System.IO.Directory.Exists(outFolder + @"\" + outName)) {
				System.IO.Directory.Delete(outFolder + @"\" + outName, true);
			}
			if(System.IO.File.Exists(outFolder + @"\log")) {
				System.IO.File.Delete(outFolder + @"\log");
			}
			if(System.IO.File.Exists(outFolder + @"\" + outName + ".aux")) {
				System.IO.File.Delete(outFolder + @"\" + outName + ".aux");
			}

			map.ToFileASCII(outPath);


			//convert to grid
			IRasterImportOp ra = (IRasterImportOp) new RasterConversionOpClass();
			IWorkspaceFactory rfc = new RasterWorkspaceFactoryClass();
			IWorkspace outWS = rfc.OpenFromFile(outFolder, 0);
			ra.ImportFromASCII(outPath, outWS, outName, "GRID", false);

			//cleanup: delete temporary ascii file
			System.IO.File.Delete(outPath);

			//write prj file
			string prjPath = outFolder + @"\" + outName + @"\prj.adf";
			System.IO.StreamWriter writer = System.IO.File.CreateText(prjPath);
			writer.WriteLine("Projection    UTM");
			writer.WriteLine("Zone          17");
			writer.WriteLine("Datum         NAD83");
			writer.WriteLine("Spheroid      GRS80");
			writer.WriteLine("Units         METERS");
			writer.WriteLine("Zunits        NO");
			writer.WriteLine("Parameters    ");
			writer.Flush();
			writer.Close();

		}

		//converts any raster to a 2d floating point array, discarding ESRI raster handling in the process
		public static float[,] toFloatArray(IRaster raster) {
			//get a cursor over the raster and use it to initialize our output matrix
			IRasterCursor rc = raster.CreateCursor();
			// The first pass only walks to the last block. That block's top-left plus its size
			// gives the full extent, e.g. top-left (256, 384) with a block of 31 x 21 gives 287 x
			// 405.
			while(rc.Next()) {
			}
			int xNum = (int) (rc.TopLeft.X + rc.PixelBlock.Width);
			int yNum = (int) (rc.TopLeft.Y + rc.PixelBlock.Height);
			float[,] outData = new float[xNum, yNum];

			//initialize out cell value to nan, in case we aren't able to read a cell value or translate it properly
			float outcell;
			IRasterProps rp = (IRasterProps) raster;
			float noData;
			// If the nodata value cannot be parsed as a float, only genuine NaN cells end up as
			// NaN.
			if(!float.TryParse(rp.NoDataValue.ToString(), out noData)) {
				noData = float.NaN;
			}
			// A fresh cursor is needed because the first one is exhausted. It already sits on the
			// first block, hence do-while.
			rc = raster.CreateCursor();
			do {
				IPixelBlock pb = rc.PixelBlock;
				IPnt topLeft = rc.TopLeft;
				for(int r = 0;r < pb.Height;r++) {
					for(int c = 0;c < pb.Width;c++) {
						object val = pb.GetVal(0, c, r);
						if(val == null) {
							outcell = float.NaN;
						} else {
							// Going through ToString and parsing accepts any numeric pixel type.
							// Anything that won't parse becomes NaN.
							if(!float.TryParse(val.ToString(), out outcell)) {
								outcell = float.NaN;
							} else if(!float.IsNaN(noData) && outcell == noData) {
								outcell = float.NaN;
							}
						}
						// The array is indexed [column, row], i.e. x then y, offset by the block's
						// position.
						outData[(int)(c + topLeft.X), (int)(r + topLeft.Y)] = outcell;
					}
				}
			} while(rc.Next());

			return outData;
		}

	}
}
