/*
 * Registers a new document. Page_Load turns away visitors who have no session user or whose user
 * type key is AD. The static getLastDoc is a page method for client script, and btnGuardar saves
 * the code, title and category, alerts the result and navigates to RegistrarDocumento.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace SistemaCtrlDoctos
{
    public partial class NuevoDocumento : System.Web.UI.Page
    {
        private Control_DocumentosEntities db = new Control_DocumentosEntities();
        ClsTransacciones objt = new ClsTransacciones();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["IdUsuario"] == null || (Session["IdUsuario"]).ToString() == "")
            {
                Response.Redirect("Default.aspx");
            }
            else if (db.tUsuarios.Find(Session["IdUsuario"]).tTiposUsuario.Clave == "AD")
            {
                Response.Redirect("Default.aspx");
            }

            if (!IsPostBack)
            {

            }
        }

        [System.Web.Services.WebMethod]
        public static string getLastDoc(string proceso, string tipo, string esForma, string procedimiento, string esAnexo)
        {
            ClsTransacciones objT = new ClsTransacciones();

            // if tipo es formato interno, asignar esForma a Y
            if ((tipo == "IT") || (esAnexo == "Y"))
                esForma = "Y";

            // For example, esAnexo "Y" with esForma "N" reaches getLastDoc with esForma "Y".
            return objT.getLastDoc(proceso, tipo, esForma, procedimiento, esAnexo);
        }

        protected void btnGuardar_Click(object sender, EventArgs e)
        {
            int idCategoria;
            string alertMsg;

            // The category is resolved from the displayed text of the selected process, not from
            // its value.
            idCategoria = objt.getIdCategoria(ddlProceso.SelectedItem.Text);

            // guardar documento
            if (objt.guardarDocumento(txtCodigo.Text, txtTitulo.Text, idCategoria))
                alertMsg = "Su documento con código: " + txtCodigo.Text + " fue registrado exitosamente.";
            else
                alertMsg = "Ha ocurrido un error en el proceso.";

            // txtCodigo is user text inside the quoted alert, so it is encoded. The alert string
            // already ends in a semicolon, so the navigation can follow it directly.
            alertMsg = string.Format("alert('{0}');", HttpUtility.JavaScriptStringEncode(alertMsg));
            Response.Write("<script language='javascript'>" + alertMsg + "window.location.href='RegistrarDocumento.aspx';</script>");
        }
    }
}
