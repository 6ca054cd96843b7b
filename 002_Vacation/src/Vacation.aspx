<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Vacation.aspx.cs" Inherits="Vacation.Vacation" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Vacation</title>
</head>
<body>
  <form id="formVacation" runat="server">
    <asp:ScriptManager ID="ScriptManager" runat="server" />
    <asp:UpdatePanel ID="UpdatePanelYears" runat="server" UpdateMode="Conditional">
      <Triggers>
        <asp:AsyncPostBackTrigger ControlID="ButtonClear" />
        <asp:AsyncPostBackTrigger ControlID="ButtonDelete" />
        <asp:AsyncPostBackTrigger ControlID="ButtonApply" />
      </Triggers>
      <ContentTemplate>
        <asp:Button ID="ButtonPred" runat="server" Text="&lt;" OnClick="ButtonPred_Click" />
        <asp:Label ID="LabelCurrYear" runat="server" />
        <asp:Button ID="ButtonNext" runat="server" Text="&gt;" OnClick="ButtonNext_Click" />
        <table>
        <tr>
          <td><asp:Calendar ID="Calendar1" runat="server" ShowNextPrevMonth="false" OnDayRender="Calendar_DayRender" OnSelectionChanged="Calendar_SelectionChanged" /></td>
          <td><asp:Calendar ID="Calendar2" runat="server" ShowNextPrevMonth="false" OnDayRender="Calendar_DayRender" OnSelectionChanged="Calendar_SelectionChanged" /></td>
          <td><asp:Calendar ID="Calendar3" runat="server" ShowNextPrevMonth="false" OnDayRender="Calendar_DayRender" OnSelectionChanged="Calendar_SelectionChanged" /></td>
          <td><asp:Calendar ID="Calendar4" runat="server" ShowNextPrevMonth="false" OnDayRender="Calendar_DayRender" OnSelectionChanged="Calendar_SelectionChanged" /></td>
        </tr>
        <tr>
          <td><asp:Calendar ID="Calendar5" runat="server" ShowNextPrevMonth="false" OnDayRender="Calendar_DayRender" OnSelectionChanged="Calendar_SelectionChanged" /></td>
          <td><asp:Calendar ID="Calendar6" runat="server" ShowNextPrevMonth="false" OnDayRender="Calendar_DayRender" OnSelectionChanged="Calendar_SelectionChanged" /></td>
          <td><asp:Calendar ID="Calendar7" runat="server" ShowNextPrevMonth="false" OnDayRender="Calendar_DayRender" OnSelectionChanged="Calendar_SelectionChanged" /></td>
          <td><asp:Calendar ID="Calendar8" runat="server" ShowNextPrevMonth="false" OnDayRender="Calendar_DayRender" OnSelectionChanged="Calendar_SelectionChanged" /></td>
        </tr>
        <tr>
          <td><asp:Calendar ID="Calendar9" runat="server" ShowNextPrevMonth="false" OnDayRender="Calendar_DayRender" OnSelectionChanged="Calendar_SelectionChanged" /></td>
          <td><asp:Calendar ID="Calendar10" runat="server" ShowNextPrevMonth="false" OnDayRender="Calendar_DayRender" OnSelectionChanged="Calendar_SelectionChanged" /></td>
          <td><asp:Calendar ID="Calendar11" runat="server" ShowNextPrevMonth="false" OnDayRender="Calendar_DayRender" OnSelectionChanged="Calendar_SelectionChanged" /></td>
          <td><asp:Calendar ID="Calendar12" runat="server" ShowNextPrevMonth="false" OnDayRender="Calendar_DayRender" OnSelectionChanged="Calendar_SelectionChanged" /></td>
        </tr>
        </table>
      </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="UpdatePanelEmployeeData" runat="server" UpdateMode="Conditional">
      <Triggers>
        <asp:AsyncPostBackTrigger ControlID="ButtonPred" />
        <asp:AsyncPostBackTrigger ControlID="ButtonNext" />
      </Triggers>
      <ContentTemplate>
        <p><asp:Label ID="LabelEmployee" runat="server" /></p>
        <p><asp:Label ID="_LabelTotalAbsence" runat="server" Text="Total absence: " /><asp:Label ID="LabelTotalAbsence" runat="server" /></p>
        <p><asp:Label ID="_LabelTotalDays" runat="server" Text="Days in the year: " /><asp:Label ID="LabelTotalDays" runat="server" /></p>
        <p>
          <asp:Label ID="LabelType" runat="server" Text="Type: " /><asp:DropDownList ID="DropDownListType" runat="server" />
          <asp:Button ID="ButtonClear" runat="server" Text="Clear" OnClick="ButtonClear_Click" />
          <asp:Button ID="ButtonDelete" runat="server" Text="Delete" OnClick="ButtonDelete_Click" />
          <asp:Button ID="ButtonApply" runat="server" Text="Apply" OnClick="ButtonApply_Click" />
        </p>
        <asp:Table ID="TableDesignation" runat="server" />
      </ContentTemplate>
    </asp:UpdatePanel>
  </form>
</body>
</html>
