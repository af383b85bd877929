namespace SistemaCtrlDoctos
{
    public partial class NuevoDocumento
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.TextBox txtCodigo;
        protected global::System.Web.UI.WebControls.DropDownList ddlFmt;
        protected global::System.Web.UI.WebControls.DropDownList ddlAnexo;
        protected global::System.Web.UI.WebControls.TextBox txtTitulo;
        protected global::System.Web.UI.WebControls.DropDownList ddlDocumento;
        protected global::System.Web.UI.WebControls.SqlDataSource SDSDocumentos;
        protected global::System.Web.UI.WebControls.DropDownList ddlProceso;
        protected global::System.Web.UI.WebControls.SqlDataSource SDSProceso;
        protected global::System.Web.UI.WebControls.DropDownList ddlTipo;
        protected global::System.Web.UI.WebControls.Button btnGuardar;
    }
}
