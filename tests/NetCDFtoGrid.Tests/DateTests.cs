using System;
using System.Threading.Tasks;
using JALTAVIK;
using Xunit;

namespace NetCDFtoGrid.Tests {
	public class DateTests {
		[Fact]
		public void AMonthOutsideTheYearIsNoDateAndAMonthIsNoDistanceFromADay() {
			Assert.Null(Date.fromFileName("2000_13.asc"));

			//a month steps by whole months and never meets a day
			Task<int> distance = Task.Run(() => new Date(2000, 1).distance(new Date(2000, 1, 1)));
			// distance throws ArgumentException for mixed date types, and Wait rethrows it inside
			// an AggregateException.
			Assert.ThrowsAny<Exception>(() => distance.Wait(10000));
		}
	}
}
