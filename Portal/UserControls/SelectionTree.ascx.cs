using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using DevExpress.Web.ASPxTreeList;

/// <summary>A tree of the departments and the signed-in user's employees; checking a department chooses the employees under it.</summary>
public partial class SelectionTree : UserControl
{
    public ASPxTreeList TreeDeps;

    private List<SelectionTreeItem> items;

    protected void Page_Load(object sender, EventArgs e)
    {
        var page = (BasePageExtended)Page;
        items = page.AuxiliarTables.Departments.Select(d => new SelectionTreeItem { Id = d.IdDepartment, IdParent = d.IdFather, Name = d.Name })
            .Concat(page.EmployeeDetails.EmployeeList.Select(x => new SelectionTreeItem { Id = x.IdEmployees, IdParent = x.IdDepartment, Name = x.Number + " " + x.Name, IdEmployees = x.IdEmployees }))
            .ToList();
        TreeDeps.DataSource = items;
        TreeDeps.DataBind();
    }

    /// <summary>The chosen employees: those checked and those under a checked department.</summary>
    public List<SelectionTreeItem> GetSelectedNodesReport()
    {
        var keys = TreeDeps.GetSelectedNodes().Select(n => ((SelectionTreeItem)n.DataItem).Id).ToList();
        return items.Where(i => i.IdEmployees != Guid.Empty && Chosen(i, keys)).ToList();
    }

    private bool Chosen(SelectionTreeItem item, List<Guid> keys) =>
        item != null && (keys.Contains(item.Id) || Chosen(items.FirstOrDefault(p => p.Id == item.IdParent), keys));
}

/// <summary>A node of the tree: a department, or an employee with its IdEmployees.</summary>
public class SelectionTreeItem
{
    public Guid Id { get; set; }
    public Guid? IdParent { get; set; }
    public string Name { get; set; }
    public Guid IdEmployees { get; set; }
}
