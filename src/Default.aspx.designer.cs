namespace SistemaCtrlDoctos
{
    public partial class Default
    {
        protected global::System.Web.UI.WebControls.Panel pnlLogin;
        protected global::System.Web.UI.WebControls.TextBox txtUsuario;
        protected global::System.Web.UI.WebControls.TextBox txtPassword;
        protected global::System.Web.UI.WebControls.Button btnEntrar;
        protected global::System.Web.UI.WebControls.Panel pnlMenu;
    }
}
