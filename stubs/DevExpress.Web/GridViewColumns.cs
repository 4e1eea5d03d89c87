// Stand-in for DevExpress's grid columns (DevExpress is not served by any registry): only what the portal pages use.
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace DevExpress.Web
{
    [ParseChildren(true)]
    public class GridViewColumn
    {
        public string Name { get; set; }
        public string Caption { get; set; }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewDataItemTemplateContainer))]
        public ITemplate DataItemTemplate { get; set; }
    }

    public class GridViewDataTextColumn : GridViewDataColumn { }

    /// <summary>
    /// Shown and edited as plain text here, unlike DevExpress, which gives this column a date
    /// editor.
    /// </summary>
    public class GridViewDataDateColumn : GridViewDataColumn { }

    public class GridViewDataComboBoxColumn : GridViewDataColumn
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ComboBoxProperties PropertiesComboBox { get; } = new ComboBoxProperties();
    }

    /// <summary>The combo column's lookup list: (text, value) pairs read from DataSource.</summary>
    public class ComboBoxProperties
    {
        public object DataSource { get; set; }
        public string TextField { get; set; }
        public string ValueField { get; set; }

        internal IEnumerable<(string Text, string Value)> Items() =>
            ASPxGridView.Rows(DataSource).Select(o => (DataBinder.GetPropertyValue(o, TextField)?.ToString(), DataBinder.GetPropertyValue(o, ValueField)?.ToString()));
    }

    public class GridViewCommandColumn : GridViewColumn
    {
        public bool ShowSelectCheckbox { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<GridViewCommandColumnCustomButton> CustomButtons { get; } = new List<GridViewCommandColumnCustomButton>();
    }

    public class GridViewCommandColumnCustomButton
    {
        public string ID { get; set; }
        public string Text { get; set; }
    }

    public class GridViewColumnCollection : List<GridViewColumn>
    {
        public GridViewColumn this[string name] =>
            Find(c => c.Name == name) ?? Find(c => (c as GridViewDataColumn)?.FieldName == name) ?? Find(c => c.Caption == name);
    }

    /// <summary>The naming container of one row's cell template; its DataItem is the row.</summary>
    public class GridViewDataItemTemplateContainer : Control, INamingContainer, IDataItemContainer
    {
        public object DataItem { get; internal set; }
        public int DataItemIndex { get; internal set; }
        public int DisplayIndex => DataItemIndex;
    }
}
