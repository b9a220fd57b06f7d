/*
 * Search applet for collections export runs that builds filter criteria from date and amount edit
 * boxes and opens child lookup applets to fill the run key and export setup code boxes. InitView
 * opens the lookup page, and InitialLoad then hides the select button on the search navigation
 * bar. Each popup works in pairs: an OnClick method calls CallChildApplet with an EventDelegate to
 * its OnClose partner, which reads a GridState from the returned arguments and writes the choice
 * back into an edit box. PerformSearch narrows the base search only when at least one criterion
 * was found.
 */
using System;
using System.ComponentModel;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Billing;

namespace Welririx.Billing
{
	/// <summary>
	/// Lookup Collections Export Run applet.
	/// Allows the user to search for Collections Export Runs.
	/// </summary>
	public class LookupCollectionsExportRunApplet : SearchApplet
	{
		#region Constants

		/// <summary>
		/// Product family passed with every column criterion built in PerformSearch.
		/// </summary>
		private const string	m_PRODUCTFAMILY							= "Billing";
		private const String	m_PAGE									= "LookupCollectionsExportRun.ascx";
        /// <summary>
        /// Full type names handed to CallChildApplet to open the child lookup applets; the run key
        /// one names CollectionsExportRunKeySearchApplet.
        /// </summary>
        private const String    m_COLLECTIONEXPORTSETUPLOOKUPApplet		= "Welririx.Billing.CollectionsExportSetupLookupApplet";
        private const String    m_COLLECTIONEXPORTRUNKEYLOOKUPApplet	= "Welririx.Billing.CollectionsExportRunKeySearchApplet"; 
        /// <summary>
        /// ID fragments used by GetControlValueContaining and SetControlValueContaining to find the
        /// edit boxes.
        /// </summary>
        private const String	m_INITIATEDONEditBox					= "ebInitiatedOnDate";
        private const String    m_INITIATEDTOEditBox                    = "ebInitiatedToDate";
        private const String    m_COLLECTIONSEXPORTRUNKEYEditBox        = "ebCollectionsExportRunKey";
        
		#endregion

		#region Types
		/// <summary>
        /// Enumerated Result Codes
		/// </summary>
		public struct AppletResultCodes
		{
			/// <summary>-		The tree state has not been declared.</summary>
			public const long NOTreeState				= 4L;
			/// <summary>-		
			/// Generic Result Failure value</summary>
			public const long NOTAResultFailure		= 100L;
			/// <summary>-Component is null</summary>
			public static long NULLComponent		= 0L;
			/// <summary>				
			/// Operation Failed</summary>
			public static long FAILEDOperation		= 1L;
			/// <summary>			
			/// GridState return value Null</summary>
			public static long NULLGridState		= 2L;
			/// <summary>						
			/// Specified Control Not Found</summary>
			public static long NOTFOUNDControl		= 3L;
		}
		#endregion

		#region Properties
        
        /// <summary>
		/// Obtain safe virtual path
		/// </summary>
		protected override String PageUrl
		{
			get { return (PagePath + @"/" + m_PAGE); }
		}
		
        #endregion 

		#region Methods
 		protected override Result SetDefaultValues()
		{
			Result lobjResult = Result.Success;

			lobjResult += base.SetDefaultValues ();

			return lobjResult;
		}

        /// <summary>
		/// Ensure state settings are cleared
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
		}
		
        /// <summary>
		/// Call this prior to CallChildApplet to set starting position in tree
		/// </summary>
        public override Result InitView()
		{
			Result lobjResult = Result.Success;
			
			// Opens this applet's page at PageUrl with no preset filter, unlike the run key
			// applet, which can seed a key criterion.
			lobjResult += base.InitView(false, this.PageUrl);
			
			return lobjResult;
		}
		
        /// <summary>
		/// Initial Page loading
		/// </summary>
		protected override Result InitialLoad()
		{
			Result lobjResult = Result.Success;
			
			lobjResult += base.InitialLoad ();

			// The navigation bar is only changed after the base load succeeds, so a failed load is
			// not followed by control lookups.
			if (lobjResult.IsSuccess)
			{
				lobjResult += SetNavigationBarButtons();
			}

			return lobjResult;
		}

		/// <summary>
		/// Handle the popup for Collections Export Run key selection
		/// </summary>
		/// <returns></returns>
		public Result OnClickCollectionsExportRunPopup()
		{
			Result lobjResult = Result.Success;

            // A null here means the run key box was not found, which yields a NOTFOUNDControl
            // failure instead of opening the popup.
            Object lobjCollectionsExportRunKey = this.GetControlValueContaining(m_COLLECTIONSEXPORTRUNKEYEditBox);
            if (lobjCollectionsExportRunKey != null)
			{
				// The box's current value is converted to int and passed as the child applet's
				// argument, with OnCloseCollectionsExportRunPopup as the return handler.
				lobjResult += this.CallChildApplet(m_COLLECTIONEXPORTRUNKEYLOOKUPApplet,new EventDelegate(OnCloseCollectionsExportRunPopup), Converter.CastToInt(lobjCollectionsExportRunKey));
			}
			else
			{
                lobjResult += new Result(this, LookupCollectionsExportRunApplet.AppletResultCodes.NOTFOUNDControl, ResultSeverity.Failure, "Unable to find control in OnClickAssessmentRunPopup().");
			}
			return lobjResult;
		}

		/// <summary>
        /// Handle the popup return for the collections export run.
		/// </summary>
		/// <param name="p_objCollectionsExportRun"></param>
		/// <returns></returns>
		public Result OnCloseCollectionsExportRunPopup(params Object[] p_objCollectionsExportRun)
		{
			Result lobjResult = Result.Success;

			// A null argument array, or one whose length does not exceed NullDefault.IntDefault,
			// writes nothing and returns Success.
			if (p_objCollectionsExportRun != null && p_objCollectionsExportRun.Length > NullDefault.IntDefault)
			{
                // Only the first argument is read; if it is not a GridState, the cast gives null
                // and a failure is reported.
                GridState lobjGridState = p_objCollectionsExportRun[0] as GridState;
				if (lobjGridState != null)
				{
					if (lobjGridState.SelectedRows.Count > NullDefault.IntDefault)
					{
                        // The grid's SelectedKey is written, not a cell value; when no row is
                        // selected, the box keeps its old value.
                        lobjResult += this.SetControlValueContaining(m_COLLECTIONSEXPORTRUNKEYEditBox, lobjGridState.SelectedKey);
					}
				}
				else
				{
                    lobjResult += new Result(this, LookupCollectionsExportRunApplet.AppletResultCodes.NOTFOUNDControl, ResultSeverity.Failure, "Unable to find GridState in OnCloseAssessmentRunPopup().");
				}
			}

			return lobjResult;
		}

		/// <summary>
		/// Handle the popup for Collections Export Setup
		/// </summary>
		/// <returns></returns>
		public Result OnExportSetupCodePopUp()
		{
			Result lobjResult = Result.Success;

			// NullDefault.StringDefault is passed as the argument, so the setup lookup opens with
			// no preset value.
			lobjResult += this.CallChildApplet(m_COLLECTIONEXPORTSETUPLOOKUPApplet, new EventDelegate(OnCloseSetupCode), NullDefault.StringDefault);

			return lobjResult;
		}


		/// <summary>
		/// Handle the popup return for Collections Export Setup code
		/// </summary>
		/// <param name="p_Return"></param>
		/// <returns></returns>
		public Result OnCloseSetupCode(params object[] p_Return)
		{
			Result lobjResult = Result.Success;
			
			if (p_Return != null)
			{
				// Unlike the run key handler, a first argument that is not a GridState is ignored
				// without a failure result.
				if (p_Return.Length > 0 && p_Return[0] is GridState)
				{
					GridState lobjGridState = (GridState)p_Return[0];
					if (lobjGridState.SelectedRows.Count > 0)
					{
						// Only the first selected row is used; its Code cell fills
						// ebExportSetupCode.
						GridState.GridRow lobjRow = lobjGridState.SelectedRows[0];
	                    lobjResult += this.SetControlValueContaining("ebExportSetupCode", Core.Converter.CastToString(lobjRow.Cells.GetByInternalColumnID("Code").Value)); 
					}
				}
				 
				// Set whenever any return array arrives, even when no row was selected.
				base.PerformToWindow = true; 
			}
			
			return lobjResult;
		}

		/// <summary>
		/// Return search results to the calling applet/control.
		/// </summary>
		/// <returns></returns>
		public override Result PerformSearch()
		{
			Result lobjResult = Result.Success ;

			DBOperativeCollection ldboc = new DBOperativeCollection();
			// Becomes true once any criterion is added, choosing between the filtered and plain
			// search below.
			Boolean bDoWhere = NullDefault.BoolDefault;

			Object lobjInitiatedOndate = this.GetControlValueContaining(m_INITIATEDONEditBox);
			if (lobjInitiatedOndate != null)
			{
                // Convert.ToDateTime throws a FormatException on text it cannot parse, and a value
                // equal to NullDefault.DateTimeDefault counts as blank.
                DateTime lPeriodFrom = Convert.ToDateTime(lobjInitiatedOndate);

				if (lPeriodFrom != NullDefault.DateTimeDefault)
				{
					// From and to dates add two criteria on InitiatedDateTime, forming an
					// inclusive range; either bound alone leaves the other side open.
					ldboc.Add( new Core.Data.IDOperativeByCommonID(m_PRODUCTFAMILY, "CollectionsExportRun.InitiatedDateTime", Core.Data.ComparisonOperator.GreaterThanEqual, lPeriodFrom));
					bDoWhere = true;
				}
			}
			
			Object lobjInitiatedTodate = this.GetControlValueContaining(m_INITIATEDTOEditBox);
			if (lobjInitiatedTodate != null)
			{
                DateTime lPeriodTo = Convert.ToDateTime(lobjInitiatedTodate);

				if (lPeriodTo != NullDefault.DateTimeDefault)
				{
					ldboc.Add( new Core.Data.IDOperativeByCommonID(m_PRODUCTFAMILY, "CollectionsExportRun.InitiatedDateTime", Core.Data.ComparisonOperator.LessThanEqual, lPeriodTo));
					bDoWhere = true;
				}
			}
			
			// EditBox1 and EditBox2 give the amount range, tested against the ToAmount column.
			Object lobjAmountFrom = this.GetControlValueContaining("EditBox1");
			if (lobjAmountFrom != null)
			{
                decimal lAmountFrom = Convert.ToDecimal(lobjAmountFrom);

				if (lAmountFrom != NullDefault.DecimalDefault)
				{
					// For example, a From of 100 and a To of 500 add ToAmount >= 100 and ToAmount
					// <= 500.
					ldboc.Add( new Core.Data.IDOperativeByCommonID(m_PRODUCTFAMILY, "CollectionsExportRun.ToAmount", Core.Data.ComparisonOperator.GreaterThanEqual, lAmountFrom));
					bDoWhere = true;
				}
			}
			
			Object lobjAmountTo = this.GetControlValueContaining("EditBox2");
			if (lobjAmountTo != null)
			{
                decimal lAmountTo = Convert.ToDecimal(lobjAmountTo);

				if (lAmountTo != NullDefault.DecimalDefault)
				{
					ldboc.Add( new Core.Data.IDOperativeByCommonID(m_PRODUCTFAMILY, "CollectionsExportRun.ToAmount", Core.Data.ComparisonOperator.LessThanEqual, lAmountTo));
					bDoWhere = true;
				}
			}
			
			// With no criterion added, the base search runs without the operatives built here.
			if (bDoWhere)
			{
				lobjResult += this.PerformSearchAddingWhereOps(ldboc);  
			}
			else
			{
				lobjResult += base.PerformSearch();
			}
					
			return lobjResult;
		}

		private Result SetNavigationBarButtons()
		{
			Result lobjResult = Result.Success;

			NavigationBar lobjNavBar = this.FindControl("SearchDefaultNavBar") as NavigationBar;
			if (lobjNavBar != null) 
			{
				// foreach casts every child control to Button, so the bar is expected to hold only
				// Buttons.
				foreach (Button lobjNavBarControl in lobjNavBar.Controls)
				{
					// The exact ID SearchSelectButton is hidden, leaving the other buttons as they
					// are.
					if (lobjNavBarControl.ID.ToString().Equals("SearchSelectButton")) 
					{
						lobjNavBarControl.Visible = false;
					}
				}
			}
			else
			{
                // A missing SearchDefaultNavBar is reported as a NOTFOUNDControl failure, which
                // InitialLoad passes on in its result.
                lobjResult += new Result(this, LookupCollectionsExportRunApplet.AppletResultCodes.NOTFOUNDControl, ResultSeverity.Failure, "Navigation Bar control [SearchDefaultNavBar] could not be referenced in SetNavigationBarButtons().");
			}
	
			return lobjResult;
		}

		#endregion
	}
}
