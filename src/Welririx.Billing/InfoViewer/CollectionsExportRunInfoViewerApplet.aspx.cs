namespace Welririx.Billing
{
    #region Using Directives
    using System;
    using System.Text;

    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Events;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Core.BatchProcessing;
    using Welririx.Core.Data;
    using Welririx.Core.Data.Paging;
    using Welririx.Core.ServerApplication;

    using Welririx.Billing.BillingCommon;
    #endregion Using Directives

    /// <summary>
    ///		Summary description for CollectionsExportRunInfoViewer.
    /// </summary>
    public class CollectionsExportRunInfoViewer : Welririx.UI.Web.Controls.InfoViewerPage
	{
		#region Page Event Handlers

		/// <AMWCommentHeader>
		///	<Description>
		///		Load init
		///	</Description>
		/// </AMWCommentHeader>
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion Page Event Handlers
	}

	/// <summary>
	/// This is an Applet class, it contains the methods that are specific to the InfoViewer summary page
	/// </summary>
	public class CollectionsExportRunInfoViewerApplet : Welririx.UI.Web.InfoViewerApplet
	{
		#region Pubilc Properties
		private const string _SortAsc = " ORDER BY {0} ASC";
        private const string _SortDesc = " ORDER BY {0} DESC ";

        private ICollectionsExportRun _run;

        /// <AMWCommentHeader>
        ///		<Description>
        ///		Gets Collections Export Run
        ///		</Description>
        /// </AMWCommentHeader>
        public ICollectionsExportRun CollectionsExportRun
        {
            get
            {
                // The run is fetched from CompList on first access and cached in _run. Later calls
                // return that reference and never look the list up again, even after
                // LoadCollectionsExportRunDetails sets a new key on the component held under
                // _collectionsExportRun.
                if (_run == null)
                {
                    _run = this.CompList.GetById<ICollectionsExportRun>(_collectionsExportRun);
                }

                return _run;
            }
        }     
		#endregion Pubilc Properties

        #region Protected Constants
        protected override string PageUrl
        {
            get
            {
                // The page that InitView opens in the new window.
                return PagePath + "/CollectionsExportRunInfoViewer.aspx";
            }
        }
        #endregion Protected Constants

        #region Protected Methods
        /// <AMWCommentHeader>
        ///	<Description>
        ///		Creation of components in the component list
        ///	</Description>
        ///	<Inputs>		
        ///		None.
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;

            // The base defaults run first, and the components are added only if that succeeded.
            res += base.SetDefaultValues();

            if (res.IsSuccess)
            {
                //adding all components to the component list      
                ICollectionsExportActivityCollection collectionsExportActivities =
                    base.NewComponent<ICollectionsExportActivityCollection>(CurrentUser);

                if (collectionsExportActivities != null)
                {
                    // Nothing is reported here when NewComponent returns null. The later GetByID
                    // lookups check for null and add NULLComponent instead. The same holds for the
                    // run component below.
                    CompList.Add(collectionsExportActivities, _collectionsExportActivities);
                }

                ICollectionsExportRun collectionsExportRun =
                    base.NewComponent<ICollectionsExportRun>(CurrentUser);

                if (collectionsExportRun != null)
                {
                    CompList.Add(collectionsExportRun, _collectionsExportRun);
                }
            }

            return res;
        }

        protected override void CleanUpStateSettings()
        {
            // Drops the remembered tab, so DisplaySelectedCollectionsExportRunInformation finds
            // none saved after cleanup.
            ClearStateValue(_SVCURRENTTAB);

            base.CleanUpStateSettings();
        }
        #endregion Protected Methods

        #region Public Methods

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Initialize the infoviewer with the specified parameters
        ///	</Description>
        ///	<Inputs>
        ///		p_iCollectionsExportRunKey - CollectionsExportRun key value
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        public Result InitView(int p_iCollectionsExportRunKey)
        {
            Result res = Result.Success;

            //first call the base method InitInfoViewer to initialize the info viewer
            res += base.InitInfoViewer(p_iCollectionsExportRunKey,
                                       _collectionsExportActivities);

            // InitInfoViewer gets the run key and the name of the activities component. The key
            // checks below run only if it succeeded.
            if (res.IsSuccess)
            {
                ICollectionsExportActivityCollection collectionsExportActivities =
                    base.CompList.GetByID (_collectionsExportActivities) as ICollectionsExportActivityCollection;

                if (collectionsExportActivities != null)
                {
                    // Only keys greater than NullDefault.IntDefault are accepted. Anything else
                    // adds INVALIDCOLLECTIONSEXPORTRUNKey and no window opens.
                    if (p_iCollectionsExportRunKey > NullDefault.IntDefault)
                    {
                        if (res.IsSuccess)
                        {
                            // The run key is stored on the activities collection before the window
                            // opens. InitialLoad later reads it back from there to load both the
                            // activities and the run.
                            collectionsExportActivities.CollectionsExportRun = p_iCollectionsExportRunKey ;

                            //open the info viewer page
                            res += base.OpenWindow(PageUrl, _iWIDTH, _iHEIGHT);
                        }
                    }
                    else
                    {
                        res += new Result(this, AppletResultCodes.INVALIDCOLLECTIONSEXPORTRUNKey,
                                          ResultSeverity.Severe,
                                          "Not a valid CollectionsExport Run Key in InitView().");
                    }
                }
                else
                {
                    res += new Result(this,
                                      AppletResultCodes.NULLComponent,
                                      ResultSeverity.Severe,
                                      "CollectionsExport Run component is null in InitView().");
                }
            }

            return res;
        }
        #endregion Public Methods

        #region Protected Virtual Methods

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Load all data controls here to initially populate the Collections Export run info screen.
        ///	</Description>
        ///	<Inputs>		
        ///		None.
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        protected override Result InitialLoad()
        {
            Result res = Result.Success;
            
            //reset all
            res += base.InitialLoad();
            if (res.IsSuccess)
            {
                ICollectionsExportActivityCollection collectionsExportActivities =
                    base.CompList.GetByID (_collectionsExportActivities) as ICollectionsExportActivityCollection;
                if (collectionsExportActivities != null)
                {
                    res += collectionsExportActivities.Load();

                    if (res.IsSuccess)
                    {
                        // The run is loaded with the key held by the activities collection, and
                        // only after the activities loaded.
                        res += this.LoadCollectionsExportRunDetails(collectionsExportActivities.CollectionsExportRun);
                    }
                }
                else
                {
                    res += new Result(this,
                                      AppletResultCodes.NULLComponent,
                                      ResultSeverity.Severe,
                                      "CollectionsExport Run Key is null in InitialLoad().");
                }
            }

            return res;
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Retrieve data from the Persistence
        ///	</Description>
        ///	<Inputs>		
        ///		p_objCollectionsExportActivityKey - CollectionsExportRun key value
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        public override Result InfoNextButtonClicked(object p_objCollectionsExportActivityKey, 
                                                     bool p_bWindowClosed)
        {
            Result res = Result.Success;

            // basic checks - not null    
            if (p_objCollectionsExportActivityKey != null)
            {
                // A null key skips the base navigation and fails with
                // INVALIDCOLLECTIONSEXPORTRUNKey.
                res += base.InfoNextButtonClicked(p_objCollectionsExportActivityKey, p_bWindowClosed);
            }
            else
            {
                res += new Result(this,
                                  AppletResultCodes.INVALIDCOLLECTIONSEXPORTRUNKey,
                                  ResultSeverity.Severe,
                                  "Not a valid CollectionsExport Run Key in InfoNextButtonClicked().");
            }

            // A key that converts to an empty string stops here with only the base result. Nothing
            // is reloaded and PerformToWindow is not set.
            if (res.IsSuccess && Converter.CastToString(p_objCollectionsExportActivityKey) != String.Empty)
            {
                ICollectionsExportActivityCollection collectionsExportActivityCollection =
                    base.CompList.GetByID(_collectionsExportActivities) as ICollectionsExportActivityCollection;

                if (collectionsExportActivityCollection != null)
                {
                    // Clear comes before the new key and Load, so the collection is emptied of the
                    // previous run's activities before the next run's are loaded.
                    res += collectionsExportActivityCollection.Clear ();

                    if (res.IsSuccess)
                    {
                        collectionsExportActivityCollection.CollectionsExportRun = Converter.CastToInt(p_objCollectionsExportActivityKey);
                        res += collectionsExportActivityCollection.Load();

                        if (res.IsSuccess)
                        {
                            // Load the Collections Export run details
                            res += this.LoadCollectionsExportRunDetails(Converter.CastToInt(p_objCollectionsExportActivityKey));
                        }
                        else
                        {
                            // The failed Load keeps its own result and this FAILEDLoad result is
                            // added on top.
                            res += new Result(this,
                                              AppletResultCodes.FAILEDLoad,
                                              ResultSeverity.Severe,
                                              "Failure in loading CollectionExportActivity object in InfoNextButtonClicked().");
                        }
                    }
                }
                else
                {
                    res += new Result(this,
                                      AppletResultCodes.NULLComponent,
                                      ResultSeverity.Severe,
                                      "Null CollectionsExport Activity object in InfoNextButtonClicked().");
                }

                // Display the relevant information in the screen after loading the data 
                if (res.IsSuccess)
                {
                    // Redraws whichever tab was last saved under _SVCURRENTTAB, so the user stays
                    // on the same tab while moving between runs.
                    res += this.DisplaySelectedCollectionsExportRunInformation();
                }

                // Set whenever a non-empty key was given, even if loading or rendering failed
                // above.
                base.PerformToWindow = true;
            }

               return res;
        }

  
        /// <AMWCommentHeader>
        ///	<Description>
        ///		Retrieve data from the Persistence
        ///	</Description>
        ///	<Inputs>		
        ///		p_objCollectionsExportActivityKey - CollectionsExportRun key value
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        public override Result InfoPreviousButtonClicked(object p_objCollectionsExportActivityKey, 
                                                         bool p_bWindowClosed)
        {
            Result res = Result.Success;

            // basic checks - not null    
            if (p_objCollectionsExportActivityKey != null)
            {
                // A null key skips the base navigation, as in InfoNextButtonClicked.
                res += base.InfoPreviousButtonClicked(p_objCollectionsExportActivityKey, p_bWindowClosed);
            }
            else
            {
                res += new Result(this,
                                  AppletResultCodes.INVALIDCOLLECTIONSEXPORTRUNKey,
                                  ResultSeverity.Severe,
                                  "Not a valid CollectionsExport Run Key in InfoPreviousButtonClicked().");
            }

            // An empty key returns only the base result and leaves PerformToWindow unset.
            if (res.IsSuccess && Converter.CastToString(p_objCollectionsExportActivityKey) != String.Empty)
            {
                ICollectionsExportActivityCollection collectionsExportActivityCollection =
                    base.CompList.GetByID(_collectionsExportActivities) as ICollectionsExportActivityCollection;

                if (collectionsExportActivityCollection != null)
                {
                    // Emptied before the new key and Load, as in InfoNextButtonClicked.
                    res += collectionsExportActivityCollection.Clear();

                    if (res.IsSuccess)
                    {
                        collectionsExportActivityCollection.CollectionsExportRun = Converter.CastToInt(p_objCollectionsExportActivityKey);
                        res += collectionsExportActivityCollection.Load();

                        if (res.IsSuccess)
                        {
                            // load the Collections Export run details
                            res += this.LoadCollectionsExportRunDetails(Converter.CastToInt(p_objCollectionsExportActivityKey));
                        }
                        else
                        {
                            res += new Result(this,
                                              AppletResultCodes.FAILEDLoad,
                                              ResultSeverity.Severe,
                                              "Failure in loading CollectionsExportActivity object in InfoPreviousButtonClicked().");
                        }
                    }
                }
                else
                {
                    res += new Result(this,
                                      AppletResultCodes.NULLComponent,
                                      ResultSeverity.Severe,
                                      "Null object for CollectionsExportActivity in InfoPreviousButtonClicked().");
                }

                if (res.IsSuccess)
                {
                    res += this.DisplaySelectedCollectionsExportRunInformation();
                }

                // Set for any non-empty key, whether or not the reload succeeded.
                base.PerformToWindow = true;
            }

            return res;
        }
        #endregion Protected Virtual Methods

        #region Public Dispatchable Methods

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Dummy method to fill the data for tab
        ///	</Description>
        ///	<Inputs>
        ///		p_objKeys - key values
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        public Result DummyTabFill(params object[] p_objKeys)
        {
            // Does nothing and always returns Success.
            Result res = Result.Success;

            return res;
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Fill Status tab
        ///	</Description>
        ///	<Inputs>		
        ///		p_objKeys - key values
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        public Result OnClickStatusTab(params object[] p_objKeys)
        {
            Result res = Result.Success;

            res += RenderStatusTab(p_objKeys);

            return res;
        }
        /// <AMWCommentHeader>
        ///	<Description>
        ///		Fill Exception tab
        ///	</Description>
        ///	<Inputs>		
        ///		p_objKeys - key values
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        ///	</AMWCommentHeader>
        public Result OnClickExceptionTab(params object[] p_objKeys)
        {
            Result res = Result.Success;

            // A null key array skips rendering and still returns Success.
            if (p_objKeys != null)
            {
                res += RenderExceptionTab(p_objKeys);
            }

            return res;
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Fill Log tab
        ///	</Description>
        ///	<Inputs>		
        ///		keys - key values
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        public Result OnClickBatchLogTab(params object[] keys)
        {
            Result res = Result.Success;

            // A null key array skips rendering and still returns Success.
            if (keys != null)
            {
                res += this.RenderBatchLogTab(keys);
            }

            return res;
        }
        #endregion Public Dispatchable Methods

        #region Constants

        /// <summary>
        /// AppletResult codes 
        /// </summary>
        public struct AppletResultCodes
        {
            //Result base codes
            public static long NOTFOUNDControl = 0;
            /// <summary>
            /// Codes 0 and 2 are static fields rather than const. Unlike the others, they can't be
            /// used as case labels or in constant expressions.
            /// </summary>
            public  const long NULLComponent = 1;
            public const long EXCEPTIONSystem = 3;
            public const long NOTFOUNDData = 4;
            public const long FAILEDLoad = 5;
            public const long FAILGeneric = 6;
            public static long INVALIDCOLLECTIONSEXPORTRUNKey = 2;

        } // end struct AppletResultCodes

        /// <summary>
        /// SetDefaultValues registers the components under these names and every GetByID or GetById
        /// in this class reads them back by the same names. InitView also passes
        /// _collectionsExportActivities to InitInfoViewer. Renaming one side breaks every lookup.
        /// </summary>
        private const string _collectionsExportActivities = "CollectionsExportActivityCollection";
        private const string _collectionsExportRun = "CollectionsExportRun";

        private const string _COLLECTIONSEXPORTACTIVITYINFOVIEWERPage
                = "CollectionsExportRunInfoViewer.aspx";
        private const string _COLLECTIONSEXPORTACTIVITYSTATUSPage
                = "CollectionsExportRunInfoViewerStatusTab.ascx";

        private const string _COLLECTIONSEXPORTTabPane = "tpCollectionsExportRun";
        private const string _ACCOUNTDURATIONGroupArea = "gaAccountDuration";

        /// <summary>
        /// Window size handed to OpenWindow in InitView.
        /// </summary>
        private const int _iHEIGHT = 620;
        private const int _iWIDTH = 800;
        #endregion Constants

		#region Private Constants


        private const string _EXCEPTION_Page
                = "CollectionsExportRunInfoviewerExceptionTab.ascx";
        private const string _LOG_Page
                = "CollectionsExportRunInfoviewerBatchLogTab.ascx";
        private const string _TABPANE_ControlID = "tpCollectionsExportRun";

        /// <summary>
        /// State key for the last rendered tab. Each Render*Tab writes _STATUS, _EXCEPTION or
        /// _LOGTAB here, DisplaySelectedCollectionsExportRunInformation reads it, and
        /// CleanUpStateSettings clears it.
        /// </summary>
        private const string _SVCURRENTTAB = "CurrentTab";
        private const string _STATUS = "Status";
        private const string _EXCEPTION = "Exception";
        private const string _LOGTAB = "Log";
        private const string _SYSYTEMEXCEPTIONGRID = "grdSystemExceptions";
        private const string _BATCHLOGSGRID = "grdBatchLog";
        private const string _DETAILSGroupArea = "gaDetails";
        private const string _STATUSGroupArea = "gaStatus";
        private const string _EXCEPTIONSGroupArea = "gaExceptions";
        private const string _CANCEL_ControlId = "btnCancel";

		#endregion Private Constants

		#region Private Methods

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Adds the text template and label to the GroupArea
        /// 		<param name="p_objDynamicGui">
        /// 			<type name="DynamicGUI"></type>
        /// 			<description>
        /// 				DynamicGUI instance. 
        /// 			</description>
        /// 		</param>
        /// 		<param name="p_sTextTemplatetId">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The id of the text template
        /// 			</description>
        /// 		</param>
        /// 		<param name="p_sLabelId">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The id of the label
        /// 			</description>
        /// 		</param>
        /// 		<param name="p_sLabelText">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The text of the label
        /// 			</description>
        /// 		</param>
        /// 		<param name="p_sGroupAreaId">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The id of the group area
        /// 			</description>
        /// 		</param>
        /// 	</Description>
        /// 	<Inputs>
        /// 		None
        /// 	</Inputs>
        /// 	<Outputs>
        /// 		None
        /// 	</Outputs>
        /// 	<Returns>
        /// 		Result
        /// 	</Returns>
        ///	</AMWCommentHeader>
        private Result AddCollectionsExportTextTemplate(DynamicGUI p_objDynamicGui,
                                             string p_sTextTemplatetId,
                                             string p_sLabelId,
                                             string p_sLabelText,
                                             string p_sGroupAreaId)
	    {	
            // Same as the six-argument overload, with an empty tooltip.
            return AddCollectionsExportTextTemplate(p_objDynamicGui, p_sTextTemplatetId, p_sLabelId, p_sLabelText, p_sGroupAreaId, string.Empty);
	    }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Adds the text template and label to the GroupArea
        /// 		<param name="p_objDynamicGui">
        /// 			<type name="DynamicGUI"></type>
        /// 			<description>
        /// 				DynamicGUI instance. 
        /// 			</description>
        /// 		</param>
        /// 		<param name="p_sTextTemplatetId">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The id of the text template
        /// 			</description>
        /// 		</param>
        /// 		<param name="p_sLabelId">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The id of the label
        /// 			</description>
        /// 		</param>
        /// 		<param name="p_sLabelText">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The text of the label
        /// 			</description>
        /// 		</param>
        /// 		<param name="p_sGroupAreaId">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The id of the group area
        /// 			</description>
        /// 		</param>
        /// 	</Description>
        /// 	<Inputs>
        /// 		None
        /// 	</Inputs>
        /// 	<Outputs>
        /// 		None
        /// 	</Outputs>
        /// 	<Returns>
        /// 		Result
        /// 	</Returns>
        ///	</AMWCommentHeader>
	    private Result AddCollectionsExportTextTemplate(DynamicGUI p_objDynamicGui,
            string p_sTextTemplatetId,
            string p_sLabelId,
            string p_sLabelText,
            string p_sGroupAreaId,
            string tooltip)
	    {
            Result res = Result.Success;

            res += p_objDynamicGui.AddTextTemplate(p_sTextTemplatetId, "{0}", 650, true);
            // Parenting to the template puts the label below inside it. Parenting back to the
            // group area afterwards sends the next control to the group area again; without it,
            // later controls would stay parented to this template.
            p_objDynamicGui.SetParent(p_sTextTemplatetId);

            res += p_objDynamicGui.AddLabel(p_sLabelId, p_sLabelText, NullDefault.StringDefault,
                                            true, DynamicGUI.ControlAlignment.Left, false, 600, tooltip);
            p_objDynamicGui.SetParent(p_sGroupAreaId);

            return res;
	    }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Adds blank text template and label to the GroupArea
        /// 		<param name="p_objDynamicGui">
        /// 			<type name="DynamicGUI"></type>
        /// 			<description>
        /// 				DynamicGUI instance. 
        /// 			</description>
        /// 		</param>
        /// 		<param name="p_sTextTemplatetId">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The id of the text template
        /// 			</description>
        /// 		</param>
        /// 		<param name="p_sLabelId">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The id of the label
        /// 			</description>
        /// 		</param>
        /// 		<param name="p_sLabelText">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The text of the label
        /// 			</description>
        /// 		</param>
        /// 		<param name="p_sGroupAreaId">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The id of the group area
        /// 			</description>
        /// 		</param>
        /// 	</Description>
        /// 	<Inputs>
        /// 		None
        /// 	</Inputs>
        /// 	<Outputs>
        /// 		None
        /// 	</Outputs>
        /// 	<Returns>
        /// 		Result
        /// 	</Returns>
        ///	</AMWCommentHeader>
        private Result AddCollectionsExportBlankTemplate(DynamicGUI p_objDynamicGui,
                                             string p_sTextTemplatetId,
                                             string p_sLabelId,
                                             string p_sLabelText,
                                             string p_sGroupAreaId)
	    {
            Result res = Result.Success;

            // Like AddCollectionsExportTextTemplate, but with false in the fourth slot, the slot
            // AddTextTemplateWithLabel fills with isBullet. The label uses the short AddLabel
            // overload with no tooltip.
            res += p_objDynamicGui.AddTextTemplate(p_sTextTemplatetId,"{0}", 650, false);
            p_objDynamicGui.SetParent(p_sTextTemplatetId);

            res += p_objDynamicGui.AddLabel(p_sLabelId, p_sLabelText, NullDefault.StringDefault, true);
            p_objDynamicGui.SetParent(p_sGroupAreaId);

            return res;
	    }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Adds the text template and label to the GroupArea
        /// 		<param name="dynamicGui">
        /// 			<type name="DynamicGUI"></type>
        /// 			<description>
        /// 				DynamicGUI instance that is used to add new dynamic controls
        /// 			</description>
        /// 		</param>
        /// 		<param name="textTemplatetId">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The id of the text template
        /// 			</description>
        /// 		</param>
        /// 		<param name="labelText">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The text of the label
        /// 			</description>
        /// 		</param>
        /// 		<param name="groupAreaId">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				The id of the group area
        /// 			</description>
        /// 		</param>
        /// 		<param name="toolTip">
        /// 			<type name="string"></type>
        /// 			<description>
        /// 				Tool tip for the labels
        /// 			</description>
        /// 		</param>
        /// 		<param name="width">
        /// 			<type name="int"></type>
        /// 			<description>
        /// 				Width of the text template control
        /// 			</description>
        /// 		</param>
        /// 		<param name="column">
        /// 			<type name="int"></type>
        /// 			<description>
        /// 				Column location of the label
        /// 			</description>
        /// 		</param>
        /// 		<param name="row">
        /// 			<type name="int"></type>
        /// 			<description>
        /// 				Number of the row in the column
        /// 			</description>
        /// 		</param>
        /// 	</Description>
        /// 	<Inputs>
        /// 		None
        /// 	</Inputs>
        /// 	<Outputs>
        /// 		None
        /// 	</Outputs>
        /// 	<Returns>
        /// 		Result
        /// 	</Returns>
        ///	</AMWCommentHeader>
        private Result AddTextTemplateWithLabel(DynamicGUI dynamicGui,
            bool isBullet,
            string textTemplatetId,
            string labelText,
            string groupAreaId,
            string toolTip, 
            int width, 
            int column,
            int row)
        {
            Result res = Result.Success;

            // The template is 30 wider than its label, so a 400 label sits in a 430 template.
            res += dynamicGui.AddTextTemplate(textTemplatetId,
                "{0}",
                width + 30,
                isBullet,
                column,
                row);
            dynamicGui.SetParent(textTemplatetId);

            // The label ID is "lbl" plus the template ID, so "ttStartDate" gives "lblttStartDate".
            // Distinct template IDs are what keep the label IDs distinct.
            res += dynamicGui.AddLabel("lbl" + textTemplatetId, labelText, string.Empty,
                true, DynamicGUI.ControlAlignment.Left, false, width, toolTip);
            dynamicGui.SetParent(groupAreaId);

            return res;
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Renders the Status tab information
        ///	</Description>
        /// 	<Inputs>
        /// 		None
        /// 	</Inputs>
        /// 	<Outputs>
        /// 		None
        /// 	</Outputs>
        /// 	<Returns>
        /// 		Result
        /// 	</Returns>
        ///	</AMWCommentHeader>
        private Result RenderStatusTab(params object[] p_objKeys)
        {
            // The tab is saved as current before it is filled, so Next and Previous redraw it even
            // if filling fails.
            Result res = Result.Success;
            // save as the current tab, so we can update it.
            SaveStateValue(_SVCURRENTTAB, _STATUS);

            //if there are parameters then use them
            if (p_objKeys.Length > NullDefault.IntDefault)
            {
                // With keys, the first key is the tab ID filled inside VContext.SourceID. Without
                // keys, as when called from DisplaySelectedCollectionsExportRunInformation, the
                // default pane and "tabStatus" are used.
                res += FillTab(VContext.SourceID, Converter.CastToString(p_objKeys[0]),
                               PagePath + "/" + _COLLECTIONSEXPORTACTIVITYSTATUSPage);
            }
            else
            {
                res += FillTab(_TABPANE_ControlID, "tabStatus",
                               PagePath + "/" + _COLLECTIONSEXPORTACTIVITYSTATUSPage);
            }

            if (res.IsSuccess)
            {
                // Get all the Collection for the infoviewer
                ICollectionsExportActivityCollection collectionsExportActivities =
                    base.CompList.GetByID (_collectionsExportActivities) as ICollectionsExportActivityCollection;
                if (collectionsExportActivities != null)
                {
                    if (res.IsSuccess)
                    {
                        // Status, details and exceptions areas render in that order, each only if
                        // the previous step succeeded.
                        res += RenderStatusGroupArea();

                        if (res.IsSuccess)
                        {
                            res += RenderStatusDetailsGroupArea(collectionsExportActivities);
                        }

                        if (res.IsSuccess)
                        {
                            res += this.RenderExceptionsGroupArea();
                        }
                    }
                }
                else
                {
                    res += new Result(this,
                                      AppletResultCodes.NULLComponent,
                                      ResultSeverity.Severe,
                                      "CollectionsExport Run  component is null in RenderStatusTab().");

                }
            }

            return res;
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Method to display the Collections Export run status details like the number of accounts exported and the export files
        ///	</Description>
        ///	<Inputs>		
        ///		p_objCollectionsExportActivities - collectionsExportActivities component
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        private Result RenderStatusDetailsGroupArea(ICollectionsExportActivityCollection p_objCollectionsExportActivities)
        {
            Result res = Result.Success;
            GroupArea accountDurationGroupArea =
                FindControl(_ACCOUNTDURATIONGroupArea) as GroupArea;

            if (accountDurationGroupArea != null)
            {
                // Clearing first keeps a redraw after Next or Previous from adding a second set of
                // controls.
                accountDurationGroupArea.Controls.Clear();
                DynamicGUI dynamicGui = new DynamicGUI(accountDurationGroupArea);
                int numberOfAccounts = 0;

                foreach (ICollectionsExportActivity exportActivity in p_objCollectionsExportActivities)
                {
                    // Accounts are summed over all activities of the run. Activities with 120 and
                    // 30 records give "150 accounts exported", a total of one gives "1 account
                    // exported", and none gives "0 accounts exported".
                    numberOfAccounts += exportActivity.NumberOfRecordsExported;
                }
                // Display the no of accounts exported by the collections export run
                string sText = String.Format("{0} account{1} exported", numberOfAccounts,
                    numberOfAccounts != 1 ? "s" : String.Empty);
                res += AddCollectionsExportTextTemplate(dynamicGui, "ttNORecordsExported",
                    "lblNORecordsExported", sText, _ACCOUNTDURATIONGroupArea,
                    "Total number of accounts exported for collections");

                foreach (ICollectionsExportActivity exportActivity in p_objCollectionsExportActivities)
                {
                    // Stops at the first failure, so no further file rows are added after it.
                    if (res.HasFailed == true)
                        break;

                    String fileNameValue = String.Empty;
                    if (exportActivity.FileName.Length > 0) 
                    {
                        fileNameValue = exportActivity.FileName;
                    }
                    
                    String fileNameCaption = String.Format("Export File:");
                    // Template and label IDs carry CollectionsExportActKey, so each activity's row
                    // has its own IDs.
                    res += AddCollectionsExportTextTemplate(dynamicGui, "ttFileName" + exportActivity.CollectionsExportActKey,
                           "lblFileName" + exportActivity.CollectionsExportActKey,
                            fileNameCaption, _ACCOUNTDURATIONGroupArea, "");
                    if (exportActivity.FileName.Length > 0) 
                    {
                    // Added only for a non-empty FileName, while every activity still gets its
                    // "Export File:" caption. It comes after SetParent back to the group area, so
                    // it sits in the group area rather than inside the caption's template.
                    res += dynamicGui.AddLabel("lblFileName00" + exportActivity.CollectionsExportActKey,
                           fileNameValue, "", true, DynamicGUI.ControlAlignment.Left, true, 650,
                           "Export file that was created by the Collections Export run");
                    } //end if
                } //end foreach
            }
            else
            {
                res += new Result(this,
                                  AppletResultCodes.NOTFOUNDControl,
                                  ResultSeverity.Severe,
                                  "CollectionsExport Control is not found in DisplayStatusDetails().");
            }

            return res;
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Method to display the status groupbox information
        ///	</Description>
        ///	<Inputs>		
        ///		None
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        private Result RenderStatusGroupArea()
        {
            Result res = Result.Success;
            DynamicGUI dynamicGui = null;
            GroupArea statusGroupArea =
                FindControl(_STATUSGroupArea) as GroupArea;
            // sText becomes "Started on {date} at {time}" plus "by " and the initiator's name, but
            // only when the trimmed name isn't empty. An empty name leaves a trailing space after
            // the time.
            string sText = string.Empty;
            string toolTip = string.Empty;

            if (statusGroupArea != null)
            {
                statusGroupArea.Controls.Clear();
                dynamicGui = new DynamicGUI(statusGroupArea);
            }

            if (dynamicGui == null)
            {
                // Returns before any CollectionsExportRun property is read, so a missing status
                // area never touches the run.
                return new Result(this,
                                  AppletResultCodes.NOTFOUNDControl,
                                  ResultSeverity.Severe,
                                  "Delinquency Control is not found in RenderStatusGroupArea().");
            }

            // Display the start Date of the Collections Export run
            sText = String.Format("Started on {0} at {1} {2}",
                CollectionsExportRun.ExportStartDate.ToShortDateString(),
                CollectionsExportRun.ExportStartDate.ToShortTimeString(),
                CollectionsExportRun.InitiatedBy.Name.Trim() != string.Empty ? "by " + CollectionsExportRun.InitiatedBy.Name : string.Empty);

            toolTip = "Start date for the Collections Export run";
            res += AddTextTemplateWithLabel(dynamicGui, true, "ttStartDate", sText, _STATUSGroupArea,
                toolTip, 400, 1, 0);

            // Display the end date of the collections export if exists
            if (!CollectionsExportRun.ExportEndDate.Equals(NullDefault.DateTimeDefault) )
            {
                // Reached only when ExportEndDate differs from NullDefault.DateTimeDefault.
                // Otherwise only the start line is shown.
                TimeSpan tsTotalTime = new TimeSpan();

                //Display the Collections Export Run End Date
                string displayString;

                displayString = String.Format("Completed on {0} at {1}", 
                    CollectionsExportRun.ExportEndDate.ToShortDateString(), 
                    CollectionsExportRun.ExportEndDate.ToShortTimeString());

                // Duration is end ticks minus start ticks. A run from 09:00:00 to 10:30:15 shows 1
                // hr 30 min 15 sec.
                tsTotalTime = new TimeSpan(CollectionsExportRun.ExportEndDate.Ticks - CollectionsExportRun.ExportStartDate.Ticks);

                string displayString2 = String.Format("<b>Total Run Time: </b>{0} hr {1} min {2} sec",
                    tsTotalTime.Hours,
                    tsTotalTime.Minutes,
                    tsTotalTime.Seconds);

                // The completion date goes in column 1 below the start date, which is row 0. The
                // total run time sits beside it in column 2 of the same row.
                int row = 1;

                toolTip = "Completion date of the Collection Export run";
                res += AddTextTemplateWithLabel(dynamicGui, true, "ttCompletionDate", displayString, 
                    _STATUSGroupArea, toolTip, 400, 1, row);

                toolTip = "Total duration of the Collection Export run";
                // This text carries <b> markup and its template isn't bulleted. The template ID
                // "lblTotalTime" yields the label ID "lbllblTotalTime".
                res += AddTextTemplateWithLabel(dynamicGui, false, "lblTotalTime", displayString2,
                    _STATUSGroupArea, string.Empty, 250, 2, row);
            }
            return res;
        }
        
        /// <AMWCommentHeader>
		///	<Description>
		///		Method to display the Exceptions happened in the Collections Export run
		///	</Description>
		///	<Inputs>		
		///		None.
		///	</Inputs>
		///	<Outputs>		
		///		None. 
		///	</Outputs>
		///	<Returns>
		///		Result information from the method
		///	</Returns>
		/// </AMWCommentHeader>
        private Result RenderExceptionsGroupArea()
        {
            Result res = Result.Success;

            GroupArea exceptionGroupArea =
                FindControl(_EXCEPTIONSGroupArea) as GroupArea;
            if (exceptionGroupArea != null)
            {
                // System exceptions are loaded from the cached run on every render. With none, the
                // area is only hidden and its existing controls are not cleared.
                Welririx.Core.BatchProcessing.IBatchProcessingLogCollection systemExceptons = CollectionsExportRun.LoadSystemExceptions();

                if (systemExceptons.Count > 0)
                {
                    //Show the Exceptions Details Group Area
                    exceptionGroupArea.Visible = true;

                    //show exceptions information
                    exceptionGroupArea.Controls.Clear();
                    // A count of 1 gives "1 collections export exception" and 3 gives "3
                    // collections export exceptions".
                    DynamicGUI dynamicGui = new DynamicGUI(exceptionGroupArea);

                    // Adding Exceptions to the Exceptions GroupArea
                    string Exceptions = String.Format(
                        "{0} collections export exception{1}",
                        systemExceptons.Count,
                        systemExceptons.Count != 1 ? "s" : "");
                    // Exceptions
                    string toolTip = "Number of exceptions that occurred during the Collections Export Run.";
                    res += AddTextTemplateWithLabel(dynamicGui, true, "ttNoOfExceptions",
                        Exceptions, _EXCEPTIONSGroupArea, toolTip, 500, 1, 0);
                }
                else
                {
                    // Since no exceptions to show, hide the Exceptions Group Area
                    exceptionGroupArea.Visible = false;
                }
            }
            else
            {
                res += new Result(this,
                                  AppletResultCodes.NOTFOUNDControl,
                                  ResultSeverity.Severe,
                                  "Delinquency Control is not found in RenderExceptionsGroupArea().");
            }

            return res;
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Method to get the formatted time. for eg. 1 hr 30 min 30 sec
        ///	</Description>
        ///	<Inputs>		
        ///		p_tsDateTime - TimeSpan DateTime
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		The formatted time
        ///	</Returns>
        /// </AMWCommentHeader>
        private string GetFormatedTime(TimeSpan p_tsDateTime)
        {
            // Math.Abs makes a span whose end precedes its start print as positive. Hours come
            // from TotalHours and are not wrapped at 24, while minutes and seconds are taken
            // modulo 60. How fractions are cut depends on Converter.CastToInt.
            StringBuilder time = new StringBuilder();

            time.Append(Converter.CastToInt(Math.Abs(p_tsDateTime.TotalHours)) + " hr ");
            double minutesLeft = Math.Abs(p_tsDateTime.TotalMinutes);
            time.Append(Converter.CastToInt(minutesLeft % 60) + " min ");
            double minLeft = Math.Abs(p_tsDateTime.TotalSeconds);
            time.Append(Converter.CastToInt(minLeft % 60) + " sec");

            return time.ToString();
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Loads the CollectionsExportRun component by the specified key
        ///	</Description>
        ///	<Inputs>		
        ///		p_iExportKey - Integer value of the CollectionsExportRunKey
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        ///	</AMWCommentHeader>
        private Result LoadCollectionsExportRunDetails(int p_iExportKey)
        {
            Result res = Result.Success;

            ICollectionsExportRun collectionsExportRun =
                base.CompList.GetByID (_collectionsExportRun) as ICollectionsExportRun;
            // LoadByKey takes no argument, so the key has to be on the component before it is
            // called.
            collectionsExportRun.CollectionsExportRunKey = p_iExportKey;
            collectionsExportRun.LoadByKey();
            
            return res;
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Decides which tab to display the information
        ///	</Description>		
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        private Result DisplaySelectedCollectionsExportRunInformation()
        {
            Result res = Result.Success;
            String sCurTabName = NullDefault.StringDefault;

            GetStringStateValue(CollectionsExportRunInfoViewerApplet._SVCURRENTTAB, ref sCurTabName);

            // Only the three saved tab names lead to a redraw. Any other value renders nothing and
            // returns Success.
            switch (sCurTabName)
            {
                case _STATUS:
                    // Empty key arrays make each Render*Tab fall back to its default tab pane and
                    // tab ID.
                    res += RenderStatusTab(new object[] { });
                    break;

                case _EXCEPTION:
                    res += RenderExceptionTab(new object[] { });
                    break;

                case _LOGTAB:
                    res += RenderBatchLogTab(new object[] { });
                    break;

                default:
                    break;
            }


            return res;
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Utility method to read a string value from the StateStorage
        ///	</Description>
        ///	<Inputs>		
        ///		stateName - state name of the StateValue in the StateStorage
        ///	</Inputs>
        ///	<Outputs>		
        ///		stateValue - value of the stateName in the StateStorage, if present
        ///	</Outputs>
        ///	<Returns>
        ///		None.
        ///	</Returns>
        ///	</AMWCommentHeader>
        private void GetStringStateValue(string stateName, ref string stateValue)
        {
            object objValue = GetStateValue(stateName);

            // A missing state value leaves stateValue as the caller set it.
            if (objValue != null)
            {
                stateValue = Converter.CastToString(objValue);
            }
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Used to bind the grid with the data
        ///	</Description>
        ///	<Inputs>		
        ///		gridName - name of the Grid control
        ///		data - data to be displayed in the Grid
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        private Result BindGrid(string gridName, object data)
        {
            Result res = Result.Success;

            Grid objGrid = FindControl(gridName) as Grid;

            // The grid is found by control ID. A missing grid adds NOTFOUNDControl instead of
            // throwing.
            if (objGrid != null)
            {
                res += objGrid.AddData(data);
            }
            else
            {
                res += new Result(this,
                                  AppletResultCodes.NOTFOUNDControl,
                                  ResultSeverity.Severe,
                                  "Grid control not found in BindGrid().");
            }
            return res;
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Renders the Exceptions which happened in the Collections Export run
        ///	</Description>		
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        private Result RenderExceptionTab(params object[] p_objKeys)
        {
            Result res = Result.Success;
            DataTablePager exceptions;
            // save as the current tab, so we can update it.
            SaveStateValue(_SVCURRENTTAB, _EXCEPTION);

            // if there are parameters then use them
            if (p_objKeys.Length > 0)
            {
                res += FillTab(VContext.SourceID, Converter.CastToString(p_objKeys[0]),
                               PagePath + "/" + _EXCEPTION_Page);
            }
            else
            {
                res += FillTab(_TABPANE_ControlID, "tabExceptions", PagePath + "/" + _EXCEPTION_Page);
            }

            if (res.IsSuccess)
            {
                // Exceptions are fetched for the cached run's key and the CollectionsExport
                // process type.
                exceptions = ProcessLog.GetSystemExceptions(
                    CollectionsExportRun.CollectionsExportRunKey,
                    UserExceptionProcessType.CollectionsExport);
                // The sort handler is attached before the pager is bound to the grid, so paging
                // the bound data already goes through it.
                exceptions.BeforePage += new EventHandler<Welririx.Core.Data.Paging.PagerEventArgs>(this.OnBeforeSystemExceptionGridPage);
                res += BindGrid(_SYSYTEMEXCEPTIONGRID, exceptions);
            }

            return res;
        }

        /// <summary>
        /// Sorting event handler for system exception grid.
        /// </summary>
        /// <param name="sender">FreeFormPager object, used for local execution</param>
        /// <param name="e">event arguments</param>
        public void OnBeforeSystemExceptionGridPage(object sender, PagerEventArgs e)
        {
            Result res = Result.Success;
            try
            {
                // get the list of columns
                GridState gridState = base.GetControlValContaining<GridState>(_SYSYTEMEXCEPTIONGRID);

                // get the pager, it corresponds directly to the data set in the system exception grid
                FreeFormPager pager = sender as FreeFormPager;

                // Only the first entry of CurrentSort is used. With no pager, no sort list or an
                // empty one, OrderBy keeps whatever the pager already had.
                if (((pager != null) && (pager.CurrentSort != null)) && (pager.CurrentSort.Length > 0))
                {
                    // get the column that is currently being sorted by
                    string strCurrColumn = pager.CurrentSort[0].Field;

                    // The sorted field gets into the ORDER BY text only by matching the ID of a
                    // column in the grid state, and then the column ID is what gets formatted in.
                    // A field matching no column leaves OrderBy unchanged.
                    foreach (GridColumn column in gridState.Columns)
                    {
                        // look for the column that matches the current sorted column
                        if (strCurrColumn == column.ID)
                        {
                            //we have a match
                            // need the Grid column
                            // modify the query according to the column and direction
                            if (pager.CurrentSort[0].Direction == OrderByDirection.Ascend)
                            {
                                pager.OrderBy = string.Format(CollectionsExportRunInfoViewerApplet._SortAsc,
                                                            column.ID);
                            }
                            else
                            {
                                // Any direction other than Ascend sorts descending. _SortDesc ends
                                // with a space and _SortAsc does not, so the two OrderBy strings
                                // also differ in their tail.
                                pager.OrderBy = string.Format(CollectionsExportRunInfoViewerApplet._SortDesc,
                                                            column.ID);
                            }

                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An event handler can't hand back a Result, so any exception is wrapped in a
                // Result with code -1 and rethrown below as ResultException. This includes the one
                // from a null grid state once a sort is present.
                res = new Result(-1, ResultSeverity.Severe, ex);
            }

            if (!res.IsSuccess)
            {
                throw new ResultException(res);
            }
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Renders the batch logs of the Collections Export run
        ///	</Description>		
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        private Result RenderBatchLogTab(params object[] keys)
        {
            Result res = Result.Success;

            // save as the current tab, so we can update it.
            SaveStateValue(_SVCURRENTTAB, _LOGTAB);

            // if there are parameters then use them
            if (keys.Length > 0)
            {
                res += FillTab(VContext.SourceID, Converter.CastToString(keys[0]),
                               PagePath + "/" + _LOG_Page);
            }
            else
            {
                res += FillTab(_TABPANE_ControlID, "tabLogs", PagePath + "/" + _LOG_Page);
            }

            if (res.IsSuccess)
            {
                res += LoadBatchLogs();
            }
            return res;
        }

        
        /// <AMWCommentHeader>
        ///	<Description>
        ///		Loads the data into the batch logs grid
        ///	</Description>		
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        private Result LoadBatchLogs()
        {
            Result res = Result.Success;

            // Get the CollectionsExportRun from the CompList
            ICollectionsExportRun collectionExportRun =
                base.CompList.GetByID (_collectionsExportRun) as ICollectionsExportRun;

            if (collectionExportRun != null)
            {
                // Bind the Grid with the BatchProcessLogs
                res += BindGrid(_BATCHLOGSGRID, collectionExportRun.LoadBatchManagerLog());
            }
            else
            {
                res += new Result(this,
                                  AppletResultCodes.NULLComponent,
                                  ResultSeverity.Severe,
                                  "Null object CollectionsExport in CompList in LoadBatchLogs().");
            }

            return res;
        }

        /// <AMWCommentHeader>
		///	<Description>
		///		Method to halt the Collection Run
		///	</Description>
		///	<Inputs>		
		///		None.
		///	</Inputs>
		///	<Outputs>		
		///		None. 
		///	</Outputs>
		///	<Returns>
		///		Result information from the method
		///	</Returns>
		/// </AMWCommentHeader>
        public Result OnClickCancel()
        {
            Result res = Result.Success;
            
            string sText =
                Strings.LoadLocalString("CancelProcess", this);

            // This only asks. The run is halted in OnConfirmationCancel, which the message box
            // calls back.
            res += base.OpenMessageBox(sText, new EventDelegate(OnConfirmationCancel),
                Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton.Cancel);
            return res;
        }

        public Result OnConfirmationCancel(params object[] keys)
        {
            Result res = Result.Success;
            // Only a first key equal to "Yes", compared exactly and case-sensitively, halts the
            // run. Any other answer, or no keys, returns Success without halting.
            if (keys.Length > 0 && keys[0].ToString().Equals("Yes"))
            {
                res += this.HaltCollectionsExportRun();

                // Disable the Cancel button as the run is halted
                if (res.IsSuccess)
                {
                    // The Cancel button is disabled on the client only after the halt succeeded,
                    // so after a failed halt it can be pressed again.
                    res += this.DisableNavigationButton(_CANCEL_ControlId, true);
                }
            }
            return res;
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Calls the HaltThisRun() method of the CollectionsExportRun
        ///	</Description>
        ///	<Inputs>		
        ///		None.
        ///	</Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        private Result HaltCollectionsExportRun()
        {
            Result res = Result.Success;

            // bResult starts true, so a message can appear only when HaltThisRun sets it to false.
            bool bResult = true;
            string sMessageID = NullDefault.StringDefault;

            // Get the CollectionsExportRun from the CompList
            ICollectionsExportRun collectionRun =
            base.CompList.GetByID(_collectionsExportRun) as ICollectionsExportRun;

            if (collectionRun != null)
            {
                // Load if the CollectionsExportRun is not loaded
                if (!collectionRun.IsLoaded)
                {
                    // Loads only when IsLoaded is false, so an already loaded run isn't read again
                    // before halting.
                    res += collectionRun.LoadByKey();
                }

                // Halt the Collections Export Run
                res += collectionRun.HaltThisRun(ref sMessageID, ref bResult);

                // A message appears only when HaltThisRun reported false and returned a message ID
                // that differs from NullDefault.StringDefault after trimming. A failure reported
                // only through the Result shows no message here.
                if (!bResult && sMessageID.Trim() != NullDefault.StringDefault)
                {
                    res += DisplayMessage(sMessageID, NullDefault.StringDefault);
                }
                
            }
            else
            {
                res += new Result(this,
                                  AppletResultCodes.NULLComponent,
                                  ResultSeverity.Severe,
                                  "CollectionsExportRun component is null in HaltCollectionsExportRun().");
            }
            return res;
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Display the Message to the user
        ///	</Description>
        ///	<Inputs>
        ///		p_sMessageID - Message Resource ID or Message Id
        ///		p_sControlID - Id of the control to show the message for, or empty for a message box
        /// </Inputs>
        ///	<Outputs>		
        ///		None. 
        ///	</Outputs>
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        private Result DisplayMessage(string p_sMessageID, string p_sControlID)
        {
            Result res = Result.Success;
            string sText = NullDefault.StringDefault;

            // Load the user message to display from the user message table
            res += Strings.LoadLocalString(ref sText, this, p_sMessageID);

            if (res.IsSuccess)
            {
                // A control ID equal to NullDefault.StringDefault shows a message box, which is
                // how HaltCollectionsExportRun calls it. Any other ID sets a validation message on
                // that control.
                if (p_sControlID.Equals(NullDefault.StringDefault))
                {
                    //Display the message
                    res += base.OpenMessageBox(sText, CmdShowMessageBox.MessageBoxType.Information);
                }
                else
                {
                    res += base.Page.AddCommand(new CmdSetValidationMsg(p_sControlID, sText));
                }

                // A failed display keeps its own result and adds FAILGeneric.
                if (!res.IsSuccess)
                {
                    res += new Result(this,
                                      AppletResultCodes.FAILGeneric,
                                      ResultSeverity.Severe,
                                      "Display Message failed. in DisplayMessage().");
                }
            }
            else
            {
                res += new Result(this,
                                  AppletResultCodes.FAILGeneric,
                                  ResultSeverity.Severe,
                                  "Unable to read resource file in DisplayMessage().");
            }

            return res;
        }

        /// <AMWCommentHeader>
        ///	<Description>
        ///		Disables the buttons in the client side
        ///	</Description>		
        ///	<Returns>
        ///		Result information from the method
        ///	</Returns>
        /// </AMWCommentHeader>
        private Result DisableNavigationButton(string p_BtnName, bool p_Disable)
        {
            Result res = Result.Success;

            // Queues a command that disables the button on the client. Nothing else is changed
            // here.
            res += base.Page.AddCommand(
                new CmdSetInternalButtonDisabled(p_BtnName, p_Disable));

            return res;
        }
  
		#endregion Private Methods
    }
}
