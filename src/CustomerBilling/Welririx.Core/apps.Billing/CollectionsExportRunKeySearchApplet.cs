using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Search;
using System;
using Welririx.Billing;

namespace Welririx.Billing
{
	/// <summary>
	/// Collections Export Run key lookup applet that allows users to search for 
	/// Collections Export Runs.
	/// </summary>
	public class CollectionsExportRunKeySearchApplet : SearchApplet
	{		
		#region Fields
		
		private const String m_COLLECTIONSEXPORTRUNKEYSEARCHPage = "CollectionsExportRunKeySearch.ascx";
		private const String m_PRODUCTFAMILY = "Billing";

		#endregion Fields
			
		#region Properties


		/// <summary>
		/// Safe way to get the actual virtual path from a folder perspective.
		/// </summary>
		protected override String PageUrl
		{
			get 
			{
                // The result is PagePath plus "/CollectionsExportRunKeySearch.ascx". Renaming the
                // .ascx file means changing the constant too.
                return PagePath + "/" + m_COLLECTIONSEXPORTRUNKEYSEARCHPage;
			}
		}

		#endregion Properties
		
		#region Methods

		/// <summary>
		/// Clean up any session state settings first.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
		}


		/// <summary>
        /// Call this prior to CallChildApplet to set starting position in tree
		/// </summary>
        public Result InitView(int p_iCollectionsExportRunKey)
		{
			Result lobjResult = Result.Success;
			
            // Only a key above NullDefault.IntDefault counts as a real key. Any other value opens
            // the view with no key filter.
            if (p_iCollectionsExportRunKey > NullDefault.IntDefault)
			{
				DBOperativeCollection lDboc = new DBOperativeCollection();

				// The initial view is narrowed to the single run whose key equals the one passed
				// in.
				lDboc.Add(new Core.Data.IDOperativeByCommonID(m_PRODUCTFAMILY,
                    "CollectionsExportRun.CollectionsExportRunKey",
					Core.Data.ComparisonOperator.Equals, p_iCollectionsExportRunKey));

				lobjResult += base.InitView(true, true,   this.PageUrl, lDboc);
 			}
 			else
 			{
				lobjResult += base.InitView(true, true,   this.PageUrl);
 			}
			
			return lobjResult;
		}
		
		/// <summary>
		/// Initial Page loading
		/// </summary>
		protected override Result InitialLoad()
		{
			Result lobjResult = Result.Success;
			
			lobjResult += base.InitialLoad ();
			
			return lobjResult;
		}

		/// <summary>
		/// Do a search based upon the parameters specified.
		/// </summary>
		/// <returns></returns>
		public override Result PerformSearch()
		{
			Result lobjResult = Result.Success ;
			// The only criterion added here is a non-null run key, so every run that has a key is
			// returned. No user-entered field is read.
			DBOperativeCollection ldboc = new DBOperativeCollection();
			
			// Identify all search criteria first...
            ldboc.Add(new Core.Data.IDOperativeByCommonID(m_PRODUCTFAMILY, "CollectionsExportRun.CollectionsExportRunKey", Core.Data.ComparisonOperator.IsNotNull, 1));

			lobjResult += base.PerformSearch(ldboc,false);
			
			return lobjResult;
		}

		#endregion Methods
	}
}
