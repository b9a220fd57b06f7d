// Welririx web controls: the page base classes that run an applet's view, the controls that
// the views are made of, the commands an applet sends to its page, and the grid state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.AccessControl.Timeout;
using Welririx.Core.Data.Paging;
using Welririx.Core.FieldValidation;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Controls
{
    #region Page

    /// <summary>
    /// A control that raises an applet event when the user clicks it: the form posts
    /// __WEVENT = "UniqueID" or "UniqueID|argument".
    /// </summary>
    public interface IEventSource
    {
        /// <summary>
        /// Null means the click raises no applet method.
        /// </summary>
        string GetEventName(string p_sArgument);
    }

    /// <summary>
    /// A control bound to a property of a component in its applet's CompList.
    /// </summary>
    public interface IBoundControl
    {
        string CompID { get; }
        string Property { get; }
        object Value { get; set; }
    }

    /// <summary>
    /// The page of an applet's view. It finds the applet (query string aid), loads the user controls
    /// swapped into the view, calls InitialLoad on a view's first load, writes bound control values
    /// back to the components, raises the applet method that the clicked control names, and shows the
    /// applet's commands and failed results.
    /// </summary>
    public class Page : System.Web.UI.Page
    {
        private VisualApplet m_objApplet;
        private NameValueCollection m_objPostData;
        private readonly List<Command> m_objCommands = new List<Command>();

        internal VisualApplet Applet
        {
            // Found on first use from the query string aid. It is null when the aid is missing or
            // the session no longer has that applet.
            get { return m_objApplet ?? (m_objApplet = AppletHost.Find(Context, Request.QueryString["aid"])); }
        }

        internal string RedirectUrl { get; set; }

        protected override NameValueCollection DeterminePostBackMode()
        {
            // Back from a child applet: the form as it was posted before the child opened.
            if (m_objPostData != null) return m_objPostData;
            // A redirect back from a child is a GET, so without the saved form IsPostBack would be
            // false. With it, InitialLoad is not repeated and the old values are posted again.
            m_objPostData = Applet == null ? null : Applet.TakeSavedForm();
            // Kept so that later calls and OnLoad's lookups use the same form.
            return m_objPostData = m_objPostData ?? base.DeterminePostBackMode();
        }

        protected override void OnInit(EventArgs e)
        {
            if (Applet == null)
            {
                // Covers an unknown aid or an expired session. Nothing else in the page is set up.
                SessionTimeout.ReturnToStart(Response);
                return;
            }
            Applet.Attach(this);
            // Views are rebuilt on every request during Init, before view state and post data
            // load, so their controls get their posted values. They pass false so InitialLoad runs
            // only when a view is first swapped in.
            foreach (KeyValuePair<string, string> l_objView in Applet.Views.ToList())
            {
                LoadView(l_objView.Key, l_objView.Value, false);
            }
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (IsPostBack)
            {
                foreach (IBoundControl l_objControl in AllControls().OfType<IBoundControl>())
                {
                    // Only controls whose name came in the post are written back. An edit box
                    // whose text is not of its type leaves the component's old value.
                    if (!string.IsNullOrEmpty(l_objControl.CompID) && !(l_objControl is Label) && m_objPostData[((Control)l_objControl).UniqueID] != null
                        && !(l_objControl is EditBox && !((EditBox)l_objControl).HoldsItsType))
                        Applet.SetBoundValue(l_objControl.CompID, l_objControl.Property, l_objControl.Value);
                }
            }
            // Runs after the write-back, so Load handlers see the updated components.
            base.OnLoad(e);
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            // Only a view's first load, not a post back and not a return from a child.
            if (!IsPostBack)
            {
                ShowResult(Applet.RunInitialLoad());
                OnViewLoaded();
            }
            // Read from the real request. The replayed form of a return from a child never raises
            // an event.
            string l_sEvent = Request.Form["__WEVENT"];
            if (l_sEvent != null)
            {
                // Split at the first '|' only. "grid1|Name" gives ["grid1", "Name"], and "box|a|b"
                // gives ["box", "a|b"].
                string[] l_asEvent = l_sEvent.Split(new[] { '|' }, 2);
                string l_sArgument = l_asEvent.Length > 1 ? l_asEvent[1] : null;
                if (l_asEvent[0] == CmdShowMessageBox.ControlID)
                {
                    ShowResult(Applet.AnswerMessageBox(l_sArgument));
                }
                else
                {
                    Control l_objSource = FindControl(l_asEvent[0]);
                    IEventSource l_objEventSource = l_objSource as IEventSource;
                    string l_sMethod = l_objEventSource == null ? null : l_objEventSource.GetEventName(l_sArgument);
                    // Null when the control raises nothing for this argument, such as a disabled
                    // button, an unknown tab or a sorted header.
                    if (l_sMethod != null)
                        ShowResult(RaiseAppletEvent(l_objSource, l_sMethod, l_sArgument));
                }
            }
            // Runs on every request, after the events, and delivers a child's return once.
            ShowResult(Applet.DeliverChildReturn());
            if (RedirectUrl != null)
            {
                // Response.Redirect ends the request before PreRender, so this request's commands
                // are kept on the applet and applied on the next page.
                Applet.KeepCommands(m_objCommands);
                Response.Redirect(RedirectUrl);
            }
        }

        /// <summary>
        /// Raises the applet method named by a control, its source id in VContext.
        /// </summary>
        internal Result RaiseAppletEvent(Control p_objSource, string p_sMethod, string p_sArgument)
        {
            // Passes the argument only when there was one. The button goes along so NavigationKey
            // can read it.
            return Applet.RaiseEvent(p_objSource.ID, p_sMethod, p_sArgument == null ? new object[0] : new object[] { p_sArgument },
                                     p_objSource as Button);
        }

        /// <summary>
        /// A hook for the pages that do more on a view's first load.
        /// </summary>
        protected virtual void OnViewLoaded() { }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Every bound control is refreshed from its component, so values set by events show.
            // An edit box whose text failed its type shows the component's old value again.
            foreach (IBoundControl l_objControl in AllControls().OfType<IBoundControl>())
            {
                if (!string.IsNullOrEmpty(l_objControl.CompID))
                    l_objControl.Value = Applet.GetBoundValue(l_objControl.CompID, l_objControl.Property);
            }
            List<Command> l_objCommands = Applet.TakeKeptCommands();
            // Commands kept from before a redirect come first, then this request's commands.
            l_objCommands.AddRange(m_objCommands);
            foreach (Command l_objCommand in l_objCommands)
            {
                l_objCommand.Apply(this);
            }
            // Posts __WEVENT the way the submit buttons do. RadioList calls it on change.
            ClientScript.RegisterClientScriptBlock(typeof(Page), "wEvent",
                "function wEvent(v){var f=document.forms[0],i=document.createElement('input');i.type='hidden';i.name='__WEVENT';i.value=v;f.appendChild(i);f.submit();}", true);
        }

        public Result AddCommand(Command p_objCommand)
        {
            m_objCommands.Add(p_objCommand);
            return Result.Success;
        }

        /// <summary>
        /// Shows a failed result's message to the user.
        /// </summary>
        internal void ShowResult(Result p_objResult)
        {
            // Null and successful results show nothing.
            if (p_objResult != null && p_objResult.HasFailed)
                AddCommand(new CmdShowMessageBox(p_objResult.Message, CmdShowMessageBox.MessageBoxType.Error));
        }

        /// <summary>
        /// Loads a user control into the container (a UserControlContainer or a TabPane) with that id.
        /// </summary>
        internal Result LoadView(string p_sContainerID, string p_sUrl, bool p_bInitialLoad)
        {
            Control l_objContainer = FindControl(p_sContainerID);
            if (l_objContainer == null)
                return new Result(this, 1, ResultSeverity.Error, "The view has no container " + p_sContainerID + ".");
            // A TabPane takes the view into its content area, so its tab buttons stay.
            Control l_objContent = l_objContainer is TabPane ? ((TabPane)l_objContainer).Content : l_objContainer;
            // One view per container; the old view is dropped.
            l_objContent.Controls.Clear();
            Control l_objView = LoadControl(p_sUrl);
            // The same id on every request lines up the view's view state and post data.
            l_objView.ID = "v" + p_sContainerID;
            l_objContent.Controls.Add(l_objView);
            return p_bInitialLoad ? Applet.RunInitialLoad(p_sContainerID) : Result.Success;
        }

        /// <summary>
        /// Depth first, in document order. Children are pushed in reverse so the first child comes
        /// out first.
        /// </summary>
        internal IEnumerable<Control> AllControls()
        {
            Stack<Control> l_objStack = new Stack<Control>();
            l_objStack.Push(this);
            while (l_objStack.Count > 0)
            {
                Control l_objControl = l_objStack.Pop();
                yield return l_objControl;
                for (int i = l_objControl.Controls.Count - 1; i >= 0; i--) l_objStack.Push(l_objControl.Controls[i]);
            }
        }

        /// <summary>
        /// Finds a control anywhere in the page by its plain or its decorated (client or unique) id.
        /// </summary>
        public override Control FindControl(string p_sID)
        {
            // The first match in document order wins. Controls without an id are skipped. The
            // search crosses naming containers, so a control inside a swapped-in user control is
            // found by its plain id.
            return AllControls().FirstOrDefault(c => c.ID != null && (c.ID == p_sID || c.ClientID == p_sID || c.UniqueID == p_sID));
        }
    }

    /// <summary>
    /// The page of an info viewer: on its first load it opens its first tab.
    /// </summary>
    public class InfoViewerPage : Page
    {
        protected override void OnViewLoaded()
        {
            // Raises the first tab's event as if the tab were clicked, with the TabPane as source
            // and the tab id as argument.
            TabPane l_objTabPane = AllControls().OfType<TabPane>().FirstOrDefault();
            if (l_objTabPane != null && l_objTabPane.Tabs.Any())
                ShowResult(RaiseAppletEvent(l_objTabPane, l_objTabPane.Tabs.First().Event, l_objTabPane.Tabs.First().ID));
        }
    }

    #endregion Page

    #region Controls

    /// <summary>
    /// A typed edit box (DataType String, Integer, Decimal or DateTime), bound or not, with an optional popup.
    /// Field names the search column it narrows when it sits in a search layout.
    /// </summary>
    public class EditBox : TextBox, IEventSource, IBoundControl
    {
        public string DataType { get; set; }
        public string CompID { get; set; }
        public string Property { get; set; }
        public string Field { get; set; }
        public string PopupEvent { get; set; }
        public bool ShowPopupWhenDisabled
        {
            // Kept in view state, so a value set by CmdSetControlAttribute lasts across post
            // backs.
            get { return ViewState["ShowPopupWhenDisabled"] as bool? ?? false; }
            set { ViewState["ShowPopupWhenDisabled"] = value; }
        }
        internal string ValidationMessage { get; set; }

        public object Value
        {
            get
            {
                object l_objValue;
                // The TryParse result is ignored here. HoldsItsType is what tells a failed parse.
                FieldChecks.TryParse(Text, DataType, out l_objValue);
                return l_objValue;
            }
            set { Text = FieldChecks.Format(value); }
        }

        /// <summary>
        /// Whether the text is one of the box's type (or empty); a box that does not hold its type is not written back.
        /// </summary>
        internal bool HoldsItsType { get { object l_objValue; return FieldChecks.TryParse(Text, DataType, out l_objValue); } }

        /// <summary>
        /// Only the popup button's "popup" argument raises PopupEvent.
        /// </summary>
        public string GetEventName(string p_sArgument) { return p_sArgument == "popup" ? PopupEvent : null; }

        protected override void Render(HtmlTextWriter p_objWriter)
        {
            base.Render(p_objWriter);
            if (PopupEvent != null && (Enabled || ShowPopupWhenDisabled))
                p_objWriter.Write("<button type=\"submit\" name=\"__WEVENT\" value=\"" + UniqueID + "|popup\" class=\"popup\">&hellip;</button>");
            if (ValidationMessage != null)
                p_objWriter.Write("<span class=\"validation\" id=\"" + ClientID + "_msg\">" + HttpUtility.HtmlEncode(ValidationMessage) + "</span>");
        }
    }

    /// <summary>
    /// A label; bound, it shows its property; with an Event it is a link that raises it.
    /// </summary>
    public class Label : System.Web.UI.WebControls.Label, IEventSource, IBoundControl
    {
        public string CompID { get; set; }
        public string Property { get; set; }
        public string Event { get; set; }
        /// <summary>
        /// The text is stored encoded, so Render writes it as it is.
        /// </summary>
        public object Value { get { return Text; } set { Text = HttpUtility.HtmlEncode(Converter.CastToString(value)); } }

        public string GetEventName(string p_sArgument) { return Event; }

        protected override void Render(HtmlTextWriter p_objWriter)
        {
            if (Event == null) base.Render(p_objWriter);
            else p_objWriter.Write("<button type=\"submit\" name=\"__WEVENT\" value=\"" + UniqueID + "\" class=\"link\" id=\"" + ClientID + "\">" + Text + "</button>");
        }
    }

    /// <summary>
    /// A button that raises the applet method named by Event.
    /// </summary>
    public class Button : WebControl, IEventSource
    {
        public string Text { get; set; }
        public string Event { get; set; }

        public Button() : base(HtmlTextWriterTag.Button) { }

        /// <summary>
        /// A disabled button raises nothing, even if its value was posted.
        /// </summary>
        public string GetEventName(string p_sArgument) { return Enabled ? Event : null; }

        protected override void AddAttributesToRender(HtmlTextWriter p_objWriter)
        {
            p_objWriter.AddAttribute(HtmlTextWriterAttribute.Type, "submit");
            p_objWriter.AddAttribute(HtmlTextWriterAttribute.Name, "__WEVENT");
            // The posted value is the UniqueID, which Page.FindControl matches.
            p_objWriter.AddAttribute(HtmlTextWriterAttribute.Value, UniqueID);
            base.AddAttributesToRender(p_objWriter);
        }

        protected override void RenderContents(HtmlTextWriter p_objWriter) { p_objWriter.WriteEncodedText(Text); }
    }

    /// <summary>
    /// A radio button list whose change raises the applet method named by Event.
    /// </summary>
    public class RadioList : RadioButtonList, IEventSource
    {
        public string Event { get; set; }
        public object Value { get { return SelectedValue; } }

        public string GetEventName(string p_sArgument) { return Event; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // A change posts with no argument.
            if (Event != null) Attributes["onchange"] = "wEvent('" + UniqueID + "')";
        }
    }

    /// <summary>
    /// A group of controls. Controls that DynamicGUI adds are kept (as shown) across post backs.
    /// </summary>
    public class GroupArea : Panel
    {
        internal bool IsDynamic { get { return ViewState["Dynamic"] != null; } set { ViewState["Dynamic"] = value; } }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The rendered HTML is kept in view state. On later post backs, when the dynamic
            // controls are not added again, RenderContents writes this HTML instead.
            if (IsDynamic && Controls.Count > 0)
            {
                StringWriter l_objHtml = new StringWriter();
                RenderChildren(new HtmlTextWriter(l_objHtml));
                ViewState["Html"] = l_objHtml.ToString();
            }
        }

        protected override void RenderContents(HtmlTextWriter p_objWriter)
        {
            if (IsDynamic && Controls.Count == 0) p_objWriter.Write(ViewState["Html"]);
            else base.RenderContents(p_objWriter);
        }
    }

    /// <summary>
    /// A bar of buttons; it holds buttons only. KeyField ("Table.Column") names the keys that
    /// an info viewer's Next and Previous buttons step through.
    /// </summary>
    public class NavigationBar : Panel
    {
        public string KeyField { get; set; }

        protected override void AddParsedSubObject(object p_objControl)
        {
            // Any parsed child that is not a Button is dropped, including literal text.
            if (p_objControl is Button) base.AddParsedSubObject(p_objControl);
        }
    }

    /// <summary>
    /// Text laid out by a format ({0} is the content), with an optional bullet.
    /// </summary>
    [ParseChildren(false)]
    public class TextTemplate : WebControl
    {
        public string Format { get; set; }
        public bool Bullet { get; set; }

        public TextTemplate() : base(HtmlTextWriterTag.Div) { }

        protected override void RenderContents(HtmlTextWriter p_objWriter)
        {
            StringWriter l_objContent = new StringWriter();
            RenderChildren(new HtmlTextWriter(l_objContent));
            // The children are rendered into the format. "Total: {0}" with a child "12" gives
            // "Total: 12". Braces meant as text in Format must be written {{ and }}.
            p_objWriter.Write((Bullet ? "&bull; " : "") + string.Format(Format ?? "{0}", l_objContent));
        }
    }

    /// <summary>
    /// Where a user control is swapped into a view.
    /// </summary>
    public class UserControlContainer : Panel { }

    /// <summary>
    /// The search criteria of a search view and the From clause of its results.
    /// </summary>
    public class SearchGridLayout : Panel
    {
        public string From { get; set; }
    }

    /// <summary>
    /// One tab of a TabPane; clicking it raises Event with the tab's id.
    /// </summary>
    public class Tab : Control
    {
        public string Text { get; set; }
        public string Event { get; set; }
    }

    /// <summary>
    /// Tabs over one content area, which FillTab fills with a user control.
    /// </summary>
    [ParseChildren(false)]
    public class TabPane : WebControl, IEventSource, INamingContainer
    {
        /// <summary>
        /// Added in the TabPane's own OnInit, which runs before the page's OnInit, so the content
        /// area exists when the page loads the views.
        /// </summary>
        internal readonly PlaceHolder Content = new PlaceHolder { ID = "content" };

        public TabPane() : base(HtmlTextWriterTag.Div) { }

        internal IEnumerable<Tab> Tabs { get { return Controls.OfType<Tab>(); } }

        internal string SelectedTab { get { return (string)ViewState["Selected"]; } set { ViewState["Selected"] = value; } }

        protected override void OnInit(EventArgs e)
        {
            Controls.Add(Content);
            base.OnInit(e);
        }

        public string GetEventName(string p_sArgument)
        {
            // The argument is a tab id. An unknown id raises nothing.
            Tab l_objTab = Tabs.FirstOrDefault(t => t.ID == p_sArgument);
            return l_objTab == null ? null : l_objTab.Event;
        }

        protected override void RenderContents(HtmlTextWriter p_objWriter)
        {
            foreach (Tab l_objTab in Tabs)
                p_objWriter.Write("<button type=\"submit\" name=\"__WEVENT\" value=\"" + UniqueID + "|" + l_objTab.ID + "\" class=\"tab" +
                                  (l_objTab.ID == SelectedTab ? " selected" : "") + "\">" + HttpUtility.HtmlEncode(l_objTab.Text) + "</button>");
            Content.RenderControl(p_objWriter);
        }
    }

    /// <summary>
    /// A column of a Grid: Field is the column it shows ("Table.Column" or a result column).
    /// </summary>
    public class GridColumn : Control
    {
        public string Field { get; set; }
        public string Header { get; set; }

        internal string InternalID
        {
            // "Employee.Name" gives "Name". Without a Field the column's ID is used.
            get { return string.IsNullOrEmpty(Field) ? ID : Field.Substring(Field.LastIndexOf('.') + 1); }
        }
    }

    /// <summary>
    /// A grid of rows (a DataTable, a pager or search results). Rows can be selected (Selectable) and,
    /// with a pager, sorted by a click on a column header. Its value is its GridState.
    /// </summary>
    [ParseChildren(false)]
    public class Grid : WebControl, IEventSource
    {
        public string KeyField { get; set; }
        public bool Selectable { get; set; }

        public Grid() : base(HtmlTextWriterTag.Table) { }

        internal List<GridColumn> Columns { get { return Controls.OfType<GridColumn>().ToList(); } }

        /// <summary>
        /// The shown cells are kept as string arrays, so a selection on post back maps to the row
        /// that was shown. It is empty when no data was added.
        /// </summary>
        private ArrayList Rows { get { return (ArrayList)ViewState["Rows"] ?? new ArrayList(); } }

        private Welririx.UI.Web.VisualApplet Applet { get { return ((Page)Page).Applet; } }

        public Result AddData(object p_objData)
        {
            DataTablePager l_objPager = p_objData as DataTablePager;
            // The pager is saved in the applet's state under this grid so a header click can query
            // it again.
            if (l_objPager != null) Applet.SaveStateValue("Pager:" + UniqueID, l_objPager);
            DataTable l_objTable = l_objPager != null ? l_objPager.GetData() : p_objData as DataTable;
            if (l_objTable == null)
                return new Result(this, 1, ResultSeverity.Error, "Grid " + ID + " cannot show " + p_objData);
            ArrayList l_objRows = new ArrayList();
            foreach (DataRow l_objRow in l_objTable.Rows)
            {
                // Cells follow the column order. A column the table lacks gets "".
                l_objRows.Add(Columns.Select(c => l_objTable.Columns.Contains(c.InternalID) ? FieldChecks.Format(l_objRow[c.InternalID]) : "").ToArray());
            }
            ViewState["Rows"] = l_objRows;
            return Result.Success;
        }

        public GridState Value
        {
            get
            {
                GridState l_objState = new GridState(Columns);
                // The radio value is the row index. A missing or out-of-range value selects
                // nothing, and at most one row is selected.
                string l_sSelected = ((Page)Page).Request.Form[UniqueID];
                int l_iRow;
                if (Int32.TryParse(l_sSelected, out l_iRow) && l_iRow >= 0 && l_iRow < Rows.Count)
                    l_objState.Select((string[])Rows[l_iRow], KeyField);
                return l_objState;
            }
        }

        /// <summary>
        /// A click on a column header sorts a pager's rows by it, flipping the direction on a second click.
        /// </summary>
        public string GetEventName(string p_sArgument)
        {
            DataTablePager l_objPager = Applet.GetStateValue("Pager:" + UniqueID) as DataTablePager;
            if (l_objPager != null && p_sArgument != null && Columns.Any(c => c.ID == p_sArgument))
            {
                // The first click on a column sorts ascending, a second click on it sorts
                // descending, and a third sorts ascending again.
                bool l_bAscend = l_objPager.CurrentSort == null || l_objPager.CurrentSort[0].Field != p_sArgument ||
                                 l_objPager.CurrentSort[0].Direction == Welririx.Core.Data.OrderByDirection.Descend;
                l_objPager.CurrentSort = new[] { new SortField { Field = p_sArgument,
                    Direction = l_bAscend ? Welririx.Core.Data.OrderByDirection.Ascend : Welririx.Core.Data.OrderByDirection.Descend } };
                ((Page)Page).ShowResult(AddData(l_objPager));
            }
            // The sort is done here, so no applet method is raised.
            return null;
        }

        protected override void RenderContents(HtmlTextWriter p_objWriter)
        {
            // Header links appear only when a pager was given.
            bool l_bSortable = Applet.GetStateValue("Pager:" + UniqueID) != null;
            p_objWriter.Write("<tr>" + (Selectable ? "<th></th>" : ""));
            foreach (GridColumn l_objColumn in Columns)
            {
                string l_sHeader = HttpUtility.HtmlEncode(l_objColumn.Header ?? l_objColumn.InternalID);
                p_objWriter.Write("<th>" + (l_bSortable ? "<button type=\"submit\" name=\"__WEVENT\" value=\"" + UniqueID + "|" + l_objColumn.ID + "\" class=\"link\">" + l_sHeader + "</button>" : l_sHeader) + "</th>");
            }
            p_objWriter.Write("</tr>");
            for (int i = 0; i < Rows.Count; i++)
            {
                // The radio name is the UniqueID that the Value getter reads back.
                p_objWriter.Write("<tr>" + (Selectable ? "<td><input type=\"radio\" name=\"" + UniqueID + "\" value=\"" + i + "\"/></td>" : ""));
                foreach (string l_sCell in (string[])Rows[i]) p_objWriter.Write("<td>" + HttpUtility.HtmlEncode(l_sCell) + "</td>");
                p_objWriter.Write("</tr>");
            }
        }
    }

    /// <summary>
    /// The state of a grid: its columns, the selected rows (cells by internal column id) and the selected key.
    /// </summary>
    public class GridState
    {
        public List<GridColumn> Columns { get; private set; }
        public List<GridRow> SelectedRows { get; private set; }
        public object SelectedKey { get; private set; }

        internal GridState(List<GridColumn> p_objColumns)
        {
            Columns = p_objColumns;
            SelectedRows = new List<GridRow>();
        }

        internal void Select(string[] p_asCells, string p_sKeyField)
        {
            GridRow l_objRow = new GridRow();
            // Cells pair with the columns by position, as AddData wrote them.
            for (int i = 0; i < Columns.Count; i++) l_objRow.Cells.Add(new GridCell(Columns[i].InternalID, p_asCells[i]));
            SelectedRows.Add(l_objRow);
            // KeyField must be a column's internal id, such as "Name" rather than "Employee.Name".
            if (p_sKeyField != null) SelectedKey = l_objRow.Cells.GetByInternalColumnID(p_sKeyField).Value;
        }

        public class GridRow
        {
            public GridCellCollection Cells { get; private set; }
            public GridRow() { Cells = new GridCellCollection(); }
        }

        public class GridCell
        {
            public string InternalColumnID { get; private set; }
            public object Value { get; private set; }
            public GridCell(string p_sInternalColumnID, object p_objValue) { InternalColumnID = p_sInternalColumnID; Value = p_objValue; }
        }

        public class GridCellCollection : List<GridCell>
        {
            public GridCell GetByInternalColumnID(string p_sID) { return Find(c => c.InternalColumnID == p_sID); }
        }
    }

    #endregion Controls

    #region Commands

    /// <summary>
    /// What an applet asks its page to do in the page that goes back to the browser.
    /// </summary>
    public abstract class Command
    {
        internal abstract void Apply(Page p_objPage);
    }

    /// <summary>
    /// Sets a property of a control by name (Enabled, ShowPopupWhenDisabled ...), else an HTML attribute.
    /// </summary>
    public class CmdSetControlAttribute : Command
    {
        private readonly string m_sControlID, m_sAttribute;
        private readonly object m_objValue;

        public CmdSetControlAttribute(string p_sControlID, string p_sAttribute, object p_objValue)
        {
            m_sControlID = p_sControlID;
            m_sAttribute = p_sAttribute;
            m_objValue = p_objValue;
        }

        internal override void Apply(Page p_objPage)
        {
            Control l_objControl = p_objPage.FindControl(m_sControlID);
            if (l_objControl == null) return;
            // The name is matched ignoring case, so "enabled" with "false" sets Enabled to false.
            // A missing control is ignored.
            PropertyInfo l_objProperty = l_objControl.GetType().GetProperty(m_sAttribute,
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            // Other than a WebControl, a control with no such property is left as it is.
            if (l_objProperty != null && l_objProperty.CanWrite)
                l_objProperty.SetValue(l_objControl, Convert.ChangeType(m_objValue, l_objProperty.PropertyType, CultureInfo.InvariantCulture), null);
            else if (l_objControl is WebControl)
                ((WebControl)l_objControl).Attributes[m_sAttribute] = Converter.CastToString(m_objValue);
        }
    }

    /// <summary>
    /// Shows a validation message beside an edit box.
    /// </summary>
    public class CmdSetValidationMsg : Command
    {
        private readonly string m_sControlID, m_sMessage;

        public CmdSetValidationMsg(string p_sControlID, string p_sMessage)
        {
            m_sControlID = p_sControlID;
            m_sMessage = p_sMessage;
        }

        internal override void Apply(Page p_objPage)
        {
            // Without an edit box of that id the message is shown in a box instead.
            EditBox l_objEditBox = p_objPage.FindControl(m_sControlID) as EditBox;
            if (l_objEditBox != null) l_objEditBox.ValidationMessage = m_sMessage;
            else new CmdShowMessageBox(m_sMessage, CmdShowMessageBox.MessageBoxType.Error).Apply(p_objPage);
        }
    }

    /// <summary>
    /// Disables or enables a button.
    /// </summary>
    public class CmdSetInternalButtonDisabled : Command
    {
        private readonly string m_sControlID;
        private readonly bool m_bDisabled;

        public CmdSetInternalButtonDisabled(string p_sControlID, bool p_bDisabled)
        {
            m_sControlID = p_sControlID;
            m_bDisabled = p_bDisabled;
        }

        internal override void Apply(Page p_objPage)
        {
            WebControl l_objControl = p_objPage.FindControl(m_sControlID) as WebControl;
            if (l_objControl != null) l_objControl.Enabled = !m_bDisabled;
        }
    }

    /// <summary>
    /// A message box at the top of the form; one that has buttons posts the chosen word back.
    /// </summary>
    public class CmdShowMessageBox : Command
    {
        public enum MessageBoxType { Information, Warning, Error }
        public enum MessageBoxButton { YesNo, Cancel }

        internal const string ControlID = "__MessageBox";
        private readonly string m_sText;
        private readonly MessageBoxType m_eType;
        private readonly MessageBoxButton? m_eButtons;

        public CmdShowMessageBox(string p_sText, MessageBoxType p_eType)
        {
            m_sText = p_sText;
            m_eType = p_eType;
        }

        public CmdShowMessageBox(string p_sText, MessageBoxButton p_eButtons) : this(p_sText, MessageBoxType.Information)
        {
            m_eButtons = p_eButtons;
        }

        internal override void Apply(Page p_objPage)
        {
            string l_sHtml = "<div class=\"msgbox " + m_eType + "\"><p>" + HttpUtility.HtmlEncode(m_sText) + "</p>";
            if (m_eButtons != null)
            {
                // Cancel gives Yes, No and Cancel. YesNo gives Yes and No. The answer posts as
                // "__MessageBox|Yes", which Page hands to AnswerMessageBox.
                foreach (string l_sWord in m_eButtons == MessageBoxButton.Cancel ? new[] { "Yes", "No", "Cancel" } : new[] { "Yes", "No" })
                    l_sHtml += "<button type=\"submit\" name=\"__WEVENT\" value=\"" + ControlID + "|" + l_sWord + "\">" + l_sWord + "</button>";
            }
            (p_objPage.Form ?? (Control)p_objPage).Controls.Add(new LiteralControl(l_sHtml + "</div>"));
        }
    }

    /// <summary>
    /// Opens a page in a window of its own.
    /// </summary>
    public class CmdOpenWindow : Command
    {
        private readonly string m_sUrl;
        private readonly int m_iWidth, m_iHeight;

        public CmdOpenWindow(string p_sUrl, int p_iWidth, int p_iHeight)
        {
            m_sUrl = p_sUrl;
            m_iWidth = p_iWidth;
            m_iHeight = p_iHeight;
        }

        /// <summary>
        /// The script opens the window. The link opens the same view.
        /// </summary>
        internal override void Apply(Page p_objPage)
        {
            (p_objPage.Form ?? (Control)p_objPage).Controls.Add(new LiteralControl(string.Format(
                "<a id=\"OpenWindow\" target=\"_blank\" href=\"{0}\">Open</a><script>window.open('{0}','_blank','width={1},height={2}');</script>",
                m_sUrl, m_iWidth, m_iHeight)));
        }
    }

    #endregion Commands
}
