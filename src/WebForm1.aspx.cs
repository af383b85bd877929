using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SistemaCtrlDoctos
{
    public partial class WebForm1 : System.Web.UI.Page
    {
        // creamos un objeto db y un objeto objT para poder obtener los metodos creados de dicho modelo
        private Control_DocumentosEntities db = new Control_DocumentosEntities();
        ClsTransacciones objT = new ClsTransacciones();

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        // metodo para obtener datos de la busqueda
        [System.Web.Services.WebMethod]
        public static string[] datosSeguimiento(string email, string noFolio)
        {
            // Static page method, so it needs its own ClsTransacciones. The objT field belongs to
            // page instances only.
            ClsTransacciones objT = new ClsTransacciones();
            return objT.seguimientoBQ(email, noFolio);
        }

        // evento del boton para guardar comentarios de la respuesta
        protected void btnEvaluar_Click(object sender, EventArgs e)
        {
            string alertMsg;

            // guardar comentarios del usuario
            if (objT.guardarComentarios(txtTipo.Text, txtComentarios.Text, txtFolioR.Text, txtEvaluacion.Text))
                alertMsg = "Gracias por sus comentarios.";
            else
                alertMsg = "Ha ocurrido un error en el registro.";

            // alertMsg is always one of two fixed texts, so it is not encoded. The extra ';'
            // written after it is an empty statement.
            alertMsg = string.Format("alert('{0}');", alertMsg);
            Response.Write("<script language='javascript'>" + alertMsg + ";window.location.href='Default.aspx';</script>");
        }
    }
}
