using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search;
using System;

namespace Welririx.Billing
{
	/// <summary>
	/// Collections Export Setup lookup applet that allows users to choose a
	/// Collections Export Setup (columns Code and CollectionsExportSetupKey).
	/// </summary>
	public class CollectionsExportSetupLookupApplet : SearchApplet
	{
		#region Fields

		private const String m_COLLECTIONSEXPORTSETUPLOOKUPPage = "CollectionsExportSetupLookup.ascx";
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
				return PagePath + "/" + m_COLLECTIONSEXPORTSETUPLOOKUPPage;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Call this prior to CallChildApplet: narrows the setups to the code given, when there is one.
		/// </summary>
		public Result InitView(String p_sCode)
		{
			Result lobjResult = Result.Success;
			DBOperativeCollection lDboc = new DBOperativeCollection();

			if (Converter.CastToString(p_sCode).Trim().Length > 0)
			{
				lDboc.Add(new Core.Data.IDOperativeByCommonID(m_PRODUCTFAMILY,
					"CollectionsExportSetup.Code", Core.Data.ComparisonOperator.Equals, p_sCode.Trim()));
			}

			lobjResult += base.InitView(true, true, this.PageUrl, lDboc);

			return lobjResult;
		}

		#endregion Methods
	}
}
