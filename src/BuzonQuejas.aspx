<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="BuzonQuejas.aspx.cs" Inherits="SistemaCtrlDoctos.BuzonQuejas" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <meta charset="utf-8" />
    <title>Buzón de Quejas y Sugerencias</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Buzón de Quejas y Sugerencias</h1>
        <p>No. de Folio: <asp:TextBox ID="txtFolio" runat="server" ReadOnly="true"></asp:TextBox></p>
        <p>Nombre: <asp:TextBox ID="txtNombre" runat="server"></asp:TextBox></p>
        <p>Correo electrónico institucional: <asp:TextBox ID="txtEmail" runat="server"></asp:TextBox></p>
        <p>Teléfono: <asp:TextBox ID="txtTelefono" runat="server"></asp:TextBox></p>
        <p>No. de Control: <asp:TextBox ID="txtNoControl" runat="server"></asp:TextBox></p>
        <p>Carrera: <asp:TextBox ID="txtCarrera" runat="server"></asp:TextBox></p>
        <p>Semestre: <asp:TextBox ID="txtSemestre" runat="server"></asp:TextBox>
            Grupo: <asp:TextBox ID="txtGrupo" runat="server"></asp:TextBox>
            Turno: <asp:TextBox ID="txtTurno" runat="server"></asp:TextBox>
            Aula: <asp:TextBox ID="txtAula" runat="server"></asp:TextBox></p>
        <p>Descripción de la queja o sugerencia:<br />
            <asp:TextBox ID="txtDescripcion" runat="server" TextMode="MultiLine" Rows="6" Columns="80"></asp:TextBox></p>
        <asp:Button ID="btnEnviar" runat="server" Text="Enviar" OnClick="btnEnviar_Click" />
        <a href="MenuBuzon.aspx">Regresar</a>
    </form>
</body>
</html>
