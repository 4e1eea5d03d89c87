// Stand-in for DevExpress's grid event types (DevExpress is not served by any registry): only what the portal pages use.
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace DevExpress.Web
{
    public enum GridViewRowType { Data, InlineEdit }

    public class ASPxGridViewTableRowEventArgs : EventArgs
    {
        private readonly object row;

        internal ASPxGridViewTableRowEventArgs(GridViewRowType rowType, int visibleIndex, object row)
        {
            RowType = rowType;
            VisibleIndex = visibleIndex;
            this.row = row;
        }

        public GridViewRowType RowType { get; }
        public int VisibleIndex { get; }
        public object GetValue(string fieldName) => ASPxGridView.Value(row, fieldName);
    }

    public class ASPxGridViewCustomButtonCallbackEventArgs : EventArgs
    {
        internal ASPxGridViewCustomButtonCallbackEventArgs(string buttonId, int visibleIndex)
        {
            ButtonID = buttonId;
            VisibleIndex = visibleIndex;
        }

        public string ButtonID { get; }
        public int VisibleIndex { get; }
    }
}

namespace DevExpress.Web.Data
{
    public class ASPxDataDeletingEventArgs : CancelEventArgs
    {
        public OrderedDictionary Keys { get; } = new OrderedDictionary();
        public OrderedDictionary Values { get; } = new OrderedDictionary();
    }

    public class ASPxDataUpdatingEventArgs : CancelEventArgs
    {
        public OrderedDictionary Keys { get; } = new OrderedDictionary();
        public OrderedDictionary NewValues { get; } = new OrderedDictionary();
    }
}
