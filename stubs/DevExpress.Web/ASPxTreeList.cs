// Stand-in for DevExpress's ASPxTreeList (DevExpress is not served by any registry): nested lists of checkboxes built
// from a flat data source (KeyFieldName, ParentFieldName), whose checked nodes are read back on postback.
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxTreeList
{
    public class TreeListNode
    {
        public string Key { get; internal set; }
        public object DataItem { get; internal set; }
        internal string ParentKey { get; set; }
    }

    public class TreeListDataColumn
    {
        public string FieldName { get; set; }
    }

    [ParseChildren(true)]
    public class ASPxTreeList : WebControl
    {
        private List<TreeListNode> nodes = new List<TreeListNode>();

        public string KeyFieldName { get; set; }
        public string ParentFieldName { get; set; }
        public object DataSource { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<TreeListDataColumn> Columns { get; } = new List<TreeListDataColumn>();

        public override void DataBind() =>
            nodes = ASPxGridView.Rows(DataSource).Select(o => new TreeListNode { Key = Value(o, KeyFieldName), ParentKey = Value(o, ParentFieldName), DataItem = o }).ToList();

        public List<TreeListNode> GetSelectedNodes()
        {
            string[] keys = Page.Request.Form.GetValues(UniqueID) ?? new string[0];
            return nodes.Where(n => keys.Contains(n.Key)).ToList();
        }

        private static string Value(object o, string field) => ASPxGridView.Value(o, field)?.ToString();

        protected override void Render(HtmlTextWriter writer) => RenderNodes(writer, null, GetSelectedNodes());

        // Nodes whose parent is not in the list are roots.
        private void RenderNodes(HtmlTextWriter writer, TreeListNode parent, List<TreeListNode> selected)
        {
            writer.Write("<ul>");
            foreach (var node in nodes.Where(n => parent == null ? !nodes.Any(p => p.Key == n.ParentKey) : n.ParentKey == parent.Key))
            {
                // Every node gets a checkbox here; DevExpress shows node checkboxes only when
                // selection is enabled in its settings.
                writer.Write("<li><label><input type=\"checkbox\" name=\"" + UniqueID + "\" value=\"" + node.Key + "\"" + (selected.Contains(node) ? " checked" : "") + " />"
                    + HttpUtility.HtmlEncode(string.Join(" ", Columns.Select(c => Value(node.DataItem, c.FieldName)))) + "</label>");
                RenderNodes(writer, node, selected);
                writer.Write("</li>");
            }
            writer.Write("</ul>");
        }
    }
}
