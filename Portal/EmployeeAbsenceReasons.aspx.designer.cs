public partial class PanelAbsenceList
{
    protected global::System.Web.UI.UpdatePanel UpdatePanel1;

    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;

    protected global::DevExpress.Web.GridViewCommandColumnCustomButton processOnServerSeeButton;

    protected global::DevExpress.Web.GridViewCommandColumnCustomButton gridEditButton;

    protected global::DevExpress.Web.GridViewCommandColumnCustomButton deleteButton;

    protected global::DevExpress.Web.ASPxButton ASPxButtonRefresh;

    protected global::DevExpress.Web.ASPxButton ButtonNew;

    protected global::DevExpress.Web.ASPxButton ASPxButtonJustify;

    protected global::System.Web.UI.WebControls.DropDownList DropDownListReason;

    protected global::DevExpress.Web.ASPxTextBox TextBoxStart;

    protected global::DevExpress.Web.ASPxTextBox TextBoxEnd;

    protected global::DevExpress.Web.ASPxTextBox TextBoxHours;

    protected global::DevExpress.Web.ASPxTextBox TextBoxComments;
}
