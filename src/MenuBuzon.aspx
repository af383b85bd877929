<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="MenuBuzon.aspx.cs" Inherits="SistemaCtrlDoctos.MenuBuzon" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <meta charset="utf-8" />
    <title>Buzón de Quejas y Sugerencias</title>
</head>
<body>
    <h1>Buzón de Quejas y Sugerencias</h1>
    <ul>
        <li><a href="BuzonQuejas.aspx">Registrar una queja o sugerencia</a></li>
        <li><a href="WebForm1.aspx">Seguimiento y evaluación</a></li>
        <li><a href="AdministrarBuzon.aspx">Administrar el buzón</a></li>
    </ul>
</body>
</html>
