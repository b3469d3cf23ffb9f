<%@ Control Language="C#" %>
<span class="skin">Hello, <asp:Label ID="name" runat="server" />!</span>
