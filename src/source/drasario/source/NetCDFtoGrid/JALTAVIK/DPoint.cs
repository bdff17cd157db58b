/*
 * A fixed 2D point of doubles. limitLower and limitUpper clamp each axis on its own and return a
 * new point, leaving this one unchanged.
 */
namespace JALTAVIK {
	public class DPoint {
		#region properties
		private double x;
		private double y;
		#endregion

		#region constructors
		public DPoint(double x, double y) {
			this.x = x;
			this.y = y;
		}
		#endregion

		#region methods
		//limits coordinates to no less than the coordinates provided
		public DPoint limitLower(double minX, double minY) {
			// Example: (-3, 5).limitLower(0, 0) gives (0, 5), because only x was below its
			// minimum.
			double resultX, resultY;
			if(x < minX) {
				resultX = minX;
			} else {
				resultX = x;
			}

			if(y < minY) {
				resultY = minY;
			} else {
				resultY = y;
			}

			return new DPoint(resultX, resultY);
		}

		//limits coordinates to no greater than the coordinates provided
		public DPoint limitUpper(double maxX, double maxY) {
			double resultX, resultY;
			if(x > maxX) {
				resultX = maxX;
			} else {
				resultX = x;
			}

			if(y > maxY) {
				resultY = maxY;
			} else {
				resultY = y;
			}

			return new DPoint(resultX, resultY);
		}
		#endregion
		#region accessors
		public double X {
			get {
				return x;
			}
		}

		public double Y {
			get {
				return y;
			}
		}
		#endregion

	}
}
