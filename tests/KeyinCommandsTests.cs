using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace milavan.BIMDesign.OCL.Tests
{
    public class KeyinCommandsTests
    {
        [Fact]
        public void TestKeyinReachesItsMethodThroughTheTable()
        {
            using (var sample = new Sample())
            {
                sample.Keyin("EBDOCLCmd TestKeyin");
                Assert.Contains(sample.Messages, m => m.Contains("milavanBIMDesignOHL TestKeyin"));
            }
        }

        [Fact]
        public void SectionModelsPlacesEveryMastTurnedToItsTrack()
        {
            using (var sample = new Sample())
            {
                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                var elements = sample.Elements();
                // Masts 1-7 of 正线1 (left) and 2-6 of 正线2 (right): base, mast, cantilever, anchors at 1, 7, 2, 6.
                Assert.Equal(25, elements.Count);
                var wb3 = elements.Single(e => Sample.Property(e, "ID") == "WB-3");
                Assert.Equal("K10+100.000", Sample.Property(wb3, "Station"));
                var origin = ((string)wb3.Attribute("Origin")).Split(' ').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                // 3.1 left of the track at x = 100, the cantilever 0.135 towards the track, 6.7 above the mast base.
                Assert.Equal(100, origin[0], 3);
                Assert.Equal(3.1 - 0.135, origin[1], 3);
                Assert.Equal(99.95 + 6.7, origin[2], 3);

                // Running it again replaces the site's masts instead of doubling them.
                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                Assert.Equal(25, sample.Elements().Count);
            }
        }
    }
}
