/*
 * Shows one year as twelve month calendars, colours the days covered by the signed-in user's
 * absence records, and lets the user pick days and then post or delete absences for them through a
 * NAVData object built from the user's identity name. The first request loads the cause table into
 * a static field. NextLoadNAVData then does the common refresh: it resets the calendars to
 * CurrYear, clears the picked days, reloads absences and employee figures, and rebuilds the cause
 * drop-down, the colour legend and the code-to-colour map. Year, absences and picked days are kept
 * in Session so they survive postbacks, and Calendar_DayRender reads all three for each day cell
 * it styles.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Web.Security;
using System.Globalization;
using System.Data;
using NAVConnector;


namespace Vacation
{
    public partial class Vacation : System.Web.UI.Page
    {
        /// <summary>
        /// A new page object is created for each request, so this is null on postbacks until
        /// NextLoadNAVData builds it.
        /// </summary>
        NAVData NAV;
        /// <summary>
        /// This is static and filled only on the first GET, so every session reads the same cause
        /// table and the latest first load replaces it.
        /// </summary>
        static DataSet NAVDataCause;
        DataSet Employee;
        /// <summary>
        /// Static and shared across users. It maps a cause code (Text) to a colour name (Value),
        /// which Calendar_DayRender looks up by code. Each reload fills a new one and swaps it in.
        /// </summary>
        static ListItemCollection CauseColor = new ListItemCollection();

        /// <summary>
        /// Falls back to the current year until a Prev or Next click stores a value.
        /// </summary>
        int CurrYear
        {
            get
            {
                object value = Session["CurrYear"];
                return value == null ? DateTime.Today.Year : (int)value;
            }
            set { Session["CurrYear"] = value; }
        }

        /// <summary>
        /// Null until NextLoadNAVData runs; Calendar_DayRender reads it on every render.
        /// </summary>
        DataSet NAVDataInfo
        {
            get { return Session["NAVDataInfo"] as DataSet; }
            set { Session["NAVDataInfo"] = value; }
        }

        /// <summary>
        /// Creates and stores the list on first access, so callers can Add to it or Clear it
        /// without a null check.
        /// </summary>
        List<DateTime> SelectDateTime
        {
            get
            {
                List<DateTime> value = Session["SelectDateTime"] as List<DateTime>;
                if (value == null)
                {
                    value = new List<DateTime>();
                    Session["SelectDateTime"] = value;
                }
                return value;
            }
        }

        /// <summary>
        /// Setting TodaysDate makes each calendar show its month of CurrYear, because the calendars
        /// are given no VisibleDate.
        /// </summary>
        private void ShowCalendar()
        {
            LabelCurrYear.Text = CurrYear.ToString();
            Calendar1.TodaysDate = new DateTime(CurrYear, 1, 1);
            Calendar2.TodaysDate = new DateTime(CurrYear, 2, 1);
            Calendar3.TodaysDate = new DateTime(CurrYear, 3, 1);
            Calendar4.TodaysDate = new DateTime(CurrYear, 4, 1);
            Calendar5.TodaysDate = new DateTime(CurrYear, 5, 1);
            Calendar6.TodaysDate = new DateTime(CurrYear, 6, 1);
            Calendar7.TodaysDate = new DateTime(CurrYear, 7, 1);
            Calendar8.TodaysDate = new DateTime(CurrYear, 8, 1);
            Calendar9.TodaysDate = new DateTime(CurrYear, 9, 1);
            Calendar10.TodaysDate = new DateTime(CurrYear, 10, 1);
            Calendar11.TodaysDate = new DateTime(CurrYear, 11, 1);
            Calendar12.TodaysDate = new DateTime(CurrYear, 12, 1);
            // That makes January 1 of CurrYear look like an ordinary day; the real today gets a
            // red border in Calendar_DayRender instead.
            Calendar1.TodayDayStyle.BackColor = Calendar1.DayStyle.BackColor;
            Calendar2.TodayDayStyle.BackColor = Calendar2.DayStyle.BackColor;
            Calendar3.TodayDayStyle.BackColor = Calendar3.DayStyle.BackColor;
            Calendar4.TodayDayStyle.BackColor = Calendar4.DayStyle.BackColor;
            Calendar5.TodayDayStyle.BackColor = Calendar5.DayStyle.BackColor;
            Calendar6.TodayDayStyle.BackColor = Calendar6.DayStyle.BackColor;
            Calendar7.TodayDayStyle.BackColor = Calendar7.DayStyle.BackColor;
            Calendar8.TodayDayStyle.BackColor = Calendar8.DayStyle.BackColor;
            Calendar9.TodayDayStyle.BackColor = Calendar9.DayStyle.BackColor;
            Calendar10.TodayDayStyle.BackColor = Calendar10.DayStyle.BackColor;
            Calendar11.TodayDayStyle.BackColor = Calendar11.DayStyle.BackColor;
            Calendar12.TodayDayStyle.BackColor = Calendar12.DayStyle.BackColor;
            // Removes the built-in selection, because picked days are marked from SelectDateTime
            // in Calendar_DayRender.
            Calendar1.SelectedDate = DateTime.MinValue;
            Calendar2.SelectedDate = DateTime.MinValue;
            Calendar3.SelectedDate = DateTime.MinValue;
            Calendar4.SelectedDate = DateTime.MinValue;
            Calendar5.SelectedDate = DateTime.MinValue;
            Calendar6.SelectedDate = DateTime.MinValue;
            Calendar7.SelectedDate = DateTime.MinValue;
            Calendar8.SelectedDate = DateTime.MinValue;
            Calendar9.SelectedDate = DateTime.MinValue;
            Calendar10.SelectedDate = DateTime.MinValue;
            Calendar11.SelectedDate = DateTime.MinValue;
            Calendar12.SelectedDate = DateTime.MinValue;
        }

        private void FirstLoadNAVData()
        {
            NAV = new NAVData(User.Identity.Name.ToString());
            // Rows of this table must hold Code, Description and Color, which NextLoadNAVData
            // reads.
            NAVDataCause = NAV.GetTable(5206, string.Empty);
        }

        private void NextLoadNAVData()
        {
            // Rebuilt here because the instance field is lost between requests.
            if (NAV == null)
                NAV = new NAVData(User.Identity.Name.ToString());
            ShowCalendar();
            // Every refresh drops the picked days, including the refresh after Apply, Delete or
            // Clear.
            SelectDateTime.Clear();
            NAVDataInfo = NAV.hr_get_absence(CurrYear);
            Employee = NAV.hr_employee(CurrYear);
            // Reads only the first row, so an empty employee result throws here.
            LabelEmployee.Text = string.Format("User Code - [{0}]", Employee.Tables[0].Rows[0]["No."].ToString());
            LabelTotalAbsence.Text =  Employee.Tables[0].Rows[0]["Total Absence (Base)"].ToString();
            // The day number of December 31 is the length of the year: 366 for 2024, 365 for 2023.
            LabelTotalDays.Text = new DateTime(CurrYear, 12, 31).DayOfYear.ToString();
            DropDownListType.Items.Clear();
            ListItemCollection NewCauseColor = new ListItemCollection();
            foreach (DataRow row in NAVDataCause.Tables[0].Rows)
            {
                // The text shown is Description and the value posted is Code, which
                // ButtonApply_Click sends.
                ListItem Item = new ListItem(row["Description"].ToString(), row["Code"].ToString());
                DropDownListType.Items.Add(Item);
                // The text is Code and the value is Color, so CauseColor.FindByText(code).Value
                // returns the colour name.
                ListItem ItemColor = new ListItem(row["Code"].ToString(), row["Color"].ToString());
                NewCauseColor.Add(ItemColor);
                System.Web.UI.WebControls.TableRow TRow = new System.Web.UI.WebControls.TableRow();
                System.Web.UI.WebControls.TableCell DescriptionCell = new System.Web.UI.WebControls.TableCell();
                DescriptionCell.Text = row["Description"].ToString();
                TRow.Cells.Add(DescriptionCell);
                System.Web.UI.WebControls.TableCell ColorCell = new System.Web.UI.WebControls.TableCell();
                // The spaces give the cell width, so its back colour shows as a swatch.
                ColorCell.Text = "&nbsp;&nbsp;&nbsp;";
                ColorCell.BackColor = Color.FromName(row["Color"].ToString());
                TRow.Cells.Add(ColorCell);
                TableDesignation.Rows.Add(TRow);
            }
            CauseColor = NewCauseColor;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks skip this step and rely on the button handlers to refresh.
            if (!Page.IsPostBack)
            {
                FirstLoadNAVData();
                NextLoadNAVData();
            }
        }




        protected void ButtonPred_Click(object sender, EventArgs e)
        {
            CurrYear = CurrYear - 1;
            NextLoadNAVData();
        }

        protected void ButtonNext_Click(object sender, EventArgs e)
        {
            CurrYear = CurrYear + 1;
            NextLoadNAVData();
        }

        /// <summary>
        /// Styles one day cell in three steps: absence colour, then today's border, then the
        /// picked-day border, so the borders sit on top of the colour.
        /// </summary>
        protected void Calendar_DayRender(object sender, DayRenderEventArgs e)
        {
            DateTime StartDateTime;
            DateTime EndDateTime;
            Style TodayStyle = new Style();
            TodayStyle.BorderColor = Color.Red;
            TodayStyle.BorderWidth = 3;
            Style SelectedStyle = new Style();
            SelectedStyle.BorderColor = Color.Navy;
            SelectedStyle.BorderWidth = 3;
            try {
                // A null NAVDataInfo, or a cause code missing from CauseColor, throws. The
                // exception's message goes into the page title, and the remaining rows are skipped
                // for this cell.
                if (NAVDataInfo.Tables.Count > 0) {
                    foreach (DataRow row in NAVDataInfo.Tables[0].Rows) {
                        // An empty To Date leaves the end equal to the start. For example, a row
                        // with From Date 3 March and no To Date colours only 3 March.
                        StartDateTime = EndDateTime = NAVData.NAVConvertDT(row["From Date"].ToString());
                        if (!String.IsNullOrEmpty(row["To Date"].ToString()))
                            EndDateTime = NAVData.NAVConvertDT(row["To Date"].ToString());
                        // Both ends are inclusive. When rows overlap, the later row's colour wins
                        // because its style is applied last.
                        if (e.Day.Date >= StartDateTime && e.Day.Date <= EndDateTime) {
                            Style AbsenceStyle = new Style();
                            AbsenceStyle.BackColor = Color.FromName(CauseColor.FindByText(row["Cause of Absence Code"].ToString()).Value);
                            e.Cell.ApplyStyle(AbsenceStyle);
                        }
                    }
                }
            }
            catch (Exception e1) {
                Page.Title = e1.Message;
            }
            if (e.Day.Date == DateTime.Today) {
                e.Cell.ApplyStyle(TodayStyle);
            }
            foreach (DateTime item in SelectDateTime) {
                if (e.Day.Date == item.Date) {
                    e.Cell.ApplyStyle(SelectedStyle);
                }
            }
        }

        protected void Calendar_SelectionChanged(object sender, EventArgs e)
        {
            // Picks are appended without a duplicate check, so a date added twice is sent twice on
            // Apply or Delete.
            SelectDateTime.Add((sender as System.Web.UI.WebControls.Calendar).SelectedDate);
        }

        protected void ButtonApply_Click(object sender, EventArgs e)
        {
            // Uses its own NAVData, because the field may be null on this postback.
            NAVData NAV = new NAVData(User.Identity.Name.ToString());
            foreach (DateTime item in SelectDateTime)
                NAV.hr_post_absence(item, DropDownListType.SelectedItem.Value);
            NextLoadNAVData();
        }

        protected void ButtonClear_Click(object sender, EventArgs e)
        {
            // Only reloads, which empties the picks and redraws the year without writing anything.
            NextLoadNAVData();
        }

        protected void ButtonDelete_Click(object sender, EventArgs e)
        {
            NAVData NAV = new NAVData(User.Identity.Name.ToString());
             // Deletes the absence on each picked day, then reloads so the calendars show the
             // result.
             foreach (DateTime item in SelectDateTime)
                NAV.hr_delete_absence(item);
             NextLoadNAVData();
        }


    }
}
