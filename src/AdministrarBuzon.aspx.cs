/*
 * Serves a page where a user whose type key is RD looks up a complaint-box request by folio,
 * reviews its details, and assigns, downloads or dismisses it. Every load checks the session
 * user's type, and the static getJefeDirecto repeats that check itself because page methods run
 * without the page lifecycle. btnDatosBQ fills the form from the positional string array returned
 * by datosBQ. The other buttons act on whatever folio is currently in txtFolio. Results reach the
 * browser as alert scripts, followed by a reload of this page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Threading;

namespace SistemaCtrlDoctos
{
    public partial class AdministrarBuzon : System.Web.UI.Page
    {
        /// <summary>
        /// Created once per request; db is used only for the access checks.
        /// </summary>
        ClsTransacciones objt = new ClsTransacciones();
        Control_DocumentosEntities db = new Control_DocumentosEntities();

        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing or empty session user is sent to Default.aspx before any data access
            // happens.
            if (Session["IdUsuario"] == null || (Session["IdUsuario"]).ToString() == "")
            {
                Response.Redirect("Default.aspx");
            }
            else if (db.tUsuarios.Find(Session["IdUsuario"]).tTiposUsuario.Clave != "RD")
            {
                Response.Redirect("Default.aspx");
            }
        }

        [System.Web.Services.WebMethod(EnableSession = true)]
        public static string getJefeDirecto(int idUsuarioAsignado)
        {
            ClsTransacciones objT = new ClsTransacciones();
            object idUsuario = HttpContext.Current.Session["IdUsuario"];
            // EnableSession is required for HttpContext.Current.Session to be available here. A
            // failed check returns the text Denegado in place of data, so the client must handle
            // that value.
            if (idUsuario == null || idUsuario.ToString() == "" || new Control_DocumentosEntities().tUsuarios.Find(idUsuario).tTiposUsuario.Clave != "RD")
                return "Denegado";

            return objT.getJefeDirecto(idUsuarioAsignado);
        }

        [System.Web.Services.WebMethod]
        public bool asignado(string noFolio)
        {
            return false;
        }

        protected void btnDatosBQ_Click(object sender, EventArgs e)
        {
            // Holds the postback for two seconds before any validation or lookup.
            Thread.Sleep(2000);
            string folio = txtFolio.Text;
            string alertMsg;

            // validar campo de NoFolio
            if (string.IsNullOrEmpty(folio))
            {
                // An empty folio stops here, before datosBQ is called.
                alertMsg = string.Format("alert('{0}');", "Capture No. de Folio.");
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", alertMsg, true);
                return;
            }


            //retornar array de datos
            string[] array = objt.datosBQ(folio);

            // validar que exista un folio
            if (!string.IsNullOrEmpty(array[0]))
            {
                // The array is positional: indexes 0 to 11 are the request details, 12 is the
                // assigned user, 13 is the status, 14 is the file url, 15 is the second BQPosition
                // argument, and 16 and 17 are the resolution and feedback.
                txtFolio.Text = array[0];
                txtFecha.Text = array[1];
                txtNombre.Text = array[2];
                txtEmail.Text = array[3];
                txtTelefono.Text = array[4];
                txtNoControl.Text = array[5];
                txtCarrera.Text = array[6];
                txtSemestre.Text = array[7];
                txtGrupo.Text = array[8];
                txtTurno.Text = array[9];
                txtAula.Text = array[10];
                txtDescripcion.Text = array[11];

                // validar si el usuario ya fue asignado
                if ((array[12] != null) && (array[12] != "0"))
                    btnAsignar.ImageUrl = ResolveUrl("~/App_Themes/Documentos/CtrlDocs/iconos/ResponsableEdit.png") + "?" + DateTime.Now.Ticks.ToString();
                
                // The button is shown only while index 12 is null or "0". For example, "5" hides
                // it and "0" shows it.
                btnAsignar.Visible = false;
                if ((array[12] == null) || (array[12] == "0"))
                    btnAsignar.Visible = true;

                txtAsignado.Text = array[12];
                lblStatus.Text = array[13];

                // obtener url del archivo escaneado con su extension para enviarlo a la libreria de javascrip
                string url = array[14];
                txtResolucion.Text = array[16];
                txtRetrolimentacion.Text = array[17];

                // Both values are encoded so quotes in them cannot break out of the single-quoted
                // JavaScript arguments.
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "script", "BQPosition('" + HttpUtility.JavaScriptStringEncode(url) + "','" + HttpUtility.JavaScriptStringEncode(array[15]) + "');", true);
            }
            else
            {
                // txtFolio keeps what the user typed, and all other fields are cleared.
                txtFecha.Text = string.Empty;
                txtNombre.Text = string.Empty;
                txtEmail.Text = string.Empty;
                txtTelefono.Text = string.Empty;
                txtNoControl.Text = string.Empty;
                txtCarrera.Text = string.Empty;
                txtSemestre.Text = string.Empty;
                txtGrupo.Text = string.Empty;
                txtTurno.Text = string.Empty;
                txtAula.Text = string.Empty;
                txtDescripcion.Text = string.Empty;
                btnAsignar.Visible = true;
                txtAsignado.Text = string.Empty;
                lblStatus.Text = string.Empty;
                txtResolucion.Text = string.Empty;
                txtRetrolimentacion.Text = string.Empty;

                // The folio is user input inside a quoted alert string, so the whole message is
                // encoded.
                alertMsg = string.Format("alert('{0}');", HttpUtility.JavaScriptStringEncode("No existe información para el Folio: " + folio));
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alert", alertMsg, true);
            }
        }

        protected void btnDescargar_Click(object sender, ImageClickEventArgs e)
        {
            // descargar documento
            objt.descargarSolicitudBQ(txtFolio.Text);
        }

        // guardar asignacion de la solicitud al usuario requerido
        protected void btnGuardar_Click(object sender, EventArgs e)
        {
            string alertMsg;
            // Convert.ToInt32 throws if the selected value is not numeric.
            if (objt.guardarAsignacion(Convert.ToInt32(ddlUsuario.SelectedValue), txtFolio.Text, txtMensaje.Text))
                alertMsg = "Asignación realizada correctamente";
            else
                alertMsg = "Ha ocurrido un error en el registro.";

            alertMsg = string.Format("alert('{0}');", alertMsg);
            // Navigating back to this page afterward resets the form.
            Response.Write("<script language='javascript'>" + alertMsg + ";window.location.href='AdministrarBuzon.aspx';</script>");
        }

        // evento del boton para desestimar la solicitud
        protected void btnDesestimar_Click(object sender, ImageClickEventArgs e)
        {
            string noFolio = txtFolio.Text;
            // metodo para actualizar el status de la solicitud, 7: desestimada
            objt.desestimarSolicitud(noFolio);
            
            // The redirect reloads the page, clearing the form of the dismissed request.
            Response.Redirect("AdministrarBuzon.aspx");
        }
    }
}
