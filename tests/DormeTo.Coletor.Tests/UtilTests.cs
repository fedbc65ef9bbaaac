/*
 * Checks GetDecimalPlaces, which counts digits once trailing zeros are dropped (1.500 gives 1),
 * and Roundby, which goes to the nearest multiple, with 25 by 10 giving 30.
 */
using DormeTo.Coletor.Helpers;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    public class UtilTests
    {
        [Fact]
        public void DecimalPlacesLeaveTrailingZerosOut()
        {
            Assert.Equal(1, Util.GetDecimalPlaces(1.500m));
            Assert.Equal(0, Util.GetDecimalPlaces(20m));
            Assert.Equal(3, Util.GetDecimalPlaces(-0.125m));
        }

        [Fact]
        public void RoundbyGivesTheNearestMultiple()
        {
            Assert.Equal(12.5m, Util.Roundby(12.34m, 0.5m));
            Assert.Equal(30m, Util.Roundby(25m, 10m));
        }
    }
}
