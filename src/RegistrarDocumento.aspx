<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="RegistrarDocumento.aspx.cs" Inherits="SistemaCtrlDoctos.RegistrarDocumento" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <meta charset="utf-8" />
    <title>Registrar Solicitud de Documento</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Registrar Solicitud de Documento</h1>
        <p>Código: <asp:TextBox ID="txtCodigo" runat="server"></asp:TextBox>
            <asp:Button ID="btnBuscar" runat="server" Text="Buscar" OnClick="btnBuscar_Click" />
            <asp:HiddenField ID="hfIdDocumento" runat="server" Value="0" /></p>
        <p>Nombre: <asp:TextBox ID="txtNombre" runat="server" Columns="60"></asp:TextBox></p>
        <p>No. de Revisión: <asp:TextBox ID="txtRevision" runat="server" Text="0"></asp:TextBox></p>
        <p>Proceso: <asp:DropDownList ID="ddlCategoria" runat="server" DataTextField="NombreCategoria" DataValueField="IdCategoria"></asp:DropDownList></p>
        <p>Documento: <asp:FileUpload ID="fuDocumento" runat="server" /></p>
        <p>Archivo nativo: <asp:FileUpload ID="fuNativo" runat="server" /></p>
        <p>Archivos de soporte: <asp:FileUpload ID="fuSoporte" runat="server" AllowMultiple="true" /></p>
        <asp:Button ID="btnEnviar" runat="server" Text="Enviar solicitud" OnClick="btnEnviar_Click" />
        <a href="Default.aspx">Regresar</a>
    </form>
</body>
</html>
