using Bentley.GeometryNET;
using Xunit;

namespace milavan.BIMDesign.OCL.Tests
{
    public class PublicFunMethodsTests
    {
        [Fact]
        public void CableSagFollowsLineType()
        {
            // The comment's example: a carrier, x = 25, L = 50, equal heights.
            Assert.Equal(0.375, PublicFunMethods.GetCableInfos(25, 50, 7, 7, LineType.Carrier), 9);
            // Feedback (0.7 / 1000) at mid span of 60, plus the straight drop H1 - H2 at x = L.
            Assert.Equal(0.315, PublicFunMethods.GetCableInfos(30, 60, 5, 5, LineType.Feedback), 9);
            Assert.Equal(0.2, PublicFunMethods.GetCableInfos(60, 60, 5.2, 5, LineType.AF), 9);
            // None falls back to the carrier values.
            Assert.Equal(0.375, PublicFunMethods.GetCableInfos(25, 50, 7, 7, LineType.None), 9);
        }

        [Fact]
        public void SegmentsCrossOnlyWithinBothSegments()
        {
            DPoint3d sec = new DPoint3d();
            Assert.True(PublicFunMethods.Intersection_Point(new DPoint3d(0, 0, 0), new DPoint3d(2, 0, 0), new DPoint3d(1, -1, 0), new DPoint3d(1, 1, 0), ref sec, true));
            Assert.Equal(1, sec.X, 9);
            Assert.Equal(0, sec.Y, 9);

            // The lines meet at (3,0,0), beyond the end of the first segment: only isVFocus refuses it.
            DPoint3d miss = new DPoint3d(9, 9, 9);
            Assert.False(PublicFunMethods.Intersection_Point(new DPoint3d(0, 0, 0), new DPoint3d(2, 0, 0), new DPoint3d(3, -1, 0), new DPoint3d(3, 1, 0), ref miss, true));
            Assert.True(PublicFunMethods.Intersection_Point(new DPoint3d(0, 0, 0), new DPoint3d(2, 0, 0), new DPoint3d(3, -1, 0), new DPoint3d(3, 1, 0), ref miss));
            Assert.Equal(3, miss.X, 9);

            // Skew lines 5 apart: nothing is written.
            DPoint3d far = new DPoint3d(9, 9, 9);
            Assert.False(PublicFunMethods.Intersection_Point(new DPoint3d(0, 0, 0), new DPoint3d(2, 0, 0), new DPoint3d(1, -1, 5), new DPoint3d(1, 1, 5), ref far));
            Assert.Equal(9, far.X);
        }
    }
}
