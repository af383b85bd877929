<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="WebForm1.aspx.cs" Inherits="SistemaCtrlDoctos.WebForm1" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <meta charset="utf-8" />
    <title>Seguimiento del Buzón de Quejas y Sugerencias</title>
    <script type="text/javascript">
        // consultar el seguimiento con el correo y el folio
        function buscar() {
            var xhr = new XMLHttpRequest();
            xhr.open('POST', 'WebForm1.aspx/datosSeguimiento');
            xhr.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
            xhr.onload = function () { mostrar(JSON.parse(xhr.responseText).d); };
            xhr.send(JSON.stringify({
                email: document.getElementById('<%= txtEmail.ClientID %>').value,
                noFolio: document.getElementById('<%= txtFolio.ClientID %>').value
            }));
        }

        function mostrar(datos) {
            var resultado = document.getElementById('resultado');
            document.getElementById('evaluacion').style.display = 'none';
            if (datos[0] == 'Denegado')
                resultado.innerHTML = 'No tiene acceso a la información de este folio.';
            else if (datos[0] == null)
                resultado.innerHTML = 'La solicitud aún no ha sido asignada.';
            else {
                resultado.innerHTML = 'Folio: ' + datos[0] + '<br/>Asignado a: ' + datos[1] + '<br/>Estatus: ' + datos[2] + '<br/>Fecha límite: ' + datos[3];
                if (datos[4]) {
                    document.getElementById('<%= txtTipo.ClientID %>').value = datos[4];
                    document.getElementById('<%= txtFolioR.ClientID %>').value = datos[0];
                    document.getElementById('calificar').style.display = datos[4] == 'Solicitante' ? 'block' : 'none';
                    document.getElementById('evaluacion').style.display = 'block';
                }
            }
        }

        function calificar(calificacion) {
            document.getElementById('<%= txtEvaluacion.ClientID %>').value = calificacion;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Seguimiento del Buzón de Quejas y Sugerencias</h1>
        <p>Correo electrónico: <asp:TextBox ID="txtEmail" runat="server"></asp:TextBox>
            No. de Folio: <asp:TextBox ID="txtFolio" runat="server"></asp:TextBox>
            <input type="button" value="Consultar" onclick="buscar();" /></p>
        <p id="resultado"></p>
        <div id="evaluacion" style="display: none">
            <p>Usted es: <asp:TextBox ID="txtTipo" runat="server"></asp:TextBox>
                Folio: <asp:TextBox ID="txtFolioR" runat="server"></asp:TextBox></p>
            <p id="calificar">Califique la resolución:
                <select onchange="calificar(this.value);">
                    <option value=""></option>
                    <option>EXCELENTE</option>
                    <option>BUENA</option>
                    <option>REGULAR</option>
                    <option>MALA</option>
                </select>
                <asp:TextBox ID="txtEvaluacion" runat="server"></asp:TextBox></p>
            <p>Comentarios:<br /><asp:TextBox ID="txtComentarios" runat="server" TextMode="MultiLine" Rows="5" Columns="80"></asp:TextBox></p>
            <asp:Button ID="btnEvaluar" runat="server" Text="Enviar" OnClick="btnEvaluar_Click" />
        </div>
        <a href="MenuBuzon.aspx">Regresar</a>
    </form>
</body>
</html>
