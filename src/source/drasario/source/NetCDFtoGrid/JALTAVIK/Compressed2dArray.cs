/*
 * Stores a 2D float grid by keeping, for each x column, only the span of y from its first to its
 * last non-NaN value. GetValue and GetArray return NaN for anything outside that span, so reads
 * give the same values as the original array.
 */
using System;

namespace JALTAVIK {
	class Compressed2dArray{
		#region properties
		private int xSize, ySize;	//one-based xy extents of logical array
		private int[] offsets;
		private float[][] data;

		#endregion

		#region constructors
		public Compressed2dArray(float[,] array2d) {
			this.xSize = array2d.GetLength(0);
			this.ySize = array2d.GetLength(1);
			this.data = new float[xSize][];
			this.offsets = new int[xSize];

			// Example: column [NaN, 3, NaN, 5, NaN] gives first 1, last 3, offsets 1 and data [3,
			// NaN, 5]. NaNs inside the span are kept. An all-NaN column gets an empty array, and
			// its offset stays 0.
			for(int x = 0;x < xSize;x++) {
				int first = -1;
				int last = -1;
				for(int y = 0;y < ySize;y++) {
					if(!float.IsNaN(array2d[x, y])) {
						if(first == -1) {
							first = y;
						}
						last = y;
					}
				}
				if(last == -1) {
					this.data[x] = new float[0];
				} else {
					this.offsets[x] = first;
					this.data[x] = new float[last - first + 1];
					for(int i = 0;i < this.data[x].Length;i++) {
						this.data[x][i] = array2d[x, i + first];
					}
				}
			}
		}

		#endregion

		#region methods
		public float GetValue(int x, int y) {
			if(x < 0 || y < 0 || x >= this.xSize || y >= this.ySize) {
				throw new ArgumentOutOfRangeException("array index invalid: " + x + ", " + y);
			}
			if(data[x].Length == 0) {
				return float.NaN;
			}
			
			// Shifts y into the stored span. For the column above, y 3 becomes 2 and returns 5,
			// while y 0 becomes -1 and returns NaN.
			y -= this.offsets[x];
			if(y >= 0 && y < data[x].Length) {
				return this.data[x][y];
			}
			return float.NaN;
		}
		public int GetLength(int dimension) {
			if(dimension == 0) {
				return this.xSize;
			} else if(dimension == 1) {
				return this.ySize;
			}
			throw new ArgumentOutOfRangeException(dimension + " is an invalid dimension number");
		}
		public float[,] GetArray() {
			float[,] output = new float[this.GetLength(0), this.GetLength(1)];

			for(int y = 0;y < this.GetLength(1);y++) {
				for(int x = 0;x < this.GetLength(0);x++) {
					output[x, y] = this.GetValue(x,y);
				}
			}
			return output;
		}
		#endregion

	}
}
