// Stand-in for DevExpress's simple editors (DevExpress is not served by any registry): System.Web controls under
// DevExpress's names, with only the members the portal pages use.
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>Client-side handlers given in markup (function(s,e){...}).</summary>
    public class ClientSideEvents
    {
        public string CustomButtonClick { get; set; }
        public string EndCallback { get; set; }
    }

    public class ASPxButton : Button { }

    public class ASPxLabel : Label { }

    public class ASPxTextBox : TextBox
    {
        public bool Password
        {
            get => TextMode == TextBoxMode.Password;
            set => TextMode = value ? TextBoxMode.Password : TextBoxMode.SingleLine;
        }
    }

    public class ASPxDateEdit : TextBox
    {
        public DateTime Date
        {
            get => DateTime.TryParse(Text, out var date) ? date : DateTime.MinValue;
            set => Text = value.ToString("yyyy-MM-dd");
        }

        protected override void Render(HtmlTextWriter writer) =>
            writer.Write("<input type=\"date\" id=\"" + ClientID + "\" name=\"" + UniqueID + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Text) + "\" />");
    }

    public class ASPxImage : Image { }
}
