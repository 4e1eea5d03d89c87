// Stand-in for DevExpress's ASPxUploadControl (DevExpress is not served by any registry): a file input whose posted
// file raises FileUploadComplete.
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public class ASPxUploadControl : WebControl
    {
        public event EventHandler<FileUploadCompleteEventArgs> FileUploadComplete;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            HttpPostedFile file = Page.Request.Files[UniqueID];
            if (Page.IsPostBack && file != null && file.ContentLength > 0)
                FileUploadComplete?.Invoke(this, new FileUploadCompleteEventArgs(new UploadedFile(file)));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.Form.Enctype = "multipart/form-data";
        }

        protected override void Render(HtmlTextWriter writer) =>
            writer.Write("<input type=\"file\" id=\"" + ClientID + "\" name=\"" + UniqueID + "\" />");
    }

    public class FileUploadCompleteEventArgs : EventArgs
    {
        internal FileUploadCompleteEventArgs(UploadedFile uploadedFile) => UploadedFile = uploadedFile;

        public UploadedFile UploadedFile { get; }
    }

    public class UploadedFile
    {
        private readonly HttpPostedFile file;

        internal UploadedFile(HttpPostedFile file) => this.file = file;

        public string FileName => file.FileName;

        public void SaveAs(string fileName) => file.SaveAs(fileName);
    }
}
