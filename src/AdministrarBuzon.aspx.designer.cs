namespace SistemaCtrlDoctos
{
    public partial class AdministrarBuzon
    {
        protected global::System.Web.UI.WebControls.ImageButton btnAsignar;
        protected global::System.Web.UI.WebControls.ImageButton btnDescargar;
        protected global::System.Web.UI.WebControls.ImageButton btnDesestimar;
        protected global::System.Web.UI.ScriptManager scriptBQ;
        protected global::System.Web.UI.UpdatePanel upBQ;
        protected global::System.Web.UI.WebControls.TextBox txtResolucion;
        protected global::System.Web.UI.WebControls.TextBox txtRetrolimentacion;
        protected global::System.Web.UI.WebControls.TextBox txtAsignado;
        protected global::System.Web.UI.WebControls.TextBox txtFolio;
        protected global::System.Web.UI.WebControls.Button btnDatosBQ;
        protected global::System.Web.UI.WebControls.TextBox txtFecha;
        protected global::System.Web.UI.WebControls.Label lblStatus;
        protected global::System.Web.UI.WebControls.TextBox txtNombre;
        protected global::System.Web.UI.WebControls.TextBox txtEmail;
        protected global::System.Web.UI.WebControls.TextBox txtTelefono;
        protected global::System.Web.UI.WebControls.TextBox txtNoControl;
        protected global::System.Web.UI.WebControls.TextBox txtCarrera;
        protected global::System.Web.UI.WebControls.TextBox txtSemestre;
        protected global::System.Web.UI.WebControls.TextBox txtGrupo;
        protected global::System.Web.UI.WebControls.TextBox txtTurno;
        protected global::System.Web.UI.WebControls.TextBox txtAula;
        protected global::System.Web.UI.WebControls.TextBox txtDescripcion;
        protected global::System.Web.UI.UpdateProgress progressHistorial;
        protected global::System.Web.UI.WebControls.DropDownList ddlUsuario;
        protected global::System.Web.UI.WebControls.SqlDataSource SDSUsuarioAsignado;
        protected global::System.Web.UI.WebControls.TextBox txtMensaje;
        protected global::System.Web.UI.WebControls.Button btnGuardar;
    }
}
