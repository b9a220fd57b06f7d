/*
 * Drives a web applet that sets up a collections export batch run, schedules or starts it, follows
 * its progress and then shows a completion summary. SetDefaultValues registers one
 * ICollectionsExportRun component in CompList, and every handler fetches it again by the same key.
 * OnExportClick validates the form, fills the component's schedule and task from batch manager
 * config, schedules the run and swaps in the progress control. OnClickRefresh reloads the run: a
 * finished status moves the view to the summary page and stores elapsed time, completion time and
 * status text in applet state. The CurrentPage state value records which page is shown, and
 * InitialLoad uses it to disable Cancel on the entry page or to copy the stored summary values
 * into labels.
 */
using System;
using Welririx.Core.Extensions;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl.Timeout;
using Welririx.Core.BatchProcessing;
using Welririx.Resources;
using Welririx.UI.Web.Controls;
using Welririx.Logging;
using Welririx.UI.Web.Events;
using Welririx.Core.FieldValidation;

namespace Welririx.Billing
{
    ///	<summary>
    ///	Summary Description for CollectionsExportRun
    ///</summary>
	public class CollectionsExportRunApplet : 
        Welririx.UI.Web.VisualApplet
	{
        #region BatchProcessXML
        /// <summary>
        /// XML node name given to GetBillingBatchManagerConfigInfo in CreateCollectionsExportRun;
        /// the returned table must supply CommitNumber, ServerKey and TaskName.
        /// </summary>
        private const string _TASKNAME_XMLNode = "CreateCollectionsExportRunInputs";
        #endregion

        #region CollectionsExportRun Moniker String

        /// <summary>
        /// Written into Schedule.Task.Moniker before the run is scheduled, so the scheduled task is
        /// tied to this moniker.
        /// </summary>
        private const string _RUNMoniker = "Welririx.Billing.CollectionsExportRun";

		#endregion

        #region Component Defination
        /// <summary>
        /// Key under which SetDefaultValues stores the run component in CompList; every handler
        /// looks the component up with this same key and reports NULLComponent when the lookup
        /// fails.
        /// </summary>
        private const string _COLLECTIONSEXPORTRUN = "CollectionsExportRun";

		#endregion
        
        #region Child UI Defination

		// CollectionsExportSetupLookup
		private const string m_CollectionsExportSetupLookupMoniker = "Welririx.Billing.CollectionsExportSetupLookupApplet";

		// Info viewer applet moniker
        private const string m_CollectionsExportRunInfoviewerAppletMoniker = "Welririx.Billing.CollectionsExportRunInfoViewerApplet";

		#endregion
	
		#region Page Changes

        /// <summary>
        /// Summary page. CalculateCompletedValues shows it and saves it as CurrentPage, and on the
        /// next InitialLoad that value makes the stored summary values get copied into the labels.
        /// </summary>
        private const string _SUMMARY_Page = "/CollectionsExportRunSummary.aspx";

		/// <summary>
		/// User control swapped into the progress placeholder by OnExportClick once the run has
		/// been created.
		/// </summary>
		private const string _COLLECTIONSEXPORTRUNPROGRESS_UC = "/CollectionsExportRunProgress.ascx";
		
        /// <summary>
        /// Entry page with the run parameters. It is saved as CurrentPage by InitView and
        /// RenderCreateCollectionsExportRun, and on that page InitialLoad disables the Cancel
        /// button.
        /// </summary>
        private const string _COLLECTIONSEXPORTRUN_Page = "/CollectionExportRun.aspx";
		#endregion
        
        #region Control Names
		/// <summary>
		/// InitialLoad(String) matches this id with IndexOf, so any user control id that contains
		/// it triggers the disabling of the input controls.
		/// </summary>
		private const string _UCCPROGRESS_ControlId = "uccCollectionsExportRunProgress";
		/// <summary>
		/// The start date control is disabled or enabled by OnProcessingMethodChange. It is read by
		/// SetCollectionsExportRunTimeSchedule and written back with the scheduled start after the
		/// run is created.
		/// </summary>
		private const string _STARTDATETIME_ControlId = "ebCollectionsExportStartDateTime";
		private const string _FROMAMOUNT_EditBox = "ebFromAmount";
		private const string _SETUPCODE_EditBox = "ebExportSetup";
        private const string _COLLECTIONSSTATUS_EditBox = "ebCollectionsStatus";
		private const string _TOAMOUNT_EditBox = "ebToAmount";
        private const string _COLLECTIONSSTATUSFROMDATE_EditBox = "ebCollectionStatusDate";
        private const string _COLLECTIONSSTATUSTODATE_EditBox = "ebCollectionsStatusDateTo";
		private const string _GENERATE_ControlId = "btnGenerate";
		private const string _COMPLETEDTIME_ControlId = "lblCompletedTime";
		private const string _COMPLETEDSTATUS_ControlId = "lblCompletionStatus";
		private const string _ELAPSEDTIME_ControlId = "lblElapsedTime";
		private const string _PERCENTPROGRESS_ControlId = "lblPercentageProgress";
		private const string _CANCEL_ControlId = "btnCancel";
		#endregion 

		#region State Strings
		/// <summary>
		/// CurrentPage decides what InitialLoad does. The other three keys are written by
		/// CalculateCompletedValues and read by SetCollectionsExportRunCompletionTime.
		/// CleanUpStateSettings clears all four.
		/// </summary>
		private const string _CURRENTPAGE_State = "CurrentPage";
		private const string _COMPLETIONTIME_State = "CompletionTime";
		private const string _COMPLETIONSTATUS_State = "CompletionStatus";
		private const string _ELAPSEDTIME_State = "ElapsedTime";
		#endregion

		#region Event Data Defines
		/// <summary>
		/// Read with Int32.Parse in OnProcessingMethodChange and twice in
		/// CreateCollectionsExportRun, so its value must be a numeric string or a FormatException
		/// is thrown.
		/// </summary>
		private const string ProcessmethodControlId = "rbProcessingMethod";
		#endregion

        #region StatusCodes
        private enum CollectionsExportRunSchedule : int
        {
            Schedule = 1,
            Timeout = 2
        }
        #endregion

        #region Result Severity Levels
        /// <summary>
        /// Codes passed to new Result to tell error kinds apart: NULLComponent when the CompList
        /// lookup gives no component, NOTFOUNDControl for a missing label or a null control value,
        /// FAILGeneric for message display or schedule failures, EXCEPTIONSystem for a caught cast
        /// exception.
        /// </summary>
        private struct AppletResultCodes
        {
            public const long NULLComponent = 0;
            public const long NOTFOUNDControl = 1;
            public const long FAILGeneric = 2;
            public const long EXCEPTIONSystem = 3;
            public const long EXPIREDDateTime = 4;
            public const long EXCEPTIONCollectionsExportRun = 5;
            public const long NOTFOUNDData = 6;

        }
        #endregion

        /// <summary>
        /// Creates the run component for the current user and registers it under the component key.
        /// If NewComponent returns null, nothing is added and the result stays successful, so each
        /// later handler reports NULLComponent instead.
        /// </summary>
        protected override Result SetDefaultValues()
		{
			Result l_Result = Result.Success;

			l_Result += base.SetDefaultValues();
            //add this comp to the list
            ICollectionsExportRun l_CollectionsExportRun = NewComponent<ICollectionsExportRun>(CurrentUser);
			if (l_CollectionsExportRun != null)
			{
                base.CompList.Add(l_CollectionsExportRun, _COLLECTIONSEXPORTRUN);
			}

			return l_Result;
		}

	
        /// <summary>
        /// Clears the page marker and the three summary values after the base cleanup, so leftover
        /// summary text cannot reappear on a later load of the applet.
        /// </summary>
        protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(_CURRENTPAGE_State);
			ClearStateValue(_COMPLETIONTIME_State);
			ClearStateValue(_COMPLETIONSTATUS_State);
			ClearStateValue(_ELAPSEDTIME_State);
		}

        /// <summary>
        /// Entry page URL built from PagePath; used by InitView and
        /// RenderCreateCollectionsExportRun.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return PagePath + _COLLECTIONSEXPORTRUN_Page;
            }
        }

        /// <summary>
        /// Shows the entry page. CurrentPage is saved only when SetViewPage succeeds, so
        /// InitialLoad never branches on a page that was not shown.
        /// </summary>
        public override Result InitView()
        {
            Result l_Result = Result.Success;

            l_Result += SetViewPage(PageUrl);

            if (l_Result.IsSuccess)
            {
                SaveStateValue(_CURRENTPAGE_State, _COLLECTIONSEXPORTRUN_Page);
            }

            return l_Result;
        }
        
		#region Initial Load
        
        /// <summary>
        /// After a successful base load, branches on the CurrentPage state. On the entry page it
        /// disables Cancel. On the summary page it fills the elapsed time, completion time and
        /// status labels from state. For any other value it does nothing more.
        /// </summary>
        protected override Result InitialLoad()
		{
			Result l_Result = Result.Success;

			l_Result += base.InitialLoad();

			if (l_Result.IsSuccess)
			{
				String l_CurrentPage = NullDefault.StringDefault;
				l_CurrentPage = Welririx.Core.Converter.CastToString(this.GetStateValue(_CURRENTPAGE_State));

                //Sets Cancel button to disable for view
                //user does not have the ability to cancel a collections export run from view.
                //Run instead has to be cancelled through the schedule manager.
                if (l_CurrentPage.Equals(_COLLECTIONSEXPORTRUN_Page))
                    {
                        if (l_Result.IsSuccess)
                        {
                            // Queues a client command that disables the Cancel button; see
                            // DisableNavigationButton.
                            l_Result += DisableNavigationButton(_CANCEL_ControlId, true);
                        }
                        
                    }

				else if (l_CurrentPage.Equals(_SUMMARY_Page))
					l_Result += SetCollectionsExportRunCompletionTime();
				
			}

			return l_Result;
		
		}
		/// <summary>
		/// Handle Specialized Controls
		/// </summary>
		protected override Result InitialLoad(String p_UCCID)
		{
			Result l_Result = Result.Success;
             
			// Runs only for the progress user control. It disables all seven input controls, so
			// the parameters of a run already created can't be edited while progress is shown. A
			// null id or any other id returns Success with no change.
			if(p_UCCID != null && p_UCCID.IndexOf(_UCCPROGRESS_ControlId) >= 0)
			{
				String[] l_asControlID = 
								  { 
                                      _SETUPCODE_EditBox,
									  _COLLECTIONSSTATUS_EditBox,
									  _FROMAMOUNT_EditBox,
									  _TOAMOUNT_EditBox,
									  _COLLECTIONSSTATUSFROMDATE_EditBox,
                                      _COLLECTIONSSTATUSTODATE_EditBox,
									  _STARTDATETIME_ControlId
								  };

				foreach (String l_sControlID in l_asControlID)
				{
					// The setup code and collections status boxes also get ShowPopupWhenDisabled
					// set to false, so their lookup popups can't be opened while the boxes are
					// disabled.
					if(l_sControlID.Equals(_SETUPCODE_EditBox))
					   l_Result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(l_sControlID), "ShowPopupWhenDisabled", false));

                    if (l_sControlID.Equals(_COLLECTIONSSTATUS_EditBox))
                        l_Result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(l_sControlID), "ShowPopupWhenDisabled", false));
                    
					l_Result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(l_sControlID), "enabled", false));
				}
			}
			return l_Result;
		}
        
		#endregion

		#region Result Popup Responses

        /// <summary>
        /// Opens the setup lookup child applet, seeded with the component's current setup code, and
        /// registers OnCloseSetupCode as the callback that receives the selection.
        /// </summary>
        public Result OnPopupSelectSetupCode()
		{
            Result l_Result = Result.Success;

            ICollectionsExportRun l_CollectionsExportRun = CompList.GetByID(_COLLECTIONSEXPORTRUN) as ICollectionsExportRun;

			if (l_CollectionsExportRun != null)
			{
				l_Result += CallChildApplet(m_CollectionsExportSetupLookupMoniker,new EventDelegate(OnCloseSetupCode), 
					l_CollectionsExportRun.CollectionsExportSetup.Code);
			}
			else
			{
				l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CollectionsExport component is null in OnPopupSelectSetupCode()");
			}
			return l_Result;
		}

		/// <summary>
		/// Callback from the setup lookup. When the first returned item is a GridState, it takes
		/// the first selected row and puts that row's Code in the edit box. If p_Return is null,
		/// nothing happens and PerformToWindow is left unchanged.
		/// </summary>
		public Result OnCloseSetupCode(params object[] p_Return)
		{
			Result l_Result = Result.Success;
         
			if(p_Return != null)
			{
				if(p_Return.Length > 0 && p_Return[0] is GridState)
				{
					GridState l_gridstate = (GridState)p_Return[0];
					GridState.GridRow l_gridrow = l_gridstate.SelectedRows[0];

					ICollectionsExportRun l_objCollectionsExportRun = CompList.GetByID(_COLLECTIONSEXPORTRUN) as ICollectionsExportRun;

					if (l_objCollectionsExportRun != null)
					{

                        // The code goes only into the edit box. ValidateUserInputs later checks
                        // that box text against the loaded setups, so a code the user types by
                        // hand is checked in the same way.
                        l_Result += SetControlValueContaining(_SETUPCODE_EditBox, 
							Converter.CastToString(l_gridrow.Cells.GetByInternalColumnID("Code").Value));

					    // The setup key is stored on the component directly; it is not shown on
					    // the form.
					    l_objCollectionsExportRun.CollectionsExportSetup.CollectionsExportSetupKey =
							Converter.CastToInt(l_gridrow.Cells.GetByInternalColumnID("CollectionsExportSetupKey").Value);
					}
					else
					{
						l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CollectionsExport component is null in OnPopupSelectSetupCode()");
					}
				}
				// Set whenever any return data arrived, even when the first item was not a
				// GridState.
				PerformToWindow = true;
			}
			return l_Result;
		}
		#endregion
        
		#region Applet Events
		/// <summary>
		/// Export button handler. Each step runs only if the one before it succeeded: page control
		/// validation, setup code and amount checks, run creation, disabling Generate, then
		/// swapping in the progress control. Invalid input stops the chain with a successful
		/// Result, because the validators report problems through validation messages.
		/// </summary>
		public Result OnExportClick()
		{
			Result l_Result = Result.Success;
             
			ICollectionsExportRun l_objCollectionsExportRun = CompList.GetByID(_COLLECTIONSEXPORTRUN)
				as ICollectionsExportRun;

			if (l_objCollectionsExportRun != null)
			{
                if (ValidatePageControls())
                {
                    Boolean l_bIsValidSetupCode = false;

                    // The Result reports technical failures such as a failed load, while the out
                    // flag carries whether the inputs are valid. Both must be good before the run
                    // is created.
                    l_Result += ValidateUserInputs(out l_bIsValidSetupCode);

                    if (l_Result.IsSuccess)
                    {
                        if (l_bIsValidSetupCode)
                        {

                            l_Result += CreateCollectionsExportRun();

                            if (l_Result.IsSuccess)
                            {
                                // Disabling Generate after a successful creation keeps a second
                                // click from scheduling a duplicate run.
                                l_Result += DisableNavigationButton(_GENERATE_ControlId, true);

                                if (l_Result.IsSuccess)
                                {
                                    l_Result += SwapView(_UCCPROGRESS_ControlId, PagePath + _COLLECTIONSEXPORTRUNPROGRESS_UC);
                                }
                            }
                        }
                    }
                }
			}
			else
			{
				l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CollectionsExport component is null in OnExportClick()");
			}

			return l_Result;
		}

		public Result OnClickRefresh()
		{
			Result l_Result = Result.Success;

			// Rereads the run and switches to the summary or updates the progress text; see
			// RefreshCollectionsExportRun.
			l_Result += RefreshCollectionsExportRun();

			return l_Result;
		}
        
		public Result OnClickCancel()
		{
			// Asks the component to halt the current run; see HaltCollectionsExportRun.
			return HaltCollectionsExportRun();
		}

		public Result OnClickAddAnotherCollectionsExportRun()
		{
			Result l_Result = Result.Success;
            // Clears the component and goes back to the entry page, so a new run starts from empty
            // values.
            l_Result += RenderCreateCollectionsExportRun();
			return l_Result;
		}

		public Result OnClickCollectionsExportRunInfoviewer()
		{
			Result l_Result = Result.Success;
			
			ICollectionsExportRun l_objCollectionsExportRun = CompList.GetByID(_COLLECTIONSEXPORTRUN)
				as ICollectionsExportRun;
			
			if (l_objCollectionsExportRun != null)
			{
				// Opens the info viewer for the current run key. No close callback is registered,
				// because nothing is read back.
				l_Result += CallChildApplet(m_CollectionsExportRunInfoviewerAppletMoniker,null,
					l_objCollectionsExportRun.CollectionsExportRunKey);
			}
			else
			{
                    l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CollectionsExportRun component is null in OnClickCollectionsExportRunInfoviewer().");                    
			}
			return l_Result;
		}
        
        /// <summary>
        /// Handles Processing Method RadioButtonList Changed event
        /// </summary>
        /// <returns>Result.Success</returns>
        public Result OnProcessingMethodChange()
        {   // the value of the control is  0 = Run Now and 1 = Schedule For
            // Example: value "0" disables the start date control, and "1" enables it; any other
            // integer also enables it.
            if ((Int32.Parse((GetControlValue(ProcessmethodControlId)).ToString())) == 0)
                // if 0 disable the start dtime ctl 
                SetControlAttribute(_STARTDATETIME_ControlId, "Enabled", "enabled", "False");
            else
                // if 1 , enable 
                SetControlAttribute(_STARTDATETIME_ControlId, "Enabled", "enabled", "True");
            // Always reports Success; results from SetControlAttribute are not checked.
            return Result.Success;
        }

		#endregion

		#region Applet Method
		/// <summary>
		/// Goes to DB to re-read the generation run
		/// information (ie. handles user pressing the
		/// refresh key)
		/// </summary>
		/// <returns>Result</returns>
		private Result RefreshCollectionsExportRun()
		{
			Result l_Result = Result.Success;
			ICollectionsExportRun  l_objCollectionsExportRun = CompList.GetByID(_COLLECTIONSEXPORTRUN)
				as ICollectionsExportRun;

			if (l_objCollectionsExportRun != null)
			{
				// Reloads the run from its key. The status checks below still run if the load
				// fails, and the failure is kept in the returned Result.
				l_Result += l_objCollectionsExportRun.LoadByKey();

				// These nine statuses mean the run has ended, and they are exactly the statuses
				// CalculateCompletedValues turns into text. Any other status means the run is
				// pending or active, so Cancel stays available and the progress text is updated.
				if (l_objCollectionsExportRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.Completed  ||
					l_objCollectionsExportRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.Cancelled || 
					l_objCollectionsExportRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.CompletedWithErrors ||
                    l_objCollectionsExportRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.CompletedWithNoDataToRun ||
					l_objCollectionsExportRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.CompletedWithWarnings ||
					l_objCollectionsExportRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.TimedOut ||
					l_objCollectionsExportRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.HaltedBeforeRun ||
					l_objCollectionsExportRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.NoDataForRun ||
					l_objCollectionsExportRun.Schedule.LastInvocationStatus == BatchTaskLastInvocationStatus.UnhandledException)
				{
					l_Result += CalculateCompletedValues();
				}

				else
				{
					// Passing false re-enables Cancel, which InitialLoad disabled on the entry
					// page, while the run is still active.
					l_Result += DisableNavigationButton(_CANCEL_ControlId, false);

					if (l_Result.IsSuccess)
					{
						l_Result += ProcessScheduleStatus();
					}
				}

			}
			else
			{
				l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CollectionsExportRun component is null in RefreshRegularBillRun");
			}
			return l_Result;
		}


		/// <summary>
		/// Moves the view to the summary page and stores the elapsed time, completion time and a
		/// status sentence in state. SetCollectionsExportRunCompletionTime copies them into the
		/// labels on the next InitialLoad.
		/// </summary>
		private Result CalculateCompletedValues()
		{
			Result l_Result = Result.Success;
			ICollectionsExportRun l_objCollectionsExportRun = CompList.GetByID(_COLLECTIONSEXPORTRUN) as ICollectionsExportRun;
			if (l_objCollectionsExportRun != null)
			{
				l_Result += SetViewPage(PagePath + _SUMMARY_Page);

				if (l_Result.IsSuccess)
				{
					SaveStateValue(_CURRENTPAGE_State, _SUMMARY_Page);
				}

				Double l_dMinutesElapsed = NullDefault.DoubleDefault;
				DateTime l_dtCompletionTime = NullDefault.DateTimeDefault;

				l_Result += GetTotalTimeElapsed(l_objCollectionsExportRun, out l_dtCompletionTime, out l_dMinutesElapsed);

				if (l_Result.IsSuccess)
				{
					// Example: 135.2 minutes gives Floor(135.2/60) = 2 hours and Ceiling(135.2 %
					// 60) = Ceiling(15.2) = 16 minutes, so the text is "2 Hours and 16 Minutes"; 0
					// minutes gives "0 Hours and 0 Minutes".
					Double l_iHoursElapsed = Math.Floor(l_dMinutesElapsed/60);
					Double l_iMinutesElapsed = Math.Ceiling(l_dMinutesElapsed % 60);
                    
					String l_strTimeElapsed = l_iHoursElapsed+" Hours and "+l_iMinutesElapsed+" Minutes";

					SaveStateValue(_ELAPSEDTIME_State, l_strTimeElapsed);
					// Stored with DateTime.ToString, so the label shows the server's current
					// culture format.
					SaveStateValue(_COMPLETIONTIME_State, l_dtCompletionTime.ToString());
                     
					String l_strStatus = "";

					// Each text is a sentence ending. A status outside these nine cases leaves the
					// text empty.
					switch(l_objCollectionsExportRun.Schedule.LastInvocationStatus)
					{

						case BatchTaskLastInvocationStatus.Completed:
							l_strStatus = "successfully completed.";
							break;
						case BatchTaskLastInvocationStatus.CompletedWithErrors:
							l_strStatus = "completed with errors.";
							break;
						case BatchTaskLastInvocationStatus.CompletedWithWarnings:
							l_strStatus = "completed with warnings.";
							break;
						case BatchTaskLastInvocationStatus.Cancelled:
							l_strStatus = "was cancelled.";
							break;
						case BatchTaskLastInvocationStatus.HaltedBeforeRun:
							l_strStatus = "was cancelled before run.";
							break;
						case BatchTaskLastInvocationStatus.NoDataForRun:
							l_strStatus = "had no run data.";
							break;
                        case BatchTaskLastInvocationStatus.CompletedWithNoDataToRun:
                            l_strStatus = "had no jobs to run.";
                            break;
						case BatchTaskLastInvocationStatus.TimedOut:
							l_strStatus = "timed out before completion.";
							break;
						case BatchTaskLastInvocationStatus.UnhandledException:
							l_strStatus = "had an unhandled exception.";
							break;

					}

					SaveStateValue(_COMPLETIONSTATUS_State, l_strStatus);

				}

			}
			else
			{
				l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CollectionsExportRun component is null in CalculateCompletedValues");
			}

			return l_Result;
		}

    
		/// <summary>
		/// Turns the schedule's task status into the progress text: Running shows "Running...",
		/// Deactivated, Dormant or Unknown show " ...Scheduled.", Waiting shows "Intializing...",
		/// and HaltRequested or Halted show "Halting...". Any other status writes the default
		/// string. The single | evaluates every comparison but gives the same result as ||.
		/// </summary>
		private Result ProcessScheduleStatus()
		{
			Result l_Result = Result.Success;
            
			ICollectionsExportRun l_objCollectionsExportRun = CompList.GetByID(_COLLECTIONSEXPORTRUN)
				as ICollectionsExportRun;
			if (l_objCollectionsExportRun != null)
			{
				String l_strStatus = NullDefault.StringDefault;
				if (l_objCollectionsExportRun.Schedule.TaskStatus == BatchTaskStatus.Running)
				{
					l_strStatus = "Running...";
				}
				else if ((l_objCollectionsExportRun.Schedule.TaskStatus == BatchTaskStatus.Deactivated) |
					(l_objCollectionsExportRun.Schedule.TaskStatus == BatchTaskStatus.Dormant) |
					(l_objCollectionsExportRun.Schedule.TaskStatus == BatchTaskStatus.Unknown) ) 
				{
					l_strStatus = " ...Scheduled.";
				}
				else if(l_objCollectionsExportRun.Schedule.TaskStatus == BatchTaskStatus.Waiting)
				{
					l_strStatus = "Intializing...";
				}
				else if ((l_objCollectionsExportRun.Schedule.TaskStatus == BatchTaskStatus.HaltRequested) |
					(l_objCollectionsExportRun.Schedule.TaskStatus == BatchTaskStatus.Halted))
				{
					l_strStatus = "Halting...";
				} 


				l_Result += SetControlValueContaining(_PERCENTPROGRESS_ControlId, l_strStatus);

                // Keeps the component's in-memory export start date equal to the schedule's
                // starting date.
                l_objCollectionsExportRun.ExportStartDate = l_objCollectionsExportRun.Schedule.TimeSchedule.StartingDate;
                
			}
			else
			{
				l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CollectionsExportRun component is null in ProcessScheduleStatus");
			}

			return l_Result;
		}

		/// <summary>
		/// Writes a fixed "Running..." text into the progress label when the component is found.
		/// </summary>
		private Result CalculateRunningValues()
		{
			Result l_Result = Result.Success;
			ICollectionsExportRun l_objCollectionsExportRun = CompList.GetByID(_COLLECTIONSEXPORTRUN)
				as ICollectionsExportRun;

			if (l_objCollectionsExportRun != null)
			{
				String l_strStatus = "Running...";

				l_Result += SetControlValueContaining(_PERCENTPROGRESS_ControlId, l_strStatus);
			}
			else
			{
				l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "BillRun component is null in ProcessScheduleStatus");
			}

			return l_Result;
		}

		private Result RenderCreateCollectionsExportRun()
		{
			Result l_Result = Result.Success;
			ICollectionsExportRun l_objCollectionsExportRun = CompList.GetByID(_COLLECTIONSEXPORTRUN)
				as ICollectionsExportRun;

			if(l_objCollectionsExportRun != null)
			{
				// Clears the component so the next run does not inherit values from the previous
				// one. If the component is missing, the view is not changed.
				l_Result += l_objCollectionsExportRun.Clear();
			}
			else
			{
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CollectionsExportRun component is null in RenderCreatedelinquencyRun().");
			}

			if (l_Result.IsSuccess)
			{
				l_Result += SetViewPage(PageUrl);
			}

			if (l_Result.IsSuccess)
			{
                SaveStateValue(_CURRENTPAGE_State, _COLLECTIONSEXPORTRUN_Page);
			}

			return l_Result;
		}
		
		/// <summary>
		/// Loads the run first if needed, then asks it to halt. HaltThisRun can set l_bHaltJobs to
		/// false and return a status text. In that case the text is shown in an information box,
		/// because an empty control id makes DisplayMessage open a message box. DisplayMessage
		/// treats that text as a local string resource id.
		/// </summary>
		private Result HaltCollectionsExportRun()
		{
			Result l_Result = Result.Success;

			Boolean l_bHaltJobs = true;
			String l_strCancelStatus = NullDefault.StringDefault;
			ICollectionsExportRun l_objCollectionsExportRun = CompList.GetByID(_COLLECTIONSEXPORTRUN)
				as ICollectionsExportRun;
			if (l_objCollectionsExportRun != null)
			{
				if(! l_objCollectionsExportRun.IsLoaded)
				{
					l_Result += l_objCollectionsExportRun.LoadByKey();
				}

				l_Result += l_objCollectionsExportRun.HaltThisRun(ref l_strCancelStatus, ref l_bHaltJobs);

				if(! l_bHaltJobs && ! l_strCancelStatus.Trim().Equals(NullDefault.StringDefault))
				{
					l_Result += DisplayMessage(l_strCancelStatus, NullDefault.StringDefault);
				}
			}
            else
            {
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CollectionsExportRun component is null in HaltCollectionsExportRun().");
            }
                 
            return l_Result;
		}

		private Result SetCollectionsExportRunTimeSchedule()
		{
			Result l_Result = Result.Success;

			DateTime l_ThisDateTime = NullDefault.DateTimeDefault;
			// Reads the start date form control through GetFormControlValue. A null control value
			// or a cast failure ends the method with that error Result.
			l_Result += GetFormControlValue(_STARTDATETIME_ControlId, ref l_ThisDateTime);

			if (l_Result.IsSuccess)
			{
				// An empty start date, held as the NullDefault sentinel, means start at the
				// server's current time.
				if (l_ThisDateTime.Equals(NullDefault.DateTimeDefault)) //when start datetime is empty 
					l_ThisDateTime = ServerApplication.GetDateNow();
					
				// The extension can replace the date through the ref argument; a failing Result
				// stops the schedule from being filled.
				l_Result += l_ThisDateTime.VerifyScheduleDate(ref l_ThisDateTime);
				

				if (l_Result.IsSuccess)
				{
					ICollectionsExportRun l_objCollectionsExportRun = CompList.GetByID(_COLLECTIONSEXPORTRUN) as ICollectionsExportRun;
					if(l_objCollectionsExportRun != null)
					{
                        l_objCollectionsExportRun.Schedule.TimeSchedule.StartingDate = l_ThisDateTime;
						// Unlike SetToRunNow, this path also clears WeekOfMonth and leaves
						// ScheduleStatus untouched.
						l_objCollectionsExportRun.Schedule.TimeSchedule.ScheduleType = TimeScheduleType.SpecifiedFrequency;
                        l_objCollectionsExportRun.Schedule.TimeSchedule.WeekOfMonth = WeekOfMonth.Unspecified;
						l_objCollectionsExportRun.InitiatedDateTime = ServerApplication.GetDateNow();
						l_objCollectionsExportRun.InitiatedBy.EmployeeID = base.CurrentUser.Employee.EmployeeID;
					}
					else
					{
						l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CollectionsExportRun component is null in SetCollectionsExportRunTimeSchedule().");
					}
				}
			}
			return l_Result;
		}

		/// <summary>
		/// Reads the decorated control and converts it with Convert.ToDateTime. A null value gives
		/// NOTFOUNDControl. Only InvalidCastException is turned into an EXCEPTIONSystem Result;
		/// other exceptions reach the caller.
		/// </summary>
		private Result GetFormControlValue(String p_ControlID, ref DateTime p_ControlValue)
		{
			Result l_Result = Result.Success;

			try
			{
				object l_objReturned = GetControlValue(GetDecoratedName(p_ControlID));

				if (l_objReturned != null)
				{
					p_ControlValue = Convert.ToDateTime(l_objReturned);
				}
				else
				{
					l_Result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control " + p_ControlID +
                        " value is null in GetFormControlValue");
				}
			}
			catch (InvalidCastException e)
			{
				l_Result += new Result(this, AppletResultCodes.EXCEPTIONSystem, ResultSeverity.Error, 
                    "Invalid Cast Exception", e);
			}

			return l_Result;
		}


        /// <summary>
        /// The amounts are optional: when both equal NullDefault.DecimalDefault they pass.
        /// Otherwise To must be strictly greater than From. For example, From 50 with To 200
        /// passes, while From 200 with To 50, or From 100 with To 100, fails and shows
        /// INVALIDAMOUNTS on the From box.
        /// </summary>
        private Boolean ValidateAmounts()
		{
            Boolean l_IsValid = true;

			// The unboxing casts require each control value to be a boxed Decimal.
			Decimal l_dFromAmount = (Decimal)GetControlValueContaining(_FROMAMOUNT_EditBox);
			Decimal l_dToAmount = (Decimal)GetControlValueContaining(_TOAMOUNT_EditBox);

            //amount information is optional, if either are filled out validation is needed.(no null values)
            if (l_dFromAmount != NullDefault.DecimalDefault
                || l_dToAmount != NullDefault.DecimalDefault)
            {
                // 'To' amount can't be lower than from amount.
                // 'To' amount may be contain value 0, starting amount will never contain 0.
                if (l_dToAmount > l_dFromAmount){}
                else
                    l_IsValid = false;

            }

            if (!l_IsValid)
            {
                 DisplayMessage("INVALIDAMOUNTS", base.GetDecoratedName(_FROMAMOUNT_EditBox));
            }

            return l_IsValid;


		}


		/// <summary>
		/// Loads a localized string by message id. An empty control id shows it in an information
		/// message box; otherwise it becomes a validation message on the given control. A failed
		/// load or display adds FAILGeneric.
		/// </summary>
		private Result DisplayMessage(String p_sMessageID, String p_sControlID)
		{
			Result l_Result = Result.Success;

			String l_sMessage = NullDefault.StringDefault;

			l_Result += ServerApplication.Strings.LoadLocalString(ref l_sMessage, this, p_sMessageID);
            
			if (l_Result.IsSuccess)
			{
				if (p_sControlID.Equals(NullDefault.StringDefault))
				{
                    l_Result += OpenMessageBox(l_sMessage, CmdShowMessageBox.MessageBoxType.Information);
				}
				else
				{
					l_Result += Page.AddCommand(new CmdSetValidationMsg(p_sControlID, l_sMessage));
				}

				if(! l_Result.IsSuccess)
				{
                    l_Result += new Result(this, AppletResultCodes.FAILGeneric, ResultSeverity.Error, 
                        "Display Message failed. in DisplayMessage().");
				}
			}
			else
			{
                l_Result += new Result(this, AppletResultCodes.FAILGeneric, ResultSeverity.Error, 
                    "Unable to read resource file in DisplayMessage().");
			}

			return l_Result;
		}

        /// <summary>
        /// Reads the batch config for this task node, then sets the timing: run now for method 0,
        /// otherwise the start date from the form. It then fills server, task name, task type and
        /// moniker, and schedules the run with the configured commit number. A run-now run is also
        /// enqueued with the batch manager right away. On success the start date is written back to
        /// the form and a confirmation showing that date is displayed.
        /// </summary>
        private Result CreateCollectionsExportRun()
		{
			Result l_Result = Result.Success;
			
			Hashtable l_hshBatchManagerConfigInfo = new Hashtable();
			ICollectionsExportRun l_objCollectionsExportRun = CompList.GetByID(_COLLECTIONSEXPORTRUN) as ICollectionsExportRun;
			if (l_objCollectionsExportRun != null)
			{
				l_Result += l_objCollectionsExportRun.GetBillingBatchManagerConfigInfo(_TASKNAME_XMLNode, ref l_hshBatchManagerConfigInfo);
				if (l_Result.IsSuccess)
				{
					// Process method check
					if ((Int32.Parse((GetControlValue(ProcessmethodControlId)).ToString())) == 0)
						// if 0 run now.
						l_Result += SetToRunNow();
                    
					else
						// if 1 then schedule.
                        l_Result += SetCollectionsExportRunTimeSchedule();
                    

					if (l_Result.IsSuccess)
					{
						// The commit number comes from the same config table and is passed to
						// ScheduleCollectionsExportRun.
						int l_CommitNumberValue = Converter.CastToInt(l_hshBatchManagerConfigInfo["CommitNumber"]);

						l_objCollectionsExportRun.Schedule.Server.ServerKey = Converter.CastToInt(
							l_hshBatchManagerConfigInfo["ServerKey"]);
						l_objCollectionsExportRun.Schedule.Task.TaskName = Converter.CastToString(
							l_hshBatchManagerConfigInfo["TaskName"]);
						l_objCollectionsExportRun.Schedule.Task.TaskType = "1";
						l_objCollectionsExportRun.Schedule.Task.Moniker = _RUNMoniker;

						l_Result += l_objCollectionsExportRun.ScheduleCollectionsExportRun(l_CommitNumberValue);

						// The processing method is read again here, so only a run-now request is
						// pushed to the batch manager queue at once; a scheduled run is only saved
						// through ScheduleCollectionsExportRun.
						if (l_Result.IsSuccess && 
                            Int32.Parse((GetControlValue(ProcessmethodControlId)).ToString()) == 0)
						{                            
							BatchManagerProxy.EnqueueWelririxBatchTask(l_objCollectionsExportRun.Schedule); 
						}

						if (l_Result.IsSuccess)
						{
							l_Result += SetControlValueContaining(_STARTDATETIME_ControlId, 
                                l_objCollectionsExportRun.Schedule.TimeSchedule.StartingDate);

							// Resource id: LoadLocalString replaces it with the localized text
							// through the ref argument, and the starting date is appended to that
							// text.
							String l_strScheduled = "SUCCESSFULLScheduled";

							l_Result += LoadLocalString(ref l_strScheduled, l_strScheduled);

							l_Result += OpenMessageBox(l_strScheduled + 
                                l_objCollectionsExportRun.Schedule.TimeSchedule.StartingDate, CmdShowMessageBox.MessageBoxType.Information);

						}
					}
					else
					{
                        // Added when the run-now or schedule step failed, on top of any error that
                        // step already reported.
                        l_Result += new Result(this, AppletResultCodes.FAILGeneric, ResultSeverity.Error,
                            "Error creating CollectionsExport Run Time Schedule in CreateCollectionsExportRun");
					}
				}
			}
			else
			{
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CollectionsExportRun component is null in CreateCollectionsExportRun().");                    
			}
            
			return l_Result;
		}

        /// <summary>
        /// Prepares an immediate run. The start uses DateTime.Now on this machine, while
        /// InitiatedDateTime uses ServerApplication.GetDateNow(). The schedule is marked Active.
        /// </summary>
        private Result SetToRunNow()
        {
            Result l_Result = Result.Success;

            ICollectionsExportRun l_objCollectionsExportRun = CompList.GetByID(_COLLECTIONSEXPORTRUN)
                as ICollectionsExportRun;
            if (l_objCollectionsExportRun != null)
            {
                l_objCollectionsExportRun.Schedule.TimeSchedule.StartingDate = DateTime.Now;
                l_objCollectionsExportRun.Schedule.TimeSchedule.ScheduleType = TimeScheduleType.SpecifiedFrequency;
                l_objCollectionsExportRun.Schedule.ScheduleStatus = Welririx.Core.BatchProcessing.BatchScheduleStatus.Active;
                l_objCollectionsExportRun.InitiatedDateTime = ServerApplication.GetDateNow();
                l_objCollectionsExportRun.InitiatedBy.EmployeeID = base.CurrentUser.Employee.EmployeeID;

            }

            else
            {
                l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CollectionsExport component is null in SetToRunNow");

            }


            return l_Result;
        }

		/// <summary>
		/// Elapsed time is ExportEndDate minus ExportStartDate when the end is not earlier than the
		/// start. Otherwise it keeps the initial TimeSpan from
		/// NullDefault.DateTimeDefault.TimeOfDay. Example: start 09:00 and end 11:15 give 135
		/// minutes. The result is always Success.
		/// </summary>
		private Result GetTotalTimeElapsed(ICollectionsExportRun p_objCollectionsExportRun, 
                                            out DateTime p_CompletionTime, out Double p_MinutesElapsed)
		{
			Result l_Result = Result.Success;
			DateTime l_objStartTime = NullDefault.DateTimeDefault;
			DateTime l_objEndTime = NullDefault.DateTimeDefault;
			TimeSpan l_ElapsedTime = NullDefault.DateTimeDefault.TimeOfDay;            

			l_objStartTime = p_objCollectionsExportRun.ExportStartDate;
			l_objEndTime = p_objCollectionsExportRun.ExportEndDate;
			if (DateTime.Compare(l_objEndTime, l_objStartTime) != -1)
				l_ElapsedTime = l_objEndTime - l_objStartTime;

			p_MinutesElapsed = l_ElapsedTime.TotalMinutes;
			p_CompletionTime = l_objEndTime;
			return l_Result;
		}


        /// <summary>
        /// Loads every setup and compares the edit box text with each setup's Code using an exact,
        /// case-sensitive Equals. An empty code is accepted. A code that matches no setup shows
        /// INVALIDSETUPCODE on the setup box. A null collection or a failed load returns an error
        /// Result and leaves the flag false.
        /// </summary>
        private Result ValidateUserInputs(out Boolean p_bIsValidSetupCode)
        {
            Result l_Result = Result.Success;
            p_bIsValidSetupCode = false;

            ICollectionsExportSetupCollection l_ObjSetupColl = 
                    base.NewComponent<ICollectionsExportSetupCollection>(base.CurrentUser);

            if (l_ObjSetupColl != null)
                {
                    l_Result += l_ObjSetupColl.Load();
                       

                    if (l_Result.IsSuccess) 
                        {
                            String l_strSetupCode = 
                               Converter.CastToString(GetControlValueContaining(_SETUPCODE_EditBox));
                            
                            if (l_strSetupCode.Trim().Length > 0)
                                {
                                    // When user selects from the popup, the value returned is the code.
                                    foreach (ICollectionsExportSetup obj in l_ObjSetupColl)                                
                                        {
                                    
                                            if (obj.Code.Equals(l_strSetupCode))	                
                                                {
                                                    p_bIsValidSetupCode = true;
                                                    break;
                                                }			
                             
                                        }

                                    if (!p_bIsValidSetupCode)
                                        {
                                            DisplayMessage("INVALIDSETUPCODE", 
                                            base.GetDecoratedName(_SETUPCODE_EditBox)); 	
                                        }
                                }
                            else
                                {
                                    // an empty setup code is allowed
                                    p_bIsValidSetupCode = true;
                                }
                            
                        } 
            }
            else
                {
                    l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "CollectionsExportSetup component is null in ValidateUserInputs().");                    
                }

     
            if (l_Result.IsSuccess)
            {
                // The non-short-circuit & always runs ValidateAmounts here, so setup code and
                // amount messages can appear together.
                p_bIsValidSetupCode = p_bIsValidSetupCode & ValidateAmounts();    
            }
            
            return l_Result;
        }
        
        /// <summary>
        /// Queues a client command; p_Disable true disables the named button and false enables it
        /// again.
        /// </summary>
        private Result DisableNavigationButton(String p_BtnName, Boolean p_Disable)
        {
            Result l_Result = Result.Success;

            l_Result += Page.AddCommand(new CmdSetInternalButtonDisabled(p_BtnName, p_Disable));

            return l_Result;
        }

		/// <summary>
		/// Copies the three stored summary strings into the elapsed time, completed time and
		/// completion status labels, in that order. The first missing label stops the method with
		/// NOTFOUNDControl and leaves the later labels unset.
		/// </summary>
		private Result SetCollectionsExportRunCompletionTime()
		{
			Result l_Result = Result.Success;

			Label l_lblElapsedTime = FindControl(_ELAPSEDTIME_ControlId ) as Label;
			if (l_lblElapsedTime != null)
			{
				l_lblElapsedTime.Text = Welririx.Core.Converter.CastToString(this.GetStateValue(_ELAPSEDTIME_State));
			}
			else
			{
                l_Result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error,
                    "lblElapsedTime was not found in SetCollectionsExportRunCompletionTime()");
			}
	
			if (l_Result.IsSuccess)
			{
				Label l_lblCompletedTime = FindControl(_COMPLETEDTIME_ControlId ) as Label;
				if (l_lblCompletedTime != null)
				{
					l_lblCompletedTime.Text = Welririx.Core.Converter.CastToString(this.GetStateValue(_COMPLETIONTIME_State));
				}
				else
				{
                    l_Result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error,
                        "lblCompletedTime was not found in SetCollectionsExportRunCompletionTime().");
				}
			}

			if (l_Result.IsSuccess)
			{
				Label l_lblCompletionStatus = FindControl(_COMPLETEDSTATUS_ControlId ) as Label;
				if (l_lblCompletionStatus != null)
				{
					l_lblCompletionStatus.Text = Welririx.Core.Converter.CastToString(this.GetStateValue(_COMPLETIONSTATUS_State));
				}
				else
				{
                    l_Result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error,
                        "lblCompletionStatus was not found in SetCollectionsExportRunCompletionTime().");
				}
			}
			
			return l_Result;
        }

		#endregion
    }
}
