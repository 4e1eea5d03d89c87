<%@ Page Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="UnikpeopleExport.aspx.cs" Inherits="time.track_portal.ImportExport.UnikpeopleExport" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Src="~/UserControls/SelectionTree.ascx" TagPrefix="uc" TagName="SelectionTree" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <h3><dx:ASPxImage ID="PageHeaderImage" runat="server" /> <dx:ASPxLabel ID="PageHeaderLabel" runat="server" /></h3>
            <table>
                <tr><td><dx:ASPxLabel ID="ASPxLabelAuthUrl" runat="server" Text="Auth URL:" /></td><td><dx:ASPxTextBox ID="ASPxTextBoxAuthUrl" runat="server" /></td></tr>
                <tr><td><dx:ASPxLabel ID="ASPxLabelApiUrl" runat="server" Text="API URL:" /></td><td><dx:ASPxTextBox ID="ASPxTextBoxApiUrl" runat="server" /></td></tr>
                <tr><td><dx:ASPxLabel ID="ASPxLabelAuthCode" runat="server" Text="Auth code:" /></td><td><dx:ASPxTextBox ID="ASPxTextBoxAuthCode" runat="server" /></td></tr>
                <tr><td><dx:ASPxLabel ID="ASPxLabelLogin" runat="server" Text="Login:" /></td><td><dx:ASPxTextBox ID="ASPxTextBoxLogin" runat="server" /></td></tr>
                <tr><td><dx:ASPxLabel ID="ASPxLabelPassword" runat="server" Text="Password:" /></td><td><dx:ASPxTextBox ID="ASPxTextBoxPassword" runat="server" Password="true" /></td></tr>
                <tr><td><dx:ASPxLabel ID="ASPxLabelEntityCode" runat="server" Text="Entity code:" /></td><td><dx:ASPxTextBox ID="ASPxTextBoxEntityCode" runat="server" /></td></tr>
                <tr><td><dx:ASPxLabel ID="ASPxLabelEmployees" runat="server" /></td><td><uc:SelectionTree ID="SelectionTree" runat="server" /></td></tr>
                <tr><td><dx:ASPxLabel ID="ASPxLabelStartDate" runat="server" /></td><td><dx:ASPxDateEdit ID="ASPxDateEditStartDate" runat="server" /></td></tr>
                <tr><td><dx:ASPxLabel ID="ASPxLabelEndDate" runat="server" /></td><td><dx:ASPxDateEdit ID="ASPxDateEditEndDate" runat="server" /></td></tr>
                <tr><td><dx:ASPxLabel ID="ASPxLabelTypes" runat="server" /></td><td>
                    <dx:ASPxDropDownEdit ID="ASPxDropDownEditTypes" runat="server" ReadOnly="true">
                        <DropDownWindowTemplate>
                            <dx:ASPxListBox ID="listBoxTypes" runat="server" TextField="Name" ValueField="Id" />
                        </DropDownWindowTemplate>
                    </dx:ASPxDropDownEdit>
                </td></tr>
            </table>
            <dx:ASPxButton ID="ButtonConsult" runat="server" OnClick="ButtonConsult_Click" />
            <dx:ASPxGridView ID="ASPxGridView1" runat="server" AutoGenerateColumns="false">
                <Columns>
                    <dx:GridViewDataTextColumn FieldName="EntityType" Caption="Type" />
                    <dx:GridViewDataTextColumn FieldName="Number" Caption="Number" />
                    <dx:GridViewDataTextColumn FieldName="EmployeeNumber" Caption="HR number" />
                    <dx:GridViewDataTextColumn FieldName="EmployeeName" Caption="Employee" />
                    <dx:GridViewDataDateColumn FieldName="Date" Caption="Date" />
                    <dx:GridViewDataDateColumn FieldName="EndDate" Caption="Until" />
                    <dx:GridViewDataDateColumn FieldName="EntryDateTime" Caption="Entry" />
                    <dx:GridViewDataDateColumn FieldName="ExitDateTime" Caption="Exit" />
                    <dx:GridViewDataTextColumn FieldName="Code" Caption="Code" />
                    <dx:GridViewDataTextColumn FieldName="Quantity" Caption="Quantity" />
                    <dx:GridViewDataTextColumn FieldName="AbsenceMealAllowance" Caption="Meal allowances" />
                    <dx:GridViewDataTextColumn FieldName="VacationMealAllowance" Caption="Meal allowances" />
                </Columns>
            </dx:ASPxGridView>
            <dx:ASPxButton ID="ButtonExport" runat="server" OnClick="ButtonExport_Click" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
