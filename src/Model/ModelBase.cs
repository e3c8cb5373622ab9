using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using milavan.BIMDesign.DB;

namespace milavan.BIMDesign.Model
{
    /// <summary>
    /// Base of the models that read one table per site (rail point): each row becomes one model,
    /// its columns copied to the properties of the same name (column_code = ColumnCode).
    /// </summary>
    public abstract class ModelBase
    {
        internal abstract string Table { get; }
        internal virtual string SiteColumn => "rail_point_code";

        protected ModelBase() { }

        /// <summary>Loads the site's row whose keyColumn is code; with none, every property keeps its default (ColumnCode null).</summary>
        protected ModelBase(string site, string code, string keyColumn = "column_code")
        {
            var rows = DbHelper.Query(string.Format("SELECT * FROM {0} WHERE {1} = @p0 AND {2} = @p1", Table, SiteColumn, keyColumn), site, code).Rows;
            if (rows.Count > 0)
                Fill(rows[0]);
        }

        internal virtual void Fill(DataRow row) => DbHelper.Fill(this, row);

        /// <summary>The site's rows, in the order they were added, as models of this one's type.</summary>
        public IEnumerable<ModelBase> GetModelBases(string site) =>
            DbHelper.Query(string.Format("SELECT * FROM {0} WHERE {1} = @p0 ORDER BY rowid", Table, SiteColumn), site).Rows.Cast<DataRow>()
                .Select(r => { var m = (ModelBase)Activator.CreateInstance(GetType()); m.Fill(r); return m; }).ToList();

        internal List<T> GetList<T>(string site) where T : ModelBase => GetModelBases(site).Cast<T>().ToList();
    }
}
