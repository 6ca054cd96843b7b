namespace Vacation
{
    public partial class Vacation
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm formVacation;
        protected global::System.Web.UI.ScriptManager ScriptManager;
        protected global::System.Web.UI.UpdatePanel UpdatePanelYears;
        protected global::System.Web.UI.WebControls.Button ButtonPred;
        protected global::System.Web.UI.WebControls.Label LabelCurrYear;
        protected global::System.Web.UI.WebControls.Button ButtonNext;
        protected global::System.Web.UI.WebControls.Calendar Calendar1;
        protected global::System.Web.UI.WebControls.Calendar Calendar2;
        protected global::System.Web.UI.WebControls.Calendar Calendar3;
        protected global::System.Web.UI.WebControls.Calendar Calendar4;
        protected global::System.Web.UI.WebControls.Calendar Calendar5;
        protected global::System.Web.UI.WebControls.Calendar Calendar6;
        protected global::System.Web.UI.WebControls.Calendar Calendar7;
        protected global::System.Web.UI.WebControls.Calendar Calendar8;
        protected global::System.Web.UI.WebControls.Calendar Calendar9;
        protected global::System.Web.UI.WebControls.Calendar Calendar10;
        protected global::System.Web.UI.WebControls.Calendar Calendar11;
        protected global::System.Web.UI.WebControls.Calendar Calendar12;
        protected global::System.Web.UI.UpdatePanel UpdatePanelEmployeeData;
        protected global::System.Web.UI.WebControls.Label LabelEmployee;
        protected global::System.Web.UI.WebControls.Label _LabelTotalAbsence;
        protected global::System.Web.UI.WebControls.Label LabelTotalAbsence;
        protected global::System.Web.UI.WebControls.Label _LabelTotalDays;
        protected global::System.Web.UI.WebControls.Label LabelTotalDays;
        protected global::System.Web.UI.WebControls.Label LabelType;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListType;
        protected global::System.Web.UI.WebControls.Button ButtonClear;
        protected global::System.Web.UI.WebControls.Button ButtonDelete;
        protected global::System.Web.UI.WebControls.Button ButtonApply;
        protected global::System.Web.UI.WebControls.Table TableDesignation;
    }
}
