namespace time.track_portal.ImportExport
{
    public partial class UnikpeopleExport
    {
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::DevExpress.Web.ASPxImage PageHeaderImage;
        protected global::DevExpress.Web.ASPxLabel PageHeaderLabel;
        protected global::DevExpress.Web.ASPxButton ButtonConsult;
        protected global::DevExpress.Web.ASPxLabel ASPxLabelAuthUrl;
        protected global::DevExpress.Web.ASPxTextBox ASPxTextBoxAuthUrl;
        protected global::DevExpress.Web.ASPxLabel ASPxLabelApiUrl;
        protected global::DevExpress.Web.ASPxTextBox ASPxTextBoxApiUrl;
        protected global::DevExpress.Web.ASPxLabel ASPxLabelAuthCode;
        protected global::DevExpress.Web.ASPxTextBox ASPxTextBoxAuthCode;
        protected global::DevExpress.Web.ASPxLabel ASPxLabelLogin;
        protected global::DevExpress.Web.ASPxTextBox ASPxTextBoxLogin;
        protected global::DevExpress.Web.ASPxLabel ASPxLabelPassword;
        protected global::DevExpress.Web.ASPxTextBox ASPxTextBoxPassword;
        protected global::DevExpress.Web.ASPxLabel ASPxLabelEntityCode;
        protected global::DevExpress.Web.ASPxTextBox ASPxTextBoxEntityCode;
        protected global::DevExpress.Web.ASPxLabel ASPxLabelEmployees;
        protected SelectionTree SelectionTree;
        protected global::DevExpress.Web.ASPxLabel ASPxLabelStartDate;
        protected global::DevExpress.Web.ASPxDateEdit ASPxDateEditStartDate;
        protected global::DevExpress.Web.ASPxLabel ASPxLabelEndDate;
        protected global::DevExpress.Web.ASPxDateEdit ASPxDateEditEndDate;
        protected global::DevExpress.Web.ASPxLabel ASPxLabelTypes;
        protected global::DevExpress.Web.ASPxDropDownEdit ASPxDropDownEditTypes;
        protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
        protected global::DevExpress.Web.ASPxButton ButtonExport;
    }
}
