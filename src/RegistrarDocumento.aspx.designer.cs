namespace SistemaCtrlDoctos
{
    public partial class RegistrarDocumento
    {
        protected global::System.Web.UI.WebControls.TextBox txtCodigo;
        protected global::System.Web.UI.WebControls.Button btnBuscar;
        protected global::System.Web.UI.WebControls.HiddenField hfIdDocumento;
        protected global::System.Web.UI.WebControls.TextBox txtNombre;
        protected global::System.Web.UI.WebControls.TextBox txtRevision;
        protected global::System.Web.UI.WebControls.DropDownList ddlCategoria;
        protected global::System.Web.UI.WebControls.FileUpload fuDocumento;
        protected global::System.Web.UI.WebControls.FileUpload fuNativo;
        protected global::System.Web.UI.WebControls.FileUpload fuSoporte;
        protected global::System.Web.UI.WebControls.Button btnEnviar;
    }
}
