/*
 * Checks that a mast row added and then updated through its table class is what
 * MastAndBracketModel reads back, that a column code with no outdoor mast row is not echoed by
 * that model while the tunnel model keeps it, and that route blocks come back from a raw
 * where-clause.
 */
using System.Linq;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.Model;
using Xunit;

namespace milavan.BIMDesign.OCL.Tests
{
    public class DataTests
    {
        [Fact]
        public void MastRowsUpsertAndUnknownColumnsStayUnmatched()
        {
            using (var sample = new Sample())
            {
                var row = new ocl_mast_bracket { rail_point_code = "S01", column_code = "99", station = "K10+300.000", corresponding_route = "正线1", cx = -3.1 };
                // Column 99 is new to S01, so Add inserts it; the count of 8 read later includes
                // this row.
                Assert.False(row.Exists("S01", "99"));
                row.Add();
                row.cx = -3.4;
                row.is_modified = 1;
                // Update rewrites the same row, so the model built next reads -3.4, not the -3.1
                // first added.
                row.Update();
                var model = new MastAndBracketModel("S01", "99");
                Assert.Equal(-3.4, model.Cx);
                Assert.True(model.Created);
                Assert.Equal(8, new MastAndBracketModel().GetMastAndBracketModel("S01").Count);

                // GetMBInfos and the additional lines rely on this: no row, so the code differs.
                Assert.NotEqual("T301", new MastAndBracketModel("S01", "T301").ColumnCode);
                Assert.Equal("T301", new TunnelMastAndBracketModel("S01", "T301").ColumnCode);

                // The where-clause QuickEnterDatasCommand gives, blocks in running order.
                var blocks = route_block.GetList(new route_block().GetList("route_code = 'R01' "));
                Assert.Equal(new[] { "z", "a", "z" }, blocks.Select(b => b.block_type));
                Assert.Equal(400, blocks[0].block_length);
            }
        }
    }
}
