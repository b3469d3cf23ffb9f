<%@ Page Language="C#" Inherits="UtilitiesWeb.DefaultPage" EnableEventValidation="false" %>
<%@ Register TagPrefix="u" Namespace="BRIRATOR.Utilities.Web.UI" Assembly="BRIRATOR.Utilities" %>
<%@ Register TagPrefix="uw" Namespace="BRIRATOR.Utilities.Web.UI.WebControls" Assembly="BRIRATOR.Utilities" %>
<%@ Register TagPrefix="x" Namespace="UtilitiesWeb" Assembly="UtilitiesWeb" %>
<html>
<head runat="server"><title>BRIRATOR.Utilities</title>
<u:MetaTag runat="server" Name="description" Content="BRIRATOR.Utilities example" /></head>
<body>
<form id="form" runat="server" enctype="multipart/form-data">
<p>New since a day ago: <asp:Label ID="isNew" runat="server" /></p>
<p>This page: <asp:Label ID="self" runat="server" /></p>
<u:IFrame ID="frame" runat="server" NavigateUrl="Scraped.html" Width="300" Height="60" />
<u:FlashControl runat="server" Url="movie.swf" Width="120" Height="40" />
<uw:DropDownList ID="colors" runat="server" />
<uw:ListBox ID="shapes" runat="server" />
<uw:SortedDropDownList ID="byText" runat="server"><asp:ListItem Value="1" Text="pear" /><asp:ListItem Value="3" Text="apple" /><asp:ListItem Value="2" Text="fig" /></uw:SortedDropDownList>
<uw:SortedListBox ID="byValueDesc" runat="server" SortMode="Value" SortDirection="Desc"><asp:ListItem Value="1" Text="pear" /><asp:ListItem Value="3" Text="apple" /><asp:ListItem Value="2" Text="fig" /></uw:SortedListBox>
<uw:SortedCheckBoxList ID="unsorted" runat="server" SortMode="None"><asp:ListItem Value="1" Text="pear" /><asp:ListItem Value="3" Text="apple" /><asp:ListItem Value="2" Text="fig" /></uw:SortedCheckBoxList>
<uw:SortedRadioButtonList ID="byTextDesc" runat="server" SortDirection="Desc"><asp:ListItem Value="1" Text="pear" /><asp:ListItem Value="3" Text="apple" /><asp:ListItem Value="2" Text="fig" /></uw:SortedRadioButtonList>
<asp:DataGrid ID="grid" runat="server" AutoGenerateColumns="false">
  <Columns>
    <uw:MultipleFieldsColumn HeaderText="Person" DataFields="First,Last" DataFormatString="{1}, {0}" />
    <uw:DetailColumn HeaderText="Orders" DataRelation="PersonOrders" />
  </Columns>
</asp:DataGrid>
<x:Greeting runat="server" Skin="Greeting.ascx" />
<uw:ScrapeWebpage ID="scrape" runat="server" EnableCaching="false" />
<p><asp:FileUpload ID="upload" runat="server" />
<asp:Button ID="send" runat="server" Text="Send" /></p>
<uw:FileSizeValidator runat="server" ControlToValidate="upload" MaxFileSize="100" ErrorMessage="file too large" />
<uw:FileExtensionValidator runat="server" ControlToValidate="upload" AllowedExtensions=".txt,.csv" ErrorMessage="extension refused" />
<uw:FileContentTypeValidator runat="server" ControlToValidate="upload" ForbiddenContentTypes="application/octet-stream" ErrorMessage="content type refused" />
<uw:FileContentsValidator ID="contents" runat="server" ControlToValidate="upload" ErrorMessage="contents refused" />
<u:ScrollInView runat="server" />
</form>
</body>
</html>
