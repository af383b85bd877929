/*
 * Code-behind for submitting a document request: it sends anyone without a Session IdUsuario to
 * Default.aspx and fills the category list on first load. btnBuscar_Click fills the form from the
 * document found by its code and keeps that document's id in hfIdDocumento across postbacks, or 0
 * when none matched. btnEnviar_Click passes the fields, fuDocumento's file and a list of the
 * fuNativo and support files to crearSolicitud.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SistemaCtrlDoctos
{
    public partial class RegistrarDocumento : System.Web.UI.Page
    {
        ClsTransacciones objt = new ClsTransacciones();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["IdUsuario"] == null || (Session["IdUsuario"]).ToString() == "")
            {
                Response.Redirect("Default.aspx");
            }

            if (!IsPostBack)
            {
                ddlCategoria.DataSource = objt.listaCategorias();
                ddlCategoria.DataBind();
            }
        }

        // buscar el documento por su codigo
        protected void btnBuscar_Click(object sender, EventArgs e)
        {
            string[] documento = objt.datosDocumentoPorCodigo(txtCodigo.Text);

            // The array needs at least five items, and an empty first item means no match; setting
            // SelectedValue throws if item 4 is not among the bound categories.
            if (!string.IsNullOrEmpty(documento[0]))
            {
                hfIdDocumento.Value = documento[0];
                txtNombre.Text = documento[2];
                txtRevision.Text = documento[3];
                ddlCategoria.SelectedValue = documento[4];
            }
            else
            {
                hfIdDocumento.Value = "0";
                string alertMsg = string.Format("alert('{0}');", HttpUtility.JavaScriptStringEncode("No existe un documento con el código: " + txtCodigo.Text));
                ClientScript.RegisterStartupScript(this.GetType(), "alert", alertMsg, true);
            }
        }

        // crear la solicitud con el documento, su archivo nativo y los archivos de soporte
        protected void btnEnviar_Click(object sender, EventArgs e)
        {
            string alertMsg;
            List<HttpPostedFile> archivos = new List<HttpPostedFile>();
            archivos.Add(fuNativo.PostedFile);
            for (int i = 0; i < Request.Files.Count; i++)
            {
                // A multiple-file input posts each chosen file under the same key, so matching
                // fuSoporte's UniqueID collects them all, and empty entries are dropped.
                if (Request.Files.GetKey(i) == fuSoporte.UniqueID && Request.Files[i].ContentLength > 0)
                    archivos.Add(Request.Files[i]);
            }

            // Non-numeric text in txtRevision makes Convert.ToInt32 throw instead of reaching the
            // failure alert.
            if (objt.crearSolicitud(Convert.ToInt32(hfIdDocumento.Value), txtCodigo.Text, txtNombre.Text, Convert.ToInt32(txtRevision.Text), Convert.ToInt32(ddlCategoria.SelectedValue), fuDocumento.PostedFile, archivos, 0))
                alertMsg = "Su solicitud para el documento " + txtCodigo.Text + " fue registrada exitosamente.";
            else
                alertMsg = "Ha ocurrido un error en el proceso.";

            alertMsg = string.Format("alert('{0}');", HttpUtility.JavaScriptStringEncode(alertMsg));
            Response.Write("<script language='javascript'>" + alertMsg + "window.location.href='RegistrarDocumento.aspx';</script>");
        }
    }
}
