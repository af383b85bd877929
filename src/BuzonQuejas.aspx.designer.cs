namespace SistemaCtrlDoctos
{
    public partial class BuzonQuejas
    {
        protected global::System.Web.UI.WebControls.TextBox txtFolio;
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
        protected global::System.Web.UI.WebControls.Button btnEnviar;
    }
}
