/*
 * Calls ClsTransacciones directly in the test process instead of over HTTP. Sitio.Sesion first
 * installs an HttpContext whose session holds the acting user's IdUsuario. Then the methods are
 * called and their effects are read back through fresh Control_DocumentosEntities contexts.
 * Switching the session user between calls walks a request through the controller, subdirector and
 * top-management steps.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls;
using Xunit;

namespace SistemaCtrlDoctos.Tests
{
    // Llamadas de ClsTransacciones que ninguna pagina de este codigo alcanza, hechas en este proceso
    public class ServicioTests
    {
        /// <summary>
        /// Eight hex characters from a GUID ("N" has no hyphens) make each run's names, codes and
        /// URLs unique, so repeated runs do not hit earlier rows.
        /// </summary>
        readonly string marca = Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void ValidarUsuarioSoloConSuContrasena()
        {
            // With no user in session, a failed check leaves IdUsuario null, and a valid one
            // stores that user's id in the session.
            Sitio.Sesion(null);
            var objt = new ClsTransacciones();
            Assert.False(objt.validarUsuario("jefe", "jefe"));
            Assert.Null(HttpContext.Current.Session["IdUsuario"]);
            Assert.True(objt.validarUsuario("jefe", "Jefe2026"));
            Assert.Equal(Sitio.Id("jefe"), HttpContext.Current.Session["IdUsuario"]);
        }

        [Fact]
        public void GuardarUsuarioDaAlSubdirectorLaAltaDireccionYSuProceso()
        {
            Sitio.Sesion(Sitio.Id("representante"));
            var objt = new ClsTransacciones();
            var db = new Control_DocumentosEntities();
            // Type ids are looked up by their key so the test does not depend on row numbering.
            int sd = db.tTiposUsuario.First(f => f.Clave == "SD").IdTipoUsuario, cd = db.tTiposUsuario.First(f => f.Clave == "CD").IdTipoUsuario;
            int jefe = Sitio.Id("jefe");
            string nombreSd = "sd" + marca, nombreCd = "cd" + marca;

            // A first argument of 0 creates a user. For the SD type, a boss of 0 is replaced by
            // the top-management user and process 3 is kept. For the CD type, the process is
            // stored as null and the given boss is kept.
            Assert.True(objt.guardarUsuario(0, "Subdirector Nuevo", nombreSd, "Clave1", sd, "sd@instituto.example", 3, 0));
            Assert.True(objt.guardarUsuario(0, "Controlador Nuevo", nombreCd, "Clave2", cd, "cd@instituto.example", 3, jefe));

            var subdirector = new Control_DocumentosEntities().tUsuarios.Single(s => s.NombreUsuario == nombreSd);
            Assert.Equal(Sitio.Id("alta"), subdirector.Id_Jefe);
            Assert.Equal(3, subdirector.IdProceso);
            var controlador = new Control_DocumentosEntities().tUsuarios.Single(s => s.NombreUsuario == nombreCd);
            Assert.Null(controlador.IdProceso);
            Assert.Equal(jefe, controlador.Id_Jefe);
            Assert.True(objt.usuarioExistente(nombreSd));
            Assert.False(objt.usuarioExistente("nadie" + marca));
        }

        [Fact]
        public void PaginasRelacionadasYTiposDeRecordatorio()
        {
            Sitio.Sesion(Sitio.Id("representante"));
            var objt = new ClsTransacciones();

            Assert.True(objt.guardarPagina(0, "Pagina " + marca, "http://www.instituto.example/" + marca));
            // The highest id is taken as the new page. This is reliable because tests run one at a
            // time.
            int idPagina = new Control_DocumentosEntities().tPaginas_Relacionadas.Max(m => m.IdPagina);
            // listadoPaginas lists each page as url=name. infoPagina returns id, name and url in
            // that order.
            Assert.Contains("http://www.instituto.example/" + marca + "=Pagina " + marca, objt.listadoPaginas());
            Assert.Equal(new[] { idPagina.ToString(), "Pagina " + marca, "http://www.instituto.example/" + marca }, objt.infoPagina(idPagina));

            Assert.True(objt.guardarTipo(0, "Tipo " + marca));
            int idTipo = new Control_DocumentosEntities().tTiposRecordatorios.Max(m => m.IdTipoRecordatorio);
            Assert.Equal("Tipo " + marca, objt.infoTipo(idTipo)[1]);
            DropDownList busqueda = new DropDownList(), tipos = new DropDownList();
            objt.fillDropsTiposRecordatorios(busqueda, tipos);
            Assert.Contains(tipos.Items.Cast<ListItem>(), i => i.Text == "Tipo " + marca);
            // The second list gets the new reminder type but not the mailbox follow-up type.
            Assert.DoesNotContain(tipos.Items.Cast<ListItem>(), i => i.Text == "Seguimiento de Buzon de Quejas");
        }

        [Fact]
        public void FlujoDeAprobacionRechazoYDescarga()
        {
            var objt = new ClsTransacciones();
            Sitio.Sesion(Sitio.Id("controlador"));
            string codigo = "PL-PO-9" + marca;
            Assert.True(objt.guardarDocumento(codigo, "Manual " + marca, 1));
            int idDocumento = new Control_DocumentosEntities().tDocumentos.Single(s => s.CodigoDocumento == codigo).IdDocumento;
            // The document gets one approved request and one pending PRCD request, so the pending
            // one can replace the approved one.
            int anterior = Solicitud(idDocumento, "A"), nueva = Solicitud(idDocumento, "PRCD");
            Assert.False(objt.solicitudCerrada(idDocumento));

            // el constructor interno de HttpPostedFile en Mono: nombre, tipo, flujo, inicio y largo
            var formato = (HttpPostedFile)Activator.CreateInstance(typeof(HttpPostedFile), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { "Formato.docx", "application/msword", new MemoryStream(new byte[] { 3, 4 }), 0L, 2L }, null);
            // The posted file's bytes go into tDocumentos.Formato, and eliminarFormatoAdjunto sets
            // that column back to null.
            objt.guardarFormatoAdjunto(idDocumento, formato);
            Assert.Equal(new byte[] { 3, 4 }, new Control_DocumentosEntities().tDocumentos.Find(idDocumento).Formato);
            objt.eliminarFormatoAdjunto(idDocumento);
            Assert.Null(new Control_DocumentosEntities().tDocumentos.Find(idDocumento).Formato);

            // The next status depends on the session user. The controller moves PRCD to PASD, the
            // subdirector moves it to PAAD, and top management's " Autorizar" moves it to A.
            objt.guardarSeguimiento(nueva, " Aprobar", "");
            Assert.Equal("PASD", Estatus(nueva));
            Sitio.Sesion(Sitio.Id("subdirector"));
            objt.guardarSeguimiento(nueva, " Aprobar", "");
            Assert.Equal("PAAD", Estatus(nueva));
            Sitio.Sesion(Sitio.Id("alta"));
            objt.guardarSeguimiento(nueva, " Autorizar", "");
            Assert.Equal("A", Estatus(nueva));
            // Authorizing the new request turns the earlier approved one into O, after which
            // solicitudCerrada reports true.
            Assert.Equal("O", Estatus(anterior));
            Assert.True(objt.solicitudCerrada(idDocumento));

            int rechazada = Solicitud(idDocumento, "PRCD");
            Sitio.Sesion(Sitio.Id("controlador"));
            // Rejecting with a reason sets R and creates a reminder whose Limite_Rechazo is more
            // than six days away.
            objt.guardarSeguimiento(rechazada, "Rechazar", "Falta la firma");
            Assert.Equal("R", Estatus(rechazada));
            var recordatorio = new Control_DocumentosEntities().tRecordatorios.Single(s => s.IdSolicitud == rechazada);
            Assert.True(recordatorio.Limite_Rechazo > DateTime.Now.AddDays(6));
            // The reminder data holds the document name in element 0, "si" in element 2 and the
            // requester's id in element 4. The requester is "jefe", as set in Solicitud.
            string[] datos = objt.datosRecordatorio(recordatorio.IdRecordatorio);
            Assert.Contains("Manual " + marca, datos[0]);
            Assert.Equal("si", datos[2]);
            Assert.Equal(Sitio.Id("jefe").ToString(), datos[4]);

            // A fresh reminder is active, since one toggle leaves it inactive. Deleting it removes
            // the row.
            objt.ActivarDesactivar(recordatorio.IdRecordatorio);
            Assert.False(new Control_DocumentosEntities().tRecordatorios.Find(recordatorio.IdRecordatorio).Activa);
            objt.eliminarRecordatorio(recordatorio.IdRecordatorio);
            Assert.Null(new Control_DocumentosEntities().tRecordatorios.Find(recordatorio.IdRecordatorio));

            // Recording one download adds exactly one history row for that request.
            objt.registrarDescarga(rechazada);
            Assert.Equal(1, new Control_DocumentosEntities().tHistorialDescargas.Count(c => c.IdSolicitud == rechazada));
        }

        // una solicitud del jefe de departamento con el estatus dado
        static int Solicitud(int idDocumento, string clave)
        {
            // Inserts the request directly, outside the site, with "jefe" as requester and a
            // two-byte file. SaveChanges fills IdSolicitud, which is returned.
            var db = new Control_DocumentosEntities();
            var solicitud = new tSolicitudes { IdDocumento = idDocumento, IdEstatus = db.tEstatusDocumento.First(f => f.Clave == clave).IdEstatusDoc, IdUsuario = Sitio.Id("jefe"),
                FechaSolicitud = DateTime.Now, Documento = new byte[] { 1, 2 }, Mime_Documento = "application/msword", Extension_Documento = "doc" };
            db.tSolicitudes.Add(solicitud);
            db.SaveChanges();
            return solicitud.IdSolicitud;
        }

        static string Estatus(int idSolicitud)
        {
            // A new context is used for each read so that changes saved by ClsTransacciones are
            // seen, not entities cached by an older context.
            return new Control_DocumentosEntities().tSolicitudes.Find(idSolicitud).tEstatusDocumento.Clave;
        }
    }
}
