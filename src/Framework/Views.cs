// Welririx search and info viewer applets, the dynamic GUI, the field checks behind
// ValidatePageControls, and what a page does when its applet is gone from the session.
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Label = Welririx.UI.Web.Controls.Label;

namespace Welririx.Search
{
    /// <summary>
    /// An applet that shows a search view (a user control with a SearchGridLayout and its results grid)
    /// in the search host page, with Search, Select and Close. Select hands the grid state back to the caller.
    /// </summary>
    public abstract class SearchApplet : VisualApplet
    {
        private const string _HOST_Page = "/SearchHost.aspx";
        private const string _VIEW_ControlID = "uccSearch";
        private const string _SELECT_ControlID = "SearchSelectButton";

        private DBOperativeCollection m_objInitialOps = new DBOperativeCollection();
        private bool m_bSearchOnLoad;
        private bool m_bAllowSelect = true;

        public override Result InitView() { return InitView(true, PageUrl); }

        public Result InitView(bool p_bSearchOnLoad, string p_sUrl) { return InitView(p_bSearchOnLoad, true, p_sUrl); }

        /// <summary>
        /// Shows the search view; the initial criteria narrow every search.
        /// </summary>
        public Result InitView(bool p_bSearchOnLoad, bool p_bAllowSelect, string p_sUrl, DBOperativeCollection p_objInitialOps = null)
        {
            m_bSearchOnLoad = p_bSearchOnLoad;
            m_bAllowSelect = p_bAllowSelect;
            m_objInitialOps = p_objInitialOps ?? new DBOperativeCollection();
            Result l_objResult = SetViewPage(PagePath + _HOST_Page);
            Views[_VIEW_ControlID] = p_sUrl;
            return l_objResult;
        }

        protected override Result InitialLoad()
        {
            Result l_objResult = base.InitialLoad();
            FindControl(_SELECT_ControlID).Visible = m_bAllowSelect;
            if (m_bSearchOnLoad) l_objResult += PerformSearch();
            return l_objResult;
        }

        public virtual Result PerformSearch() { return PerformSearch(new DBOperativeCollection(), false); }

        public Result PerformSearchAddingWhereOps(DBOperativeCollection p_objOps) { return PerformSearch(p_objOps, false); }

        /// <summary>
        /// Fills the results grid with the rows that meet the criteria, the initial ones (unless ignored) and
        /// the layout's own filled-in fields.
        /// </summary>
        public Result PerformSearch(DBOperativeCollection p_objOps, bool p_bIgnoreInitialOps)
        {
            SearchGridLayout l_objLayout = Page.AllControls().OfType<SearchGridLayout>().First();
            Grid l_objGrid = Page.AllControls().OfType<Grid>().First();
            DBOperativeCollection l_objOps = new DBOperativeCollection();
            if (!p_bIgnoreInitialOps) l_objOps.AddRange(m_objInitialOps);
            l_objOps.AddRange(p_objOps);
            foreach (EditBox l_objField in Page.AllControls().OfType<EditBox>().Where(e => e.Field != null && e.Text.Trim().Length > 0))
            {
                l_objOps.Add(new IDOperativeByCommonID("Billing", l_objField.Field, ComparisonOperator.Equals, l_objField.Value));
            }
            string l_sColumns = string.Join(", ", l_objGrid.Columns.Select(c => c.Field + " AS " + c.InternalID));
            return l_objGrid.AddData(Db.Query("SELECT " + l_sColumns + " FROM " + l_objLayout.From, l_objOps,
                                              " ORDER BY " + l_objGrid.Columns[0].Field));
        }

        public Result OnClickSelect()
        {
            GridState l_objState = Page.AllControls().OfType<Grid>().First().Value;
            if (l_objState.SelectedRows.Count == 0)
                return new Result(this, 1, ResultSeverity.Failure, "Choose a row first.");
            return CloseApplet(l_objState);
        }

        public Result OnClickClose() { return CloseApplet(); }
    }
}

namespace Welririx.UI.Web
{
    /// <summary>
    /// An applet that shows one item in tabs, in a window of its own, and steps to the next or previous item.
    /// </summary>
    public abstract class InfoViewerApplet : VisualApplet
    {
        private object m_objCurrentKey;

        public Result InitInfoViewer(int p_iKey, string p_sComponentID)
        {
            m_objCurrentKey = p_iKey;
            return Result.Success;
        }

        /// <summary>
        /// Shows a user control in a tab pane, its tab selected.
        /// </summary>
        public Result FillTab(string p_sTabPaneID, string p_sTabID, string p_sUrl)
        {
            TabPane l_objTabPane = FindControl(p_sTabPaneID) as TabPane;
            if (l_objTabPane == null) return new Result(this, 1, ResultSeverity.Error, "No tab pane " + p_sTabPaneID + ".");
            l_objTabPane.SelectedTab = p_sTabID;
            Views[p_sTabPaneID] = p_sUrl;
            return Page.LoadView(p_sTabPaneID, p_sUrl, true);
        }

        public virtual Result InfoNextButtonClicked(object p_objKey, bool p_bWindowClosed) { return MoveTo(p_objKey); }

        public virtual Result InfoPreviousButtonClicked(object p_objKey, bool p_bWindowClosed) { return MoveTo(p_objKey); }

        private Result MoveTo(object p_objKey)
        {
            if (Converter.CastToString(p_objKey) != NullDefault.StringDefault) m_objCurrentKey = p_objKey;
            return Result.Success;
        }

        /// <summary>
        /// The adjacent key in the navigation bar's KeyField ("Table.Column"), empty past the first or last.
        /// </summary>
        internal override object NavigationKey(Welririx.UI.Web.Controls.Button p_objButton, string p_sMethod)
        {
            string l_sField = ((NavigationBar)p_objButton.Parent).KeyField;
            bool l_bNext = p_sMethod == "InfoNextButtonClicked";
            return Converter.CastToString(Db.Query("SELECT " + (l_bNext ? "MIN(" : "MAX(") + l_sField + ") FROM " + l_sField.Split('.')[0] +
                " WHERE " + l_sField + (l_bNext ? " > @p0" : " < @p0"), Converter.CastToInt(m_objCurrentKey)).Rows[0][0]);
        }
    }

    /// <summary>
    /// Builds text templates and labels into a group area.
    /// </summary>
    public class DynamicGUI
    {
        public enum ControlAlignment { Left, Center, Right }

        private readonly GroupArea m_objGroupArea;
        private Control m_objParent;

        public DynamicGUI(GroupArea p_objGroupArea)
        {
            m_objGroupArea = p_objGroupArea;
            m_objParent = p_objGroupArea;
            p_objGroupArea.IsDynamic = true;
        }

        public Result AddTextTemplate(string p_sID, string p_sFormat, int p_iWidth, bool p_bBullet)
        {
            return AddTextTemplate(p_sID, p_sFormat, p_iWidth, p_bBullet, 0, 0);
        }

        public Result AddTextTemplate(string p_sID, string p_sFormat, int p_iWidth, bool p_bBullet, int p_iColumn, int p_iRow)
        {
            TextTemplate l_objTemplate = new TextTemplate { ID = p_sID, Format = p_sFormat, Bullet = p_bBullet, Width = Unit.Pixel(p_iWidth) };
            l_objTemplate.CssClass = "column" + p_iColumn + " row" + p_iRow;
            m_objParent.Controls.Add(l_objTemplate);
            return Result.Success;
        }

        /// <summary>
        /// Where the next controls go: the group area or a control added to it.
        /// </summary>
        public Result SetParent(string p_sID)
        {
            m_objParent = p_sID == m_objGroupArea.ID ? m_objGroupArea : m_objGroupArea.FindControl(p_sID) ?? m_objParent;
            return Result.Success;
        }

        public Result AddLabel(string p_sID, string p_sText, string p_sCssClass, bool p_bVisible)
        {
            return AddLabel(p_sID, p_sText, p_sCssClass, p_bVisible, ControlAlignment.Left, false, 0, NullDefault.StringDefault);
        }

        public Result AddLabel(string p_sID, string p_sText, string p_sCssClass, bool p_bVisible, ControlAlignment p_eAlignment,
                               bool p_bBold, int p_iWidth, string p_sToolTip)
        {
            Label l_objLabel = new Label { ID = p_sID, Text = p_sText, CssClass = p_sCssClass, Visible = p_bVisible, ToolTip = p_sToolTip };
            l_objLabel.Style["text-align"] = p_eAlignment.ToString().ToLowerInvariant();
            l_objLabel.Font.Bold = p_bBold;
            if (p_iWidth > 0) l_objLabel.Width = Unit.Pixel(p_iWidth);
            m_objParent.Controls.Add(l_objLabel);
            return Result.Success;
        }
    }
}

namespace Welririx.Core.FieldValidation
{
    /// <summary>
    /// The typed values of edit boxes: an empty box holds its type's NullDefault.
    /// </summary>
    public static class FieldChecks
    {
        public static bool TryParse(string p_sText, string p_sDataType, out object p_objValue)
        {
            string l_sText = (p_sText ?? NullDefault.StringDefault).Trim();
            bool l_bEmpty = l_sText.Length == 0;
            switch (p_sDataType)
            {
                case "Decimal":
                    decimal l_dValue;
                    bool l_bDecimal = decimal.TryParse(l_sText, NumberStyles.Number, CultureInfo.InvariantCulture, out l_dValue);
                    p_objValue = l_dValue;
                    return l_bEmpty || l_bDecimal;
                case "Integer":
                    int l_iValue;
                    bool l_bInteger = Int32.TryParse(l_sText, NumberStyles.Integer, CultureInfo.InvariantCulture, out l_iValue);
                    p_objValue = l_iValue;
                    return l_bEmpty || l_bInteger;
                case "DateTime":
                    DateTime l_dtValue;
                    bool l_bDate = DateTime.TryParse(l_sText, CultureInfo.InvariantCulture, DateTimeStyles.None, out l_dtValue);
                    p_objValue = l_bDate ? l_dtValue : NullDefault.DateTimeDefault;
                    return l_bEmpty || l_bDate;
                default:
                    p_objValue = l_sText;
                    return true;
            }
        }

        public static string Format(object p_objValue)
        {
            if (p_objValue is DateTime)
            {
                DateTime l_dtValue = (DateTime)p_objValue;
                return l_dtValue == NullDefault.DateTimeDefault ? NullDefault.StringDefault
                     : l_dtValue.ToString(l_dtValue.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            IFormattable l_objFormattable = p_objValue as IFormattable;
            return l_objFormattable != null ? l_objFormattable.ToString(null, CultureInfo.InvariantCulture) : Converter.CastToString(p_objValue);
        }
    }
}

namespace Welririx.Core.AccessControl.Timeout
{
    /// <summary>
    /// A page whose applet is gone from the session (the session timed out) goes back to the start page.
    /// </summary>
    public static class SessionTimeout
    {
        public static void ReturnToStart(HttpResponse p_objResponse)
        {
            p_objResponse.Redirect("~/Default.aspx?timeout=1");
        }
    }
}
