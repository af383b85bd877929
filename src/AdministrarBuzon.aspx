<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AdministrarBuzon.aspx.cs" Inherits="SistemaCtrlDoctos.AdministrarBuzon" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <meta charset="utf-8" />
    <title>Administrar Buzón de Quejas y Sugerencias</title>
    <style>
        .etapa { color: #999; }
        .etapaActual { color: #0C231E; font-weight: bold; }
    </style>
    <script type="text/javascript">
        // marcar la etapa de la solicitud (PA, Asig, EAS, C) y mostrar la calificacion
        function BQPosition(clave, calificacion) {
            var etapas = ['PA', 'Asig', 'EAS', 'C'];
            for (var i = 0; i < etapas.length; i++)
                document.getElementById('etapa' + etapas[i]).className = etapas[i] == clave ? 'etapaActual' : 'etapa';
            document.getElementById('calificacion').innerHTML = calificacion;
        }

        function mostrarAsignacion() {
            document.getElementById('asignacion').style.display = 'block';
            mostrarJefe();
            return false;
        }

        // obtener el jefe directo del usuario elegido
        function mostrarJefe() {
            var idUsuario = document.getElementById('<%= ddlUsuario.ClientID %>').value;
            PageMethods.getJefeDirecto(idUsuario, function (jefe) {
                document.getElementById('jefeDirecto').innerHTML = jefe;
            });
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="scriptBQ" runat="server" EnablePageMethods="true"></asp:ScriptManager>
        <h1>Administrar Buzón de Quejas y Sugerencias</h1>
        <asp:UpdatePanel ID="upBQ" runat="server">
            <ContentTemplate>
                <p>No. de Folio: <asp:TextBox ID="txtFolio" runat="server"></asp:TextBox>
                    <asp:Button ID="btnDatosBQ" runat="server" Text="Buscar" OnClick="btnDatosBQ_Click" /></p>
                <p>
                    <span id="etapaPA" class="etapa">Pendiente de Asignación</span> &gt;
                    <span id="etapaAsig" class="etapa">Asignado</span> &gt;
                    <span id="etapaEAS" class="etapa">En Espera de Evaluación</span> &gt;
                    <span id="etapaC" class="etapa">Cerrado</span>
                    Calificación: <span id="calificacion">-</span>
                </p>
                <p>Estatus: <asp:Label ID="lblStatus" runat="server"></asp:Label></p>
                <p>Fecha: <asp:TextBox ID="txtFecha" runat="server" ReadOnly="true"></asp:TextBox>
                    Nombre: <asp:TextBox ID="txtNombre" runat="server" ReadOnly="true"></asp:TextBox>
                    Correo: <asp:TextBox ID="txtEmail" runat="server" ReadOnly="true"></asp:TextBox>
                    Teléfono: <asp:TextBox ID="txtTelefono" runat="server" ReadOnly="true"></asp:TextBox></p>
                <p>No. de Control: <asp:TextBox ID="txtNoControl" runat="server" ReadOnly="true"></asp:TextBox>
                    Carrera: <asp:TextBox ID="txtCarrera" runat="server" ReadOnly="true"></asp:TextBox>
                    Semestre: <asp:TextBox ID="txtSemestre" runat="server" ReadOnly="true"></asp:TextBox>
                    Grupo: <asp:TextBox ID="txtGrupo" runat="server" ReadOnly="true"></asp:TextBox>
                    Turno: <asp:TextBox ID="txtTurno" runat="server" ReadOnly="true"></asp:TextBox>
                    Aula: <asp:TextBox ID="txtAula" runat="server" ReadOnly="true"></asp:TextBox></p>
                <p>Descripción:<br /><asp:TextBox ID="txtDescripcion" runat="server" TextMode="MultiLine" Rows="5" Columns="80" ReadOnly="true"></asp:TextBox></p>
                <p>Asignado (usuario): <asp:TextBox ID="txtAsignado" runat="server" ReadOnly="true"></asp:TextBox></p>
                <p>Resolución: <asp:TextBox ID="txtResolucion" runat="server" ReadOnly="true"></asp:TextBox>
                    Retroalimentación: <asp:TextBox ID="txtRetrolimentacion" runat="server" ReadOnly="true"></asp:TextBox></p>
                <asp:ImageButton ID="btnDescargar" runat="server" ImageUrl="~/App_Themes/Documentos/CtrlDocs/iconos/Descargar.png" AlternateText="Descargar" ToolTip="Descargar" OnClick="btnDescargar_Click" />
                <asp:ImageButton ID="btnAsignar" runat="server" ImageUrl="~/App_Themes/Documentos/CtrlDocs/iconos/Responsable.png" AlternateText="Asignar" ToolTip="Asignar" OnClientClick="return mostrarAsignacion();" />
                <asp:ImageButton ID="btnDesestimar" runat="server" ImageUrl="~/App_Themes/Documentos/CtrlDocs/iconos/Desestimar.png" AlternateText="Desestimar" ToolTip="Desestimar" OnClick="btnDesestimar_Click" />
            </ContentTemplate>
            <Triggers>
                <asp:PostBackTrigger ControlID="btnDescargar" />
                <asp:PostBackTrigger ControlID="btnDesestimar" />
            </Triggers>
        </asp:UpdatePanel>
        <asp:UpdateProgress ID="progressHistorial" runat="server" AssociatedUpdatePanelID="upBQ">
            <ProgressTemplate>Buscando...</ProgressTemplate>
        </asp:UpdateProgress>
        <div id="asignacion" style="display: none">
            <h2>Asignar solicitud</h2>
            <p>Usuario: <asp:DropDownList ID="ddlUsuario" runat="server" DataSourceID="SDSUsuarioAsignado" DataTextField="NombreCompleto" DataValueField="IdUsuario" onchange="mostrarJefe();"></asp:DropDownList>
                Jefe directo: <span id="jefeDirecto"></span></p>
            <asp:SqlDataSource ID="SDSUsuarioAsignado" runat="server" ConnectionString="<%$ ConnectionStrings:Control_DocumentosEntities %>" ProviderName="Npgsql"
                SelectCommand='SELECT "IdUsuario", "NombreCompleto" FROM dbo."tUsuarios" WHERE "Eliminado" = @Eliminado ORDER BY "NombreCompleto"'>
                <SelectParameters>
                    <asp:Parameter Name="Eliminado" Type="Boolean" DefaultValue="false" />
                </SelectParameters>
            </asp:SqlDataSource>
            <p>Instrucciones:<br /><asp:TextBox ID="txtMensaje" runat="server" TextMode="MultiLine" Rows="4" Columns="80"></asp:TextBox></p>
            <asp:Button ID="btnGuardar" runat="server" Text="Guardar" OnClick="btnGuardar_Click" />
        </div>
        <a href="MenuBuzon.aspx">Regresar</a>
    </form>
</body>
</html>
