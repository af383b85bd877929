namespace SistemaCtrlDoctos
{
    public partial class WebForm1
    {
        protected global::System.Web.UI.WebControls.TextBox txtComentarios;
        protected global::System.Web.UI.WebControls.Button btnEvaluar;
        protected global::System.Web.UI.WebControls.TextBox txtEvaluacion;
        protected global::System.Web.UI.WebControls.TextBox txtTipo;
        protected global::System.Web.UI.WebControls.TextBox txtFolioR;
        protected global::System.Web.UI.WebControls.TextBox txtEmail;
        protected global::System.Web.UI.WebControls.TextBox txtFolio;
    }
}
