namespace time.track_portal.ImportExport
{
    public partial class TSRImport
    {
        protected global::DevExpress.Web.ASPxLabel PageHeaderLabel;
        protected global::DevExpress.Web.ASPxLabel Label1;
        protected global::DevExpress.Web.ASPxUploadControl ASPxUploadControl1;
        protected global::DevExpress.Web.ASPxButton ASPxButtonConsult1;
        protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
        protected global::DevExpress.Web.ASPxButton ASPxButton9;
        protected global::DevExpress.Web.ASPxButton ASPxButton1;
        protected global::DevExpress.Web.ASPxLabel Label3;
        protected global::DevExpress.Web.ASPxUploadControl UploadControl;
        protected global::DevExpress.Web.ASPxButton ASPxButtonConsult;
        protected global::DevExpress.Web.ASPxGridView ASPxGridView2;
        protected global::DevExpress.Web.ASPxButton ASPxButton3;
        protected global::DevExpress.Web.ASPxButton ASPxButton2;
    }
}
