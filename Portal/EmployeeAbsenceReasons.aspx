<%@ Page Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="EmployeeAbsenceReasons.aspx.cs" Inherits="PanelAbsenceList" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web" TagPrefix="dx" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <script>
        function showPanel() { document.getElementById('absencePanel').style.display = 'block'; }
    </script>
    <h3><%: textAbsences %></h3>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <dx:ASPxButton ID="ASPxButtonRefresh" runat="server" Text="Refresh" OnClick="ASPxButtonRefresh_Click" />
            <dx:ASPxButton ID="ButtonNew" runat="server" OnClick="ButtonNew_Click" />
            <dx:ASPxButton ID="ASPxButtonJustify" runat="server" OnClick="ASPxButtonJustify_Click" />
            <dx:ASPxGridView ID="ASPxGridView1" runat="server" KeyFieldName="IdAbsences" AutoGenerateColumns="false"
                OnHtmlRowPrepared="ASPxGridView1_HtmlRowPrepared" OnRowDeleting="ASPxGridView1_RowDeleting"
                OnRowUpdating="ASPxGridView1_RowUpdating" OnCustomButtonCallback="ASPxGridView1_CustomButtonCallback">
                <ClientSideEvents
                    CustomButtonClick="function(s,e){ if(e.buttonID=='gridEditButton') s.StartEditRow(e.visibleIndex); else if(e.buttonID=='deleteButton') { if(confirm('Delete this absence?')) s.DeleteRow(e.visibleIndex); } else e.processOnServer=true; }"
                    EndCallback="function(s,e){ if(s.cpAlertMessage) alert(s.cpAlertMessage); if(s.cpShowPanel) showPanel(); }" />
                <Columns>
                    <dx:GridViewCommandColumn ShowSelectCheckbox="true">
                        <CustomButtons>
                            <dx:GridViewCommandColumnCustomButton ID="processOnServerSeeButton" Text="See" />
                            <dx:GridViewCommandColumnCustomButton ID="gridEditButton" Text="Change reason" />
                            <dx:GridViewCommandColumnCustomButton ID="deleteButton" Text="Delete" />
                        </CustomButtons>
                    </dx:GridViewCommandColumn>
                    <dx:GridViewDataTextColumn FieldName="EmployeeName" Caption="Employee" />
                    <dx:GridViewDataDateColumn FieldName="StartDate" Caption="Start" />
                    <dx:GridViewDataComboBoxColumn FieldName="IdReasons" Caption="Reason">
                        <PropertiesComboBox TextField="Name" ValueField="IdReasons" />
                    </dx:GridViewDataComboBoxColumn>
                    <dx:GridViewDataColumn Name="Download" Caption="Justifications">
                        <DataItemTemplate>
                            <asp:ImageButton ID="ImageButtonDownload" runat="server" AlternateText="Download"
                                ImageUrl="~/download.png" CommandArgument='<%# Eval("IdAbsences") %>' OnCommand="ImageButtonDownload_Command" />
                        </DataItemTemplate>
                    </dx:GridViewDataColumn>
                </Columns>
            </dx:ASPxGridView>
        </ContentTemplate>
    </asp:UpdatePanel>
    <div id="absencePanel" style="display: none; border: 1px solid #888; padding: 8px; margin-top: 8px">
        <b><%: PanelAbsenceAbsenceSelected?.Absence.IsNew == true ? "New absence" : "Absence" %></b>
        <a href="javascript:void(0)" onclick="this.parentNode.style.display='none'">Close</a><br />
        <% if (PanelAbsenceAbsenceSelected?.Absence.IsNew == true) { %>
        Reason: <asp:DropDownList ID="DropDownListReason" runat="server" DataTextField="Name" DataValueField="IdReasons" /><br />
        Start: <dx:ASPxTextBox ID="TextBoxStart" runat="server" TextMode="Time" />
        End: <dx:ASPxTextBox ID="TextBoxEnd" runat="server" TextMode="Time" /><br />
        Hours: <dx:ASPxTextBox ID="TextBoxHours" runat="server" /><br />
        Comments: <dx:ASPxTextBox ID="TextBoxComments" runat="server" /><br />
        <dx:ASPxButton ID="ButtonSaveAbsence" runat="server" Text="Save" OnClick="ButtonSaveAbsence_Click" />
        <% } else { %>
        Reason: <%: PanelAbsenceAbsenceSelected?.Reason.Name %><br />
        Start: <%: PanelAbsenceAbsenceSelected?.Absence.StartDate %><br />
        Hours: <%: PanelAbsenceAbsenceSelected?.Absence.Hours %><br />
        Comments: <%: PanelAbsenceAbsenceSelected?.Absence.Comments %>
        <% } %>
    </div>
</asp:Content>
