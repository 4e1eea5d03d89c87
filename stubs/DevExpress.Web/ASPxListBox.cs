// Stand-in for DevExpress's ASPxListBox (DevExpress is not served by any registry): a list of checkboxes whose checked
// items are read back on postback.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public class ListEditItem
    {
        public string Text { get; set; }
        public object Value { get; set; }
        public bool Selected { get; set; }
    }

    public class ASPxListBox : WebControl, IPostBackDataHandler
    {
        public object DataSource { get; set; }
        public string TextField { get; set; }
        public string ValueField { get; set; }
        public List<ListEditItem> Items { get; } = new List<ListEditItem>();

        public override void DataBind()
        {
            Items.Clear();
            foreach (var o in ASPxGridView.Rows(DataSource))
                Items.Add(new ListEditItem { Text = DataBinder.GetPropertyValue(o, TextField)?.ToString(), Value = DataBinder.GetPropertyValue(o, ValueField) });
        }

        // The items are kept in view state, as the page binds them only on its first load.
        protected override object SaveViewState() =>
            new object[] { base.SaveViewState(), Items.Select(i => new object[] { i.Text, i.Value, i.Selected }).ToArray() };

        protected override void LoadViewState(object savedState)
        {
            var state = (object[])savedState;
            base.LoadViewState(state[0]);
            Items.AddRange(((object[])state[1]).Cast<object[]>().Select(i => new ListEditItem { Text = (string)i[0], Value = i[1], Selected = (bool)i[2] }));
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string[] checkedIndexes = postCollection.GetValues(postDataKey) ?? new string[0];
            for (int i = 0; i < Items.Count; i++)
                Items[i].Selected = checkedIndexes.Contains(i.ToString());
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // So that a postback with nothing checked still clears the selection.
            Page.RegisterRequiresPostBack(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"" + ClientID + "\">");
            for (int i = 0; i < Items.Count; i++)
                writer.Write("<label><input type=\"checkbox\" name=\"" + UniqueID + "\" value=\"" + i + "\"" + (Items[i].Selected ? " checked" : "") + " />" +
                    HttpUtility.HtmlEncode(Items[i].Text) + "</label><br />");
            writer.Write("</div>");
        }
    }
}
