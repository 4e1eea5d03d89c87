<%@ Page Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="TSRImport.aspx.cs" Inherits="time.track_portal.ImportExport.TSRImport" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web" TagPrefix="dx" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3><dx:ASPxLabel ID="PageHeaderLabel" runat="server" /></h3>
    <h4><dx:ASPxLabel ID="Label1" runat="server" /></h4>
    <dx:ASPxUploadControl ID="ASPxUploadControl1" runat="server" OnFileUploadComplete="ASPxUploadControl1_FileUploadComplete" />
    <dx:ASPxButton ID="ASPxButtonConsult1" runat="server" Text="Consult" OnClick="ASPxButtonConsult1_Click" />
    <dx:ASPxGridView ID="ASPxGridView1" runat="server" KeyFieldName="id" Visible="false" />
    <dx:ASPxButton ID="ASPxButton9" runat="server" OnClick="ASPxButton9_Click" />
    <dx:ASPxButton ID="ASPxButton1" runat="server" Enabled="false" OnClick="ButtonImport_Click" />
    <h4><dx:ASPxLabel ID="Label3" runat="server" /></h4>
    <dx:ASPxUploadControl ID="UploadControl" runat="server" OnFileUploadComplete="UploadControl_FileUploadComplete" />
    <dx:ASPxButton ID="ASPxButtonConsult" runat="server" Text="Consult" OnClick="ASPxButtonConsult_Click" />
    <dx:ASPxGridView ID="ASPxGridView2" runat="server" KeyFieldName="id" Visible="false" />
    <dx:ASPxButton ID="ASPxButton3" runat="server" OnClick="ASPxButton3_Click" />
    <dx:ASPxButton ID="ASPxButton2" runat="server" Enabled="false" OnClick="ASPxButton2_Click" />
</asp:Content>
