/*
 * Code-behind for a form that saves one submission: the first load puts a folio from
 * ClsTransacciones.getNvoFolio into txtFolio. btnEnviar_Click passes that folio and ten other text
 * fields to guardarBuzon. It then writes a script that alerts the outcome and moves the browser to
 * MenuBuzon.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SistemaCtrlDoctos
{
    public partial class BuzonQuejas : System.Web.UI.Page
    {
        ClsTransacciones objt = new ClsTransacciones();

        protected void Page_Load(object sender, EventArgs e)
        {
            // mostrar el siguiente folio disponible
            if (!IsPostBack)
                txtFolio.Text = objt.getNvoFolio();
        }

        // evento del boton para guardar la queja o sugerencia
        protected void btnEnviar_Click(object sender, EventArgs e)
        {
            string alertMsg;

            if (objt.guardarBuzon(txtFolio.Text, txtNombre.Text, txtEmail.Text, txtTelefono.Text, txtNoControl.Text, txtCarrera.Text, txtSemestre.Text, txtGrupo.Text, txtTurno.Text, txtAula.Text, txtDescripcion.Text))
                alertMsg = "Su solicitud fue registrada con el No. de Folio: " + txtFolio.Text;
            else
                alertMsg = "Ha ocurrido un error en el registro. Verifique que su correo sea institucional.";

            // Encoding is needed because the message includes txtFolio's text, and an apostrophe
            // in it would otherwise close the quoted string of the alert.
            alertMsg = string.Format("alert('{0}');", HttpUtility.JavaScriptStringEncode(alertMsg));
            Response.Write("<script language='javascript'>" + alertMsg + "window.location.href='MenuBuzon.aspx';</script>");
        }
    }
}
