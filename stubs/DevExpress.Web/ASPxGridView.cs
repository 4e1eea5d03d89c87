// Stand-in for DevExpress's ASPxGridView (DevExpress is not served by any registry): an HTML table driven by plain
// postbacks ("edit:i", "update:i", "cancel", "delete:i", "focus:i", "custom:id:i"), with only what the portal pages use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;

namespace DevExpress.Web
{
    public class ASPxGridView : WebControl, INamingContainer, IPostBackEventHandler
    {
        private List<object> rows = new List<object>();
        private bool raisedPostBack;

        public string KeyFieldName { get; set; }
        public object DataSource { get; set; }
        public bool AutoGenerateColumns { get; set; } = true;
        /// <summary>
        /// Any key is accepted here; DevExpress requires each JSProperties key to start with "cp".
        /// </summary>
        public Dictionary<string, object> JSProperties { get; } = new Dictionary<string, object>();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ClientSideEvents ClientSideEvents { get; } = new ClientSideEvents();

        public int FocusedRowIndex
        {
            get => (int?)ViewState["FocusedRowIndex"] ?? -1;
            set => ViewState["FocusedRowIndex"] = value;
        }

        private int EditingRowIndex
        {
            get => (int?)ViewState["EditingRowIndex"] ?? -1;
            set => ViewState["EditingRowIndex"] = value;
        }

        private string ClientObject => "window['" + ClientID + "']";

        public event EventHandler<ASPxGridViewTableRowEventArgs> HtmlRowPrepared;
        public event EventHandler<ASPxDataDeletingEventArgs> RowDeleting;
        public event EventHandler<ASPxDataUpdatingEventArgs> RowUpdating;
        public event EventHandler<ASPxGridViewCustomButtonCallbackEventArgs> CustomButtonCallback;

        internal static IEnumerable<object> Rows(object dataSource) =>
            ((dataSource as IListSource)?.GetList() ?? dataSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();

        internal static object Value(object row, string fieldName) => DataBinder.GetPropertyValue(row, fieldName);

        public override void DataBind()
        {
            rows = Rows(DataSource).ToList();
            if (Columns.Count == 0 && AutoGenerateColumns)
            {
                var properties = (DataSource as IListSource)?.GetList() is ITypedList typed ? typed.GetItemProperties(null)
                    : rows.Count > 0 ? TypeDescriptor.GetProperties(rows[0]) : PropertyDescriptorCollection.Empty;
                foreach (PropertyDescriptor property in properties)
                    Columns.Add(new GridViewDataTextColumn { FieldName = property.Name });
            }

            // Cell templates are made anew on every bind, so their controls exist when postback events reach them.
            Controls.Clear();
            for (int i = 0; i < rows.Count; i++)
                for (int j = 0; j < Columns.Count; j++)
                    if (Columns[j] is GridViewDataColumn { DataItemTemplate: not null } column)
                    {
                        var container = new GridViewDataItemTemplateContainer { ID = "r" + i + "c" + j, DataItem = rows[i], DataItemIndex = i };
                        column.DataItemTemplate.InstantiateIn(container);
                        Controls.Add(container);
                        container.DataBind();
                    }
        }

        public List<object> GetSelectedFieldValues(params string[] fieldNames) =>
            SelectedIndexes().Where(i => i < rows.Count).Select(i => GetRowValues(i, fieldNames)).ToList();

        private List<int> SelectedIndexes() => (Page.Request.Form.GetValues(UniqueID + "$sel") ?? new string[0]).Select(int.Parse).ToList();

        public object GetRowValues(int visibleIndex, params string[] fieldNames) =>
            fieldNames.Length == 1 ? Value(rows[visibleIndex], fieldNames[0]) : fieldNames.Select(f => Value(rows[visibleIndex], f)).ToArray();

        public Control FindRowCellTemplateControl(int visibleIndex, GridViewDataColumn column, string id) =>
            FindControl("r" + visibleIndex + "c" + Columns.IndexOf(column))?.FindControl(id);

        public void CancelEdit() => EditingRowIndex = -1;

        public void DeleteRow(int visibleIndex)
        {
            var e = new ASPxDataDeletingEventArgs();
            if (KeyFieldName != null)
                e.Keys[KeyFieldName] = Value(rows[visibleIndex], KeyFieldName);
            foreach (var column in Columns.OfType<GridViewDataColumn>().Where(c => c.FieldName != null))
                e.Values[column.FieldName] = Value(rows[visibleIndex], column.FieldName);
            RowDeleting?.Invoke(this, e);
            if (e.Cancel)
                return;

            if (rows[visibleIndex] is DataRowView view)
                view.Row.Table.Rows.Remove(view.Row);
            DataBind();
            FocusedRowIndex = Math.Min(FocusedRowIndex, rows.Count - 1);
        }

        private void UpdateRow(int visibleIndex)
        {
            var e = new ASPxDataUpdatingEventArgs();
            if (KeyFieldName != null)
                e.Keys[KeyFieldName] = Value(rows[visibleIndex], KeyFieldName);
            foreach (var column in EditColumns())
                e.NewValues[column.FieldName] = Page.Request.Form[UniqueID + "$edit$" + column.FieldName];
            RowUpdating?.Invoke(this, e);
            if (!e.Cancel)
                CancelEdit();
        }

        private IEnumerable<GridViewDataColumn> EditColumns() =>
            Columns.OfType<GridViewDataColumn>().Where(c => c.DataItemTemplate == null && c.FieldName != null);

        /// <summary>
        /// Every grid action arrives here as a full postback, unlike DevExpress, whose grid works
        /// through callbacks by default.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            raisedPostBack = true;
            string[] parts = eventArgument.Split(':');
            int index = parts.Length > 1 ? int.Parse(parts[parts.Length - 1]) : -1;
            switch (parts[0])
            {
                case "edit": EditingRowIndex = index; break;
                case "update": UpdateRow(index); break;
                case "cancel": CancelEdit(); break;
                case "delete": DeleteRow(index); break;
                case "focus": FocusedRowIndex = index; break;
                case "custom": CustomButtonCallback?.Invoke(this, new ASPxGridViewCustomButtonCallbackEventArgs(parts[1], index)); break;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The client object: its methods post back to the grid; JSProperties become its fields.
            Page.ClientScript.GetPostBackEventReference(this, "");
            // EndCallback runs on page load after a postback this grid raised; DevExpress runs it
            // after each grid callback.
            string script = "(function(){var s=" + ClientObject + "={p:function(a){__doPostBack('" + UniqueID + "',a)}," +
                "StartEditRow:function(i){s.p('edit:'+i)},UpdateEdit:function(){s.p('update:" + EditingRowIndex + "')}," +
                "CancelEdit:function(){s.p('cancel')},DeleteRow:function(i){s.p('delete:'+i)},SetFocusedRowIndex:function(i){s.p('focus:'+i)}," +
                "cb:function(id,i){var e={buttonID:id,visibleIndex:i,processOnServer:false};" +
                (ClientSideEvents.CustomButtonClick != null ? "(" + ClientSideEvents.CustomButtonClick + ")(s,e);" : "e.processOnServer=true;") +
                "if(e.processOnServer)s.p('custom:'+id+':'+i)}};Object.assign(s," + new JavaScriptSerializer().Serialize(JSProperties) + ");" +
                (raisedPostBack && ClientSideEvents.EndCallback != null
                    ? "var f=function(){(" + ClientSideEvents.EndCallback + ")(s,{})};document.readyState=='complete'?f():window.addEventListener('load',f);"
                    : "") + "})();";
            // Through the ScriptManager when the page has one, so that an UpdatePanel's partial postback runs it too.
            if (ScriptManager.GetCurrent(Page) != null)
                ScriptManager.RegisterStartupScript(this, GetType(), UniqueID, script, true);
            else
                Page.ClientScript.RegisterStartupScript(GetType(), UniqueID, script, true);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            List<int> selected = SelectedIndexes();
            writer.Write("<table id=\"" + ClientID + "\" border=\"1\" cellpadding=\"3\" style=\"border-collapse:collapse\"><tr>");
            foreach (var column in Columns)
                writer.Write("<th>" + HttpUtility.HtmlEncode(column.Caption ?? (column as GridViewDataColumn)?.FieldName) + "</th>");
            writer.Write("</tr>");
            if (rows.Count == 0)
                writer.Write("<tr><td colspan=\"" + Columns.Count + "\">No data to display</td></tr>");

            for (int i = 0; i < rows.Count; i++)
            {
                bool editing = i == EditingRowIndex;
                HtmlRowPrepared?.Invoke(this, new ASPxGridViewTableRowEventArgs(editing ? GridViewRowType.InlineEdit : GridViewRowType.Data, i, rows[i]));
                // Clicking a row always focuses it here; DevExpress focuses rows only when
                // AllowFocusedRow is set in its behavior settings.
                writer.Write("<tr onclick=\"if(event.target.tagName=='TD')" + ClientObject + ".SetFocusedRowIndex(" + i + ")\"" +
                    (i == FocusedRowIndex ? " style=\"background:#dde6f5\"" : "") + ">");
                for (int j = 0; j < Columns.Count; j++)
                {
                    writer.Write("<td>");
                    if (Columns[j] is GridViewCommandColumn command)
                    {
                        if (command.ShowSelectCheckbox)
                            writer.Write("<input type=\"checkbox\" name=\"" + UniqueID + "$sel\" value=\"" + i + "\"" + (selected.Contains(i) ? " checked" : "") + " />");
                        if (editing)
                            writer.Write(Link(ClientObject + ".UpdateEdit()", "Update") + Link(ClientObject + ".CancelEdit()", "Cancel"));
                        else
                            foreach (var button in command.CustomButtons)
                                writer.Write(Link(ClientObject + ".cb('" + button.ID + "'," + i + ")", button.Text));
                    }
                    else if (Columns[j] is GridViewDataColumn { DataItemTemplate: not null })
                        FindControl("r" + i + "c" + j).RenderControl(writer);
                    else if (Columns[j] is GridViewDataColumn column)
                        RenderCell(writer, column, Value(rows[i], column.FieldName)?.ToString(), editing);
                    writer.Write("</td>");
                }
                writer.Write("</tr>");
            }
            writer.Write("</table>");
        }

        private static string Link(string onclick, string text) =>
            "<a href=\"javascript:void(0)\" onclick=\"" + onclick + "\">" + HttpUtility.HtmlEncode(text) + "</a> ";

        private void RenderCell(HtmlTextWriter writer, GridViewDataColumn column, string text, bool editing)
        {
            string name = UniqueID + "$edit$" + column.FieldName;
            var items = (column as GridViewDataComboBoxColumn)?.PropertiesComboBox.Items().ToList();
            if (editing && items != null)
                writer.Write("<select name=\"" + name + "\">" + string.Concat(items.Select(o => "<option value=\"" + HttpUtility.HtmlAttributeEncode(o.Value) + "\"" +
                    (o.Value == text ? " selected" : "") + ">" + HttpUtility.HtmlEncode(o.Text) + "</option>")) + "</select>");
            else if (editing)
                writer.Write("<input name=\"" + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(text) + "\" />");
            else
                writer.Write(HttpUtility.HtmlEncode(items?.FirstOrDefault(o => o.Value == text).Text ?? text));
        }
    }
}
