<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="SistemaCtrlDoctos.Default" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <meta charset="utf-8" />
    <title>Sistema de Control de Documentos</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Sistema de Control de Documentos</h1>
        <asp:Panel ID="pnlLogin" runat="server" DefaultButton="btnEntrar">
            <p>Usuario: <asp:TextBox ID="txtUsuario" runat="server"></asp:TextBox></p>
            <p>Contraseña: <asp:TextBox ID="txtPassword" runat="server" TextMode="Password"></asp:TextBox></p>
            <asp:Button ID="btnEntrar" runat="server" Text="Entrar" OnClick="btnEntrar_Click" />
        </asp:Panel>
        <asp:Panel ID="pnlMenu" runat="server" Visible="false">
            <ul>
                <li><a href="MenuBuzon.aspx">Buzón de Quejas y Sugerencias</a></li>
                <li><a href="NuevoDocumento.aspx">Nuevo Documento</a></li>
                <li><a href="RegistrarDocumento.aspx">Registrar Solicitud de Documento</a></li>
            </ul>
        </asp:Panel>
    </form>
</body>
</html>
