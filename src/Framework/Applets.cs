// Welririx applets: the server-side controllers kept per browser session, their host, the
// search and info viewer applets, and the dynamic GUI the info viewer builds its tabs with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.ServerApplication;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
    /// <summary>
    /// An applet method that another applet, a message box or a child hands its answer to.
    /// </summary>
    public delegate Result EventDelegate(params object[] p_aobjArgs);
}

namespace Welririx.UI.Web
{
    /// <summary>
    /// The applets of one browser session, by id.
    /// </summary>
    public static class AppletHost
    {
        /// <summary>
        /// Session key of the dictionary that holds this session's applets by ID.
        /// </summary>
        private const string _SESSIONKey = "Welririx.Applets";

        /// <summary>
        /// The first call in a session stores a new empty dictionary, so later calls see the same
        /// one. An applet stays there until Remove or the end of the session.
        /// </summary>
        private static Dictionary<int, VisualApplet> Applets(HttpSessionState p_objSession)
        {
            Dictionary<int, VisualApplet> l_objApplets = p_objSession[_SESSIONKey] as Dictionary<int, VisualApplet>;
            if (l_objApplets == null) p_objSession[_SESSIONKey] = l_objApplets = new Dictionary<int, VisualApplet>();
            return l_objApplets;
        }

        /// <summary>
        /// Gives null when the id is not an integer or no applet has it, as with a missing or stale
        /// aid. Controls.Page then sends the user back to the start page.
        /// </summary>
        public static VisualApplet Find(HttpContext p_objContext, string p_sID)
        {
            VisualApplet l_objApplet;
            int l_iID;
            return Int32.TryParse(p_sID, out l_iID) && Applets(p_objContext.Session).TryGetValue(l_iID, out l_objApplet) ? l_objApplet : null;
        }

        /// <summary>
        /// Creates an applet from its moniker (its full type name) and sets its default values.
        /// </summary>
        internal static VisualApplet Create(HttpContext p_objContext, string p_sMoniker, out Result p_objResult)
        {
            // Only types of this assembly are searched, and the moniker must be the full type
            // name. Abstract types and non-applets are refused below. Activator needs a public
            // parameterless constructor.
            Type l_objType = typeof(AppletHost).Assembly.GetType(p_sMoniker);
            if (l_objType == null || !typeof(VisualApplet).IsAssignableFrom(l_objType) || l_objType.IsAbstract)
            {
                p_objResult = new Result(null, 1, ResultSeverity.Error, "No applet " + p_sMoniker + ".");
                return null;
            }
            Dictionary<int, VisualApplet> l_objApplets = Applets(p_objContext.Session);
            VisualApplet l_objApplet = (VisualApplet)Activator.CreateInstance(l_objType);
            // The new ID is one past the highest in use. For example, keys {1, 3} give 4, and no
            // keys give 1. A freed number below the highest is not reused, while a freed highest
            // number is.
            l_objApplet.ID = l_objApplets.Count == 0 ? 1 : l_objApplets.Keys.Max() + 1;
            // The user is set and the applet registered before SetDefaultValues, so defaults can
            // read CurrentUser. If the defaults fail, the applet still stays in the session.
            l_objApplet.CurrentUser = CurrentUser.SignedIn();
            l_objApplets.Add(l_objApplet.ID, l_objApplet);
            p_objResult = l_objApplet.RunSetDefaultValues();
            return l_objApplet;
        }

        /// <summary>
        /// Starts a top-level applet: created, then InitView(); gives the link to its view.
        /// </summary>
        public static string Start(HttpContext p_objContext, string p_sMoniker, out Result p_objResult)
        {
            VisualApplet l_objApplet = Create(p_objContext, p_sMoniker, out p_objResult);
            // InitView runs only when creation and defaults succeeded. The link is returned only
            // if InitView also succeeded; otherwise the caller gets null and shows the result's
            // message.
            if (l_objApplet != null && p_objResult.IsSuccess) p_objResult += l_objApplet.InitView();
            return l_objApplet != null && p_objResult.IsSuccess ? l_objApplet.ViewLink : null;
        }

        internal static void Remove(HttpContext p_objContext, VisualApplet p_objApplet)
        {
            Applets(p_objContext.Session).Remove(p_objApplet.ID);
        }
    }

    /// <summary>
    /// The start page: it lists the top-level applets; choosing one (?applet=moniker) starts it and shows its view.
    /// </summary>
    public class StartPage : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label lblMessage;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // A "timeout" query value shows the expiry message.
            if (Request.QueryString["timeout"] != null) lblMessage.Text = "The screen you were on has expired; start it again.";
            // Without an "applet" value, the page only lists the applets.
            if (Request.QueryString["applet"] == null) return;
            Result l_objResult;
            string l_sLink = AppletHost.Start(Context, Request.QueryString["applet"], out l_objResult);
            // Response.Redirect(url) ends the response, so the message line below runs only when
            // starting failed.
            if (l_sLink != null) Response.Redirect(l_sLink);
            lblMessage.Text = HttpUtility.HtmlEncode(l_objResult.Message);
        }
    }

    /// <summary>
    /// The business components of an applet, by id.
    /// </summary>
    public class ComponentList
    {
        private readonly Dictionary<string, object> m_objComponents = new Dictionary<string, object>();

        /// <summary>
        /// Adding an id that is already present replaces the earlier component.
        /// </summary>
        public Result Add(object p_objComponent, string p_sID)
        {
            m_objComponents[p_sID] = p_objComponent;
            return Result.Success;
        }

        public object GetByID(string p_sID)
        {
            object l_objComponent;
            return m_objComponents.TryGetValue(p_sID, out l_objComponent) ? l_objComponent : null;
        }

        /// <summary>
        /// Null both for an unknown id and for a component that is not a T.
        /// </summary>
        public T GetById<T>(string p_sID) where T : class { return GetByID(p_sID) as T; }
    }

    /// <summary>
    /// The context of the event being raised: the id of the control that raised it.
    /// </summary>
    public class ViewContext
    {
        /// <summary>
        /// RaiseEvent sets this before invoking the method, so the handler can tell which control
        /// raised it.
        /// </summary>
        public string SourceID { get; internal set; }
    }

    /// <summary>
    /// A server-side controller of a view. It is created from its moniker, then SetDefaultValues(),
    /// then InitView(...); SetViewPage names the page that shows it.
    /// </summary>
    public abstract class VisualApplet
    {
        #region Fields
        /// <summary>
        /// Per-applet values. Grid keeps its pager here under "Pager:" plus its UniqueID, and
        /// CleanUpStateSettings clears all of them on close.
        /// </summary>
        private readonly Dictionary<string, object> m_objState = new Dictionary<string, object>();
        /// <summary>
        /// Commands that Controls.Page passes here before redirecting. The next page's OnPreRender
        /// takes and applies them first.
        /// </summary>
        private readonly List<Command> m_objKeptCommands = new List<Command>();
        /// <summary>
        /// Parent's posted form, saved when a child's view becomes the redirect target. It is
        /// handed out once, by TakeSavedForm.
        /// </summary>
        private NameValueCollection m_objSavedForm;
        /// <summary>
        /// Pending answer handler; only one message box answer can be waiting.
        /// </summary>
        private EventDelegate m_objMessageBoxDelegate;
        /// <summary>
        /// Handler the parent gave to CallChildApplet. CloseApplet hands it to the parent along
        /// with the return values.
        /// </summary>
        private EventDelegate m_objOnClose;
        private object[] m_aobjChildReturn;
        private EventDelegate m_objChildReturnDelegate;
        private string m_sViewUrl;
        #endregion Fields

        #region Properties
        internal int ID { get; set; }
        internal VisualApplet Parent { get; private set; }
        /// <summary>
        /// Container id to user control url. Controls.Page reloads each entry on every request, and
        /// SetViewPage empties the map.
        /// </summary>
        internal Dictionary<string, string> Views { get; private set; }

        protected abstract string PageUrl { get; }
        protected string PagePath { get { return "~/Billing"; } }
        public CurrentUser CurrentUser { get; internal set; }
        public ComponentList CompList { get; private set; }
        public Welririx.UI.Web.Controls.Page Page { get; private set; }
        public ViewContext VContext { get; private set; }
        public bool PerformToWindow { get; set; }

        /// <summary>
        /// Only meaningful once SetViewPage or OpenWindow has set the url. For example, with ID 4
        /// the link is the absolute form of the view url plus "?aid=4", which Controls.Page uses to
        /// find the applet again.
        /// </summary>
        internal string ViewLink
        {
            get { return VirtualPathUtility.ToAbsolute(m_sViewUrl) + "?aid=" + ID; }
        }
        #endregion Properties

        protected VisualApplet()
        {
            CompList = new ComponentList();
            Views = new Dictionary<string, string>();
            VContext = new ViewContext();
        }

        #region Overridables
        protected virtual Result SetDefaultValues() { return Result.Success; }
        protected virtual void CleanUpStateSettings() { m_objState.Clear(); }
        protected virtual Result InitialLoad() { return Result.Success; }
        protected virtual Result InitialLoad(string p_sUCCID) { return Result.Success; }
        /// <summary>
        /// The default InitView shows PageUrl.
        /// </summary>
        public virtual Result InitView() { return SetViewPage(PageUrl); }
        #endregion Overridables

        #region Framework
        /// <summary>
        /// These wrappers let AppletHost and Controls.Page call the protected overridables.
        /// </summary>
        internal Result RunSetDefaultValues() { return SetDefaultValues(); }
        internal Result RunInitialLoad() { return InitialLoad(); }
        internal Result RunInitialLoad(string p_sUCCID) { return InitialLoad(p_sUCCID); }

        internal void Attach(Welririx.UI.Web.Controls.Page p_objPage) { Page = p_objPage; }

        /// <summary>
        /// One-shot: the field is cleared, so only the first request after returning gets the saved
        /// form.
        /// </summary>
        internal NameValueCollection TakeSavedForm()
        {
            NameValueCollection l_objForm = m_objSavedForm;
            m_objSavedForm = null;
            return l_objForm;
        }

        internal void KeepCommands(List<Command> p_objCommands) { m_objKeptCommands.AddRange(p_objCommands); }

        /// <summary>
        /// Copies, then clears, so each kept command is applied once.
        /// </summary>
        internal List<Command> TakeKeptCommands()
        {
            List<Command> l_objCommands = new List<Command>(m_objKeptCommands);
            m_objKeptCommands.Clear();
            return l_objCommands;
        }

        /// <summary>
        /// Raises a public applet method by name: one without parameters, one that takes params object[],
        /// or an info viewer's (key, window closed).
        /// </summary>
        internal Result RaiseEvent(string p_sSourceID, string p_sMethod, object[] p_aobjArgs, Button p_objButton)
        {
            // SourceID is set before any lookup, so a handler reads the control that raised it.
            VContext.SourceID = p_sSourceID;
            // Only public instance methods with that name that return Result are tried, in the
            // order reflection lists them. The first one whose parameters fit one of the three
            // shapes below is invoked.
            foreach (MethodInfo l_objMethod in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == p_sMethod && m.ReturnType == typeof(Result)))
            {
                ParameterInfo[] l_aobjParameters = l_objMethod.GetParameters();
                object[] l_aobjValues = null;
                // A parameterless method ignores the arguments. A params object[] method gets them
                // whole, for example {"tab1"} from a tab click. A two-parameter method whose
                // second is bool gets the navigation key and false.
                if (l_aobjParameters.Length == 0) l_aobjValues = new object[0];
                else if (l_aobjParameters.Length == 1 && l_aobjParameters[0].ParameterType == typeof(object[])) l_aobjValues = new object[] { p_aobjArgs };
                else if (l_aobjParameters.Length == 2 && l_aobjParameters[1].ParameterType == typeof(bool)) l_aobjValues = new object[] { NavigationKey(p_objButton, p_sMethod), false };
                // Other parameter shapes are skipped rather than invoked.
                if (l_aobjValues == null) continue;
                try
                {
                    return (Result)l_objMethod.Invoke(this, l_aobjValues);
                }
                catch (TargetInvocationException e)
                {
                    // An exception thrown inside the handler becomes a Severe result carrying the
                    // inner exception's message.
                    return new Result(this, 1, ResultSeverity.Severe, e.InnerException.Message, e.InnerException);
                }
            }
            // Reached when no method of that name, Result return type and fitting parameters
            // exists.
            return new Result(this, 1, ResultSeverity.Error, "The applet has no event " + p_sMethod + ".");
        }

        /// <summary>
        /// The base gives null; a subclass overrides it to supply the key for the (key, bool)
        /// shape.
        /// </summary>
        internal virtual object NavigationKey(Button p_objButton, string p_sMethod) { return null; }

        internal Result AnswerMessageBox(string p_sAnswer)
        {
            // The handler is cleared before it runs. A handler that opens another message box
            // therefore keeps its new handler, and an answer never runs the same handler twice.
            EventDelegate l_objDelegate = m_objMessageBoxDelegate;
            m_objMessageBoxDelegate = null;
            return l_objDelegate == null ? Result.Success : l_objDelegate(p_sAnswer);
        }

        /// <summary>
        /// Hands a closed child's return to the delegate that the parent gave when it called the child.
        /// </summary>
        internal Result DeliverChildReturn()
        {
            // Controls.Page calls this on every request. It succeeds without doing anything unless
            // a closed child left a handler, which runs once.
            EventDelegate l_objDelegate = m_objChildReturnDelegate;
            m_objChildReturnDelegate = null;
            return l_objDelegate == null ? Result.Success : l_objDelegate(m_aobjChildReturn);
        }

        internal object GetBoundValue(string p_sCompID, string p_sProperty)
        {
            object l_objTarget = CompList.GetByID(p_sCompID);
            // Walks a dotted path, for example "Schedule.TimeSchedule.StartingDate", one property
            // at a time. A null along the way gives null, but each name must be a public property
            // of the value before it.
            foreach (string l_sName in p_sProperty.Split('.'))
            {
                if (l_objTarget == null) return null;
                l_objTarget = l_objTarget.GetType().GetProperty(l_sName).GetValue(l_objTarget, null);
            }
            return l_objTarget;
        }

        internal void SetBoundValue(string p_sCompID, string p_sProperty, object p_objValue)
        {
            int l_iLast = p_sProperty.LastIndexOf('.');
            // For "a.b.c" the parent is the value at "a.b" and the property set is "c". A path
            // without a dot sets the property directly on the component.
            object l_objTarget = l_iLast < 0 ? CompList.GetByID(p_sCompID) : GetBoundValue(p_sCompID, p_sProperty.Substring(0, l_iLast));
            if (l_objTarget == null) return;
            PropertyInfo l_objProperty = l_objTarget.GetType().GetProperty(p_sProperty.Substring(l_iLast + 1));
            Type l_objType = Nullable.GetUnderlyingType(l_objProperty.PropertyType) ?? l_objProperty.PropertyType;
            // Empty text clears a non-string property instead of being converted. For example, ""
            // gives 0 for an int and null for an int?, while a string property gets "".
            bool l_bEmpty = Converter.CastToString(p_objValue).Length == 0 && l_objType != typeof(string);
            // Other values are converted to the underlying type with the invariant culture, so
            // "12.5" becomes 12.5m for a decimal, whatever the server's culture.
            l_objProperty.SetValue(l_objTarget, !l_bEmpty ? Convert.ChangeType(p_objValue, l_objType, CultureInfo.InvariantCulture)
                : l_objProperty.PropertyType.IsValueType ? Activator.CreateInstance(l_objProperty.PropertyType) : null, null);
        }
        #endregion Framework

        #region Components and state
        public T NewComponent<T>(CurrentUser p_objUser) where T : class
        {
            // The interface name without its first letter names the class. For example,
            // ICollectionsExportRun looks for a CollectionsExportRun that implements it in the
            // same assembly. When there is none, the result is null.
            string l_sName = typeof(T).Name.Substring(1);
            Type l_objType = typeof(T).Assembly.GetTypes().FirstOrDefault(t => t.Name == l_sName && typeof(T).IsAssignableFrom(t));
            return l_objType == null ? null : (T)Activator.CreateInstance(l_objType);
        }

        public void SaveStateValue(string p_sKey, object p_objValue) { m_objState[p_sKey] = p_objValue; }

        public object GetStateValue(string p_sKey)
        {
            object l_objValue;
            return m_objState.TryGetValue(p_sKey, out l_objValue) ? l_objValue : null;
        }

        public void ClearStateValue(string p_sKey) { m_objState.Remove(p_sKey); }

        /// <summary>
        /// Strings.LoadLocalString does the lookup for this applet and may replace p_sText.
        /// </summary>
        public Result LoadLocalString(ref string p_sText, string p_sMessageID)
        {
            return Strings.LoadLocalString(ref p_sText, this, p_sMessageID);
        }
        #endregion Components and state

        #region Views
        /// <summary>
        /// Names the page that shows this applet; the page runs InitialLoad() when it loads.
        /// </summary>
        public Result SetViewPage(string p_sUrl)
        {
            // Swapped views belong to the old page, so they are dropped. When a page is attached,
            // it redirects to the new view, whose first load runs InitialLoad.
            m_sViewUrl = p_sUrl;
            Views.Clear();
            if (Page != null) Page.RedirectUrl = ViewLink;
            return Result.Success;
        }

        /// <summary>
        /// Swaps a user control into a container of the view, then calls InitialLoad(container id).
        /// </summary>
        public Result SwapView(string p_sUCCID, string p_sUrl)
        {
            // Recorded so every later request reloads the control without InitialLoad. Only this
            // call loads it with InitialLoad, and only when a page is attached.
            Views[p_sUCCID] = p_sUrl;
            return Page == null ? Result.Success : Page.LoadView(p_sUCCID, p_sUrl, true);
        }

        /// <summary>
        /// Starts a child applet on top of this one with InitView(args...). When the child closes with
        /// a selection, onClose gets what it hands back.
        /// </summary>
        public Result CallChildApplet(string p_sMoniker, EventDelegate p_objOnClose, params object[] p_aobjArgs)
        {
            Result l_objResult;
            VisualApplet l_objChild = AppletHost.Create(HttpContext.Current, p_sMoniker, out l_objResult);
            // On failure the child is not initialised, and its result is returned as it is.
            if (l_objChild == null || l_objResult.HasFailed) return l_objResult;
            l_objChild.Parent = this;
            l_objChild.m_objOnClose = p_objOnClose;
            // The child borrows this request's page, so a SetViewPage in its InitView sets the
            // redirect.
            l_objChild.Page = Page;
            // The first InitView whose parameter count matches and whose types accept the
            // arguments is chosen; a null argument fits any parameter. For example,
            // InitView("ABC") on CollectionsExportSetupLookupApplet picks its InitView(String).
            MethodInfo l_objInitView = l_objChild.GetType().GetMethods().FirstOrDefault(m => m.Name == "InitView" &&
                m.GetParameters().Length == p_aobjArgs.Length &&
                m.GetParameters().Select((p, i) => p_aobjArgs[i] == null || p.ParameterType.IsInstanceOfType(p_aobjArgs[i])).All(b => b));
            if (l_objInitView == null)
                return new Result(this, 1, ResultSeverity.Error, p_sMoniker + " has no InitView for these arguments.");
            l_objResult += (Result)l_objInitView.Invoke(l_objChild, p_aobjArgs);
            // Detached so that the child's next request attaches its own page.
            l_objChild.Page = null;
            // Only when this request now redirects to the child's view, the parent's posted form
            // is saved without __WEVENT. Back on the parent, the fields come back as posted but
            // the click is not raised again.
            if (Page != null && l_objChild.m_sViewUrl != null && Page.RedirectUrl == l_objChild.ViewLink)
            {
                NameValueCollection l_objForm = new NameValueCollection(Page.Request.Form);
                l_objForm.Remove("__WEVENT");
                m_objSavedForm = l_objForm;
            }
            return l_objResult;
        }

        /// <summary>
        /// Closes this applet: back to its parent's view, whose onClose gets the arguments (none: nothing is handed back).
        /// </summary>
        public Result CloseApplet(params object[] p_aobjReturn)
        {
            // State is cleared and the applet leaves the session before the parent is told. After
            // this, its aid no longer resolves.
            CleanUpStateSettings();
            AppletHost.Remove(HttpContext.Current, this);
            // Without arguments or a parent, nothing is handed back and onClose is not called.
            if (Parent != null && p_aobjReturn.Length > 0)
            {
                Parent.m_objChildReturnDelegate = m_objOnClose;
                Parent.m_aobjChildReturn = p_aobjReturn;
            }
            // The parent's page loads from its saved form as a post back, so it skips InitialLoad
            // and runs DeliverChildReturn.
            if (Page != null) Page.RedirectUrl = Parent != null ? Parent.ViewLink : VirtualPathUtility.ToAbsolute("~/Default.aspx");
            return Result.Success;
        }

        public Result OpenWindow(string p_sUrl, int p_iWidth, int p_iHeight)
        {
            // Replaces the view url without clearing Views. The new window opens this same applet
            // through its aid.
            m_sViewUrl = p_sUrl;
            return Page == null ? Result.Success : Page.AddCommand(new CmdOpenWindow(ViewLink, p_iWidth, p_iHeight));
        }

        public Result OpenMessageBox(string p_sText, CmdShowMessageBox.MessageBoxType p_eType)
        {
            // A page must be attached; there is no null check here.
            return Page.AddCommand(new CmdShowMessageBox(p_sText, p_eType));
        }

        public Result OpenMessageBox(string p_sText, EventDelegate p_objAnswer, CmdShowMessageBox.MessageBoxButton p_eButtons)
        {
            // Replaces any handler still waiting, so only the newest box's answer is delivered.
            m_objMessageBoxDelegate = p_objAnswer;
            return Page.AddCommand(new CmdShowMessageBox(p_sText, p_eButtons));
        }
        #endregion Views

        #region Controls
        public Control FindControl(string p_sID) { return Page == null ? null : Page.FindControl(p_sID); }

        public string GetDecoratedName(string p_sID)
        {
            Control l_objControl = FindControl(p_sID);
            // Falls back to the given id when no control is found, so a command still gets a name
            // to look up.
            return l_objControl == null ? p_sID : l_objControl.ClientID;
        }

        /// <summary>
        /// The typed value of a control (plain or decorated id); null when no control has that id.
        /// </summary>
        public object GetControlValue(string p_sID)
        {
            Control l_objControl = FindControl(p_sID);
            // Null also when the control has no Value property.
            PropertyInfo l_objValue = l_objControl == null ? null : l_objControl.GetType().GetProperty("Value");
            return l_objValue == null ? null : l_objValue.GetValue(l_objControl, null);
        }

        public object GetControlValueContaining(string p_sID) { return GetControlValue(p_sID); }

        /// <summary>
        /// Null both when there is no value and when it is not a T.
        /// </summary>
        public T GetControlValContaining<T>(string p_sID) where T : class { return GetControlValue(p_sID) as T; }

        /// <summary>
        /// Sets a control's value; a bound control's component property gets it too.
        /// </summary>
        public Result SetControlValueContaining(string p_sID, object p_objValue)
        {
            IBoundControl l_objControl = FindControl(p_sID) as IBoundControl;
            if (l_objControl == null)
                return new Result(this, 1, ResultSeverity.Error, "No control " + p_sID + " to set.");
            l_objControl.Value = p_objValue;
            // Labels are not written back, because their Value holds HTML-encoded text. This
            // matches Controls.Page.OnLoad, which skips labels too.
            if (!string.IsNullOrEmpty(l_objControl.CompID) && !(l_objControl is Welririx.UI.Web.Controls.Label))
                SetBoundValue(l_objControl.CompID, l_objControl.Property, l_objControl.Value);
            return Result.Success;
        }

        public Result SetControlAttribute(string p_sID, string p_sAttribute, string p_sClientAttribute, string p_sValue)
        {
            // CmdSetControlAttribute sets a property of that name when the control has one, else
            // an HTML attribute.
            return Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(p_sID), p_sAttribute, p_sValue));
        }

        /// <summary>
        /// Checks the typed edit boxes of the view; each one that does not hold its type gets a message beside it.
        /// </summary>
        public bool ValidatePageControls()
        {
            bool l_bValid = true;
            // Only enabled edit boxes are checked, and every failing box gets its own message,
            // rather than stopping at the first. For example, DataType "Integer" gives "Not a
            // valid integer.". A page must be attached.
            foreach (EditBox l_objEditBox in Page.AllControls().OfType<EditBox>().Where(e => e.Enabled))
            {
                if (!l_objEditBox.HoldsItsType)
                {
                    Page.AddCommand(new CmdSetValidationMsg(l_objEditBox.ClientID, "Not a valid " + l_objEditBox.DataType.ToLowerInvariant() + "."));
                    l_bValid = false;
                }
            }
            return l_bValid;
        }
        #endregion Controls
    }
}
