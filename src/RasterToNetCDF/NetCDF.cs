using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace JALTAVIK {
	//thin wrapper over the netCDF C library (netcdf.dll), reading DRASARIO outputs
	internal static class NetCDF {
		private const string DLL = "netcdf.dll";
		private const int NC_NOERR = 0;

		public enum cmode {
			NC_NOWRITE = 0
		}

		#region library functions
		[DllImport(DLL)]
		public static extern int nc_open(string path, cmode mode, out int ncidp);
		[DllImport(DLL)]
		public static extern int nc_close(int ncid);
		[DllImport(DLL)]
		private static extern IntPtr nc_inq_libvers();
		[DllImport(DLL)]
		private static extern int nc_inq_varid(int ncid, string name, out int varidp);
		[DllImport(DLL)]
		private static extern int nc_inq_varndims(int ncid, int varid, out int ndimsp);
		[DllImport(DLL)]
		private static extern int nc_inq_vardimid(int ncid, int varid, int[] dimidsp);
		[DllImport(DLL)]
		private static extern int nc_inq_dimlen(int ncid, int dimid, out UIntPtr lenp);
		[DllImport(DLL)]
		private static extern int nc_get_var_float(int ncid, int varid, float[] ip);
		[DllImport(DLL)]
		private static extern int nc_get_var_double(int ncid, int varid, double[] ip);
		[DllImport(DLL)]
		private static extern int nc_get_att_float(int ncid, int varid, string name, out float ip);
		[DllImport(DLL)]
		private static extern int nc_inq_attlen(int ncid, int varid, string name, out UIntPtr lenp);
		[DllImport(DLL)]
		private static extern int nc_get_att_text(int ncid, int varid, string name, byte[] ip);
		#endregion

		//true when the netCDF library can be loaded and called
		public static bool CheckDll() {
			try {
				nc_inq_libvers();
				return true;
			} catch {
				return false;
			}
		}

		//reads a (time, y, x) variable into [x, y, t], northernmost row first
		public static float[,,] readVariable3D(int ncid, string name) {
			return readVariable(ncid, name, 3);
		}

		//reads a (y, x) variable into [x, y], northernmost row first
		public static float[,] readVariable2D(int ncid, string name) {
			return TimeSeries.get2dSlice(readVariable(ncid, name, 2), 0);
		}

		//the grid of the coordinate variables x and y (cell centres); null when either is missing
		public static MapInfo getMapInfo(int ncid) {
			double[] x = readCoordinate(ncid, "x");
			double[] y = readCoordinate(ncid, "y");
			if(x == null || y == null || x.Length < 2) {
				return null;
			}
			double cellSize = x[1] - x[0];
			return new MapInfo(x.Min() - cellSize / 2, y.Min() - cellSize / 2, cellSize);
		}

		//one date per value of the variable time, counted in days from the start date of its units
		public static List<Date> getDates(int ncid) {
			int varid = checkedVarid(ncid, "time");
			double[] days = readCoordinate(ncid, "time");

			//units read "days since YYYY-MM-DD", maybe followed by a time of day
			string units = readText(ncid, varid, "units");
			string[] words = units.Split(new char[] { ' ', 'T' }, StringSplitOptions.RemoveEmptyEntries);
			string[] ymd = words[2].Split('-');
			Date start = new Date(Int32.Parse(ymd[0]), Int32.Parse(ymd[1]), Int32.Parse(ymd[2]));

			List<Date> dates = new List<Date>();
			for(int i = 0; i < days.Length; i++) {
				Date date = start;
				for(int d = 0; d < (int) days[i]; d++) {
					date = date.next();
				}
				dates.Add(date);
			}
			return dates;
		}

		#region helpers
		private static float[,,] readVariable(int ncid, string name, int ndims) {
			int varid = checkedVarid(ncid, name);
			int[] lengths = dimensionLengths(ncid, varid);
			if(lengths.Length != ndims) {
				throw new Exception("variable " + name + " has " + lengths.Length + " dimensions, not " + ndims);
			}
			int nt = ndims == 3 ? lengths[0] : 1;
			int ny = lengths[ndims - 2];
			int nx = lengths[ndims - 1];

			float[] values = new float[nt * ny * nx];
			check(nc_get_var_float(ncid, varid, values), name);

			//cells holding _FillValue or missing_value are no data
			foreach(string attribute in new string[] { "_FillValue", "missing_value" }) {
				float fill;
				if(nc_get_att_float(ncid, varid, attribute, out fill) == NC_NOERR) {
					for(int i = 0; i < values.Length; i++) {
						if(values[i] == fill) {
							values[i] = float.NaN;
						}
					}
				}
			}

			//row 0 is the northernmost: flip when y ascends
			double[] y = readCoordinate(ncid, "y");
			bool flip = y != null && y.Length > 1 && y[y.Length - 1] > y[0];

			float[,,] result = new float[nx, ny, nt];
			for(int t = 0; t < nt; t++) {
				for(int j = 0; j < ny; j++) {
					int row = flip ? ny - 1 - j : j;
					for(int i = 0; i < nx; i++) {
						result[i, row, t] = values[(t * ny + j) * nx + i];
					}
				}
			}
			return result;
		}

		//values of a one-dimensional variable; null when it is missing
		private static double[] readCoordinate(int ncid, string name) {
			int varid;
			if(nc_inq_varid(ncid, name, out varid) != NC_NOERR) {
				return null;
			}
			int[] lengths = dimensionLengths(ncid, varid);
			if(lengths.Length != 1) {
				return null;
			}
			double[] values = new double[lengths[0]];
			check(nc_get_var_double(ncid, varid, values), name);
			return values;
		}

		private static int[] dimensionLengths(int ncid, int varid) {
			int ndims;
			check(nc_inq_varndims(ncid, varid, out ndims), "dimensions");
			int[] dimids = new int[ndims];
			check(nc_inq_vardimid(ncid, varid, dimids), "dimensions");
			int[] lengths = new int[ndims];
			for(int i = 0; i < ndims; i++) {
				UIntPtr length;
				check(nc_inq_dimlen(ncid, dimids[i], out length), "dimensions");
				lengths[i] = (int) length.ToUInt64();
			}
			return lengths;
		}

		private static string readText(int ncid, int varid, string attribute) {
			UIntPtr length;
			check(nc_inq_attlen(ncid, varid, attribute, out length), attribute);
			byte[] text = new byte[(int) length.ToUInt64()];
			check(nc_get_att_text(ncid, varid, attribute, text), attribute);
			return Encoding.ASCII.GetString(text).TrimEnd('\0');
		}

		private static int checkedVarid(int ncid, string name) {
			int varid;
			check(nc_inq_varid(ncid, name, out varid), name);
			return varid;
		}

		private static void check(int status, string what) {
			if(status != NC_NOERR) {
				throw new Exception("netCDF error " + status + " reading " + what);
			}
		}
		#endregion
	}
}
