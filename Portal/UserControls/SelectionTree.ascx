<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="SelectionTree.ascx.cs" Inherits="SelectionTree" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxTreeList" TagPrefix="dx" %>
<dx:ASPxTreeList ID="TreeDeps" runat="server" KeyFieldName="Id" ParentFieldName="IdParent">
    <Columns>
        <dx:TreeListDataColumn FieldName="Name" />
    </Columns>
</dx:ASPxTreeList>
