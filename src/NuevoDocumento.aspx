<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NuevoDocumento.aspx.cs" Inherits="SistemaCtrlDoctos.NuevoDocumento" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <meta charset="utf-8" />
    <title>Nuevo Documento</title>
    <script type="text/javascript">
        // obtener el siguiente codigo disponible para la seleccion actual
        function siguienteCodigo() {
            var valor = function (id) { return document.getElementById(id).value; };
            PageMethods.getLastDoc(valor('<%= ddlProceso.ClientID %>'), valor('<%= ddlTipo.ClientID %>'), valor('<%= ddlFmt.ClientID %>'),
                valor('<%= ddlDocumento.ClientID %>'), valor('<%= ddlAnexo.ClientID %>'), function (codigo) {
                    document.getElementById('<%= txtCodigo.ClientID %>').value = codigo;
                });
        }
        window.onload = siguienteCodigo;
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true"></asp:ScriptManager>
        <h1>Nuevo Documento</h1>
        <p>Proceso: <asp:DropDownList ID="ddlProceso" runat="server" DataSourceID="SDSProceso" DataTextField="NombreCategoria" DataValueField="Clave" onchange="siguienteCodigo();"></asp:DropDownList>
            <asp:SqlDataSource ID="SDSProceso" runat="server" ConnectionString="<%$ ConnectionStrings:Control_DocumentosEntities %>" ProviderName="Npgsql"
                SelectCommand='SELECT "Clave", "NombreCategoria" FROM dbo."tCategoriasDocumentos" ORDER BY "NombreCategoria"'></asp:SqlDataSource></p>
        <p>Tipo: <asp:DropDownList ID="ddlTipo" runat="server" onchange="siguienteCodigo();">
                <asp:ListItem Value="PO" Text="Procedimiento"></asp:ListItem>
                <asp:ListItem Value="IT" Text="Formato interno"></asp:ListItem>
            </asp:DropDownList></p>
        <p>¿Es formato? <asp:DropDownList ID="ddlFmt" runat="server" onchange="siguienteCodigo();">
                <asp:ListItem Value="N" Text="No"></asp:ListItem>
                <asp:ListItem Value="Y" Text="Sí"></asp:ListItem>
            </asp:DropDownList>
            ¿Es anexo? <asp:DropDownList ID="ddlAnexo" runat="server" onchange="siguienteCodigo();">
                <asp:ListItem Value="N" Text="No"></asp:ListItem>
                <asp:ListItem Value="Y" Text="Sí"></asp:ListItem>
            </asp:DropDownList></p>
        <p>Documento al que pertenece: <asp:DropDownList ID="ddlDocumento" runat="server" DataSourceID="SDSDocumentos" DataTextField="CodigoDocumento" DataValueField="CodigoDocumento" onchange="siguienteCodigo();"></asp:DropDownList>
            <asp:SqlDataSource ID="SDSDocumentos" runat="server" ConnectionString="<%$ ConnectionStrings:Control_DocumentosEntities %>" ProviderName="Npgsql"
                SelectCommand='SELECT "CodigoDocumento" FROM dbo."tDocumentos" ORDER BY "CodigoDocumento"'></asp:SqlDataSource></p>
        <p>Código: <asp:TextBox ID="txtCodigo" runat="server"></asp:TextBox></p>
        <p>Título: <asp:TextBox ID="txtTitulo" runat="server" Columns="60"></asp:TextBox></p>
        <asp:Button ID="btnGuardar" runat="server" Text="Guardar" OnClick="btnGuardar_Click" />
        <a href="Default.aspx">Regresar</a>
    </form>
</body>
</html>
