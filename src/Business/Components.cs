// Business components of the Collections Export screens: setups and run activities.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Billing.BillingCommon;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Billing
{
    /// <summary>
    /// A collections export setup: its code and the folder its export files go to.
    /// </summary>
    public class CollectionsExportSetup : ICollectionsExportSetup
    {
        public int CollectionsExportSetupKey { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string ExportFolder { get; set; }

        /// <summary>
        /// Empty strings rather than nulls let Find's Code.Length and Export's ExportFolder.Length
        /// be read without a null check.
        /// </summary>
        public CollectionsExportSetup() { Code = Description = ExportFolder = NullDefault.StringDefault; }

        /// <summary>
        /// The row must have all four columns, or the DataRow indexer throws.
        /// </summary>
        internal static CollectionsExportSetup FromRow(DataRow p_objRow)
        {
            return new CollectionsExportSetup
            {
                CollectionsExportSetupKey = Converter.CastToInt(p_objRow["CollectionsExportSetupKey"]),
                Code = Converter.CastToString(p_objRow["Code"]),
                Description = Converter.CastToString(p_objRow["Description"]),
                ExportFolder = Converter.CastToString(p_objRow["ExportFolder"])
            };
        }

        /// <summary>
        /// The setup with that key or, where the code is given, that code; an empty setup when there is none.
        /// </summary>
        internal static CollectionsExportSetup Find(int p_iKey, string p_sCode)
        {
            // A non-empty code decides the lookup and the key is ignored: Find(7, "A") looks only
            // for code A, while Find(7, "") looks for key 7.
            DataTable l_objRows = p_sCode.Length > 0
                ? Db.Query("SELECT * FROM CollectionsExportSetup WHERE Code = @p0", p_sCode)
                : Db.Query("SELECT * FROM CollectionsExportSetup WHERE CollectionsExportSetupKey = @p0", p_iKey);
            // Only the first match is used; no match gives an empty setup whose key is 0.
            return l_objRows.Rows.Count == 0 ? new CollectionsExportSetup() : FromRow(l_objRows.Rows[0]);
        }
    }

    public class CollectionsExportSetupCollection : List<ICollectionsExportSetup>, ICollectionsExportSetupCollection
    {
        public Result Load()
        {
            // Clearing first makes a repeated Load replace the list instead of appending
            // duplicates.
            Clear();
            foreach (DataRow l_objRow in Db.Query("SELECT * FROM CollectionsExportSetup ORDER BY Code").Rows)
                Add(CollectionsExportSetup.FromRow(l_objRow));
            return Result.Success;
        }
    }

    /// <summary>
    /// One export file of a run and the number of accounts written to it.
    /// </summary>
    public class CollectionsExportActivity : ICollectionsExportActivity
    {
        public int CollectionsExportActKey { get; set; }
        public string FileName { get; set; }
        public int NumberOfRecordsExported { get; set; }
    }

    public class CollectionsExportActivityCollection : ICollectionsExportActivityCollection
    {
        private readonly List<CollectionsExportActivity> m_objActivities = new List<CollectionsExportActivity>();

        /// <summary>
        /// Holds the run key that Load filters on, so it must be set before Load.
        /// </summary>
        public int CollectionsExportRun { get; set; }

        public Result Load()
        {
            m_objActivities.Clear();
            // Ordering by key lists the files in the order Export inserted their rows.
            foreach (DataRow l_objRow in Db.Query("SELECT * FROM CollectionsExportActivity WHERE CollectionsExportRunKey = @p0 " +
                                                  "ORDER BY CollectionsExportActKey", CollectionsExportRun).Rows)
            {
                m_objActivities.Add(new CollectionsExportActivity
                {
                    CollectionsExportActKey = Converter.CastToInt(l_objRow["CollectionsExportActKey"]),
                    FileName = Converter.CastToString(l_objRow["FileName"]),
                    NumberOfRecordsExported = Converter.CastToInt(l_objRow["NumberOfRecordsExported"])
                });
            }
            return Result.Success;
        }

        public Result Clear()
        {
            m_objActivities.Clear();
            return Result.Success;
        }

        /// <summary>
        /// Enumerates the private list, so callers see CollectionsExportActivity items through a
        /// non-generic enumerator.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_objActivities.GetEnumerator(); }
    }
}
