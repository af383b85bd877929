/*
 * Login page code-behind: btnEntrar_Click passes the typed user name and password to
 * ClsTransacciones.validarUsuario. On true it hides the login panel and shows the menu panel in
 * the same response. On false it registers a startup script that alerts the error.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SistemaCtrlDoctos
{
    public partial class Default : System.Web.UI.Page
    {
        ClsTransacciones objt = new ClsTransacciones();

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        // validar usuario y mostrar el menu del sistema
        protected void btnEntrar_Click(object sender, EventArgs e)
        {
            if (objt.validarUsuario(txtUsuario.Text, txtPassword.Text))
            {
                pnlLogin.Visible = false;
                pnlMenu.Visible = true;
            }
            else
            {
                string alertMsg = string.Format("alert('{0}');", "Usuario o contraseña incorrectos.");
                ClientScript.RegisterStartupScript(this.GetType(), "alert", alertMsg, true);
            }
        }
    }
}
