// Stand-in for DevExpress's ASPxDropDownEdit (DevExpress is not served by any registry): a text box with its drop-down
// template shown open below it.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    [ParseChildren(true)]
    public class ASPxDropDownEdit : TextBox, INamingContainer
    {
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(ASPxDropDownEdit))]
        public ITemplate DropDownWindowTemplate { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            DropDownWindowTemplate?.InstantiateIn(this);
        }

        // TextBox would take parsed content as its text; the template's controls are children here.
        protected override void AddParsedSubObject(object obj) => Controls.Add((Control)obj);

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.Write("<div>");
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }
}
