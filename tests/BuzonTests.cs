/*
 * Exercises the complaint mailbox from start to finish. A complaint is filed without login on
 * BuzonQuejas.aspx, looked up and assigned by the representative on AdministrarBuzon.aspx, then
 * commented on through WebForm1.aspx, and the results are read back through
 * Control_DocumentosEntities. The helpers chain together: Presentar returns the folio the form
 * showed, Consultar logs in and searches that folio, Asignar uses both to assign the complaint to
 * the "jefe" user, and Asignacion fetches the resulting assignment row. Tests that need a
 * complaint file their own.
 */
using System;
using System.Linq;
using Xunit;

namespace SistemaCtrlDoctos.Tests
{
    public class BuzonTests
    {
        /// <summary>
        /// Uses the mail domain the site accepts, while UnCorreoDeOtroDominioSeRechazaSinGuardar
        /// shows that another domain is refused.
        /// </summary>
        const string Solicitante = "luis.perez@campus.red.example";

        // presenta una queja desde BuzonQuejas.aspx y devuelve el folio que la pagina mostro
        static string Presentar(Sitio sitio, string email)
        {
            // A null Pagina means this Sitio has loaded nothing yet, so the form is opened here.
            // When the caller has already opened it, that page's folio is used, which lets three
            // clients hold the same displayed folio.
            if (sitio.Pagina == null)
                sitio.Abrir("BuzonQuejas.aspx");
            // The folio is read from the form before posting. It is the number shown to the user,
            // and the row saved may end up under a later number when others submit the same one.
            string folio = sitio.Valor("txtFolio");
            sitio.Enviar("txtNombre", "Luis Pérez", "txtEmail", email, "txtTelefono", "5551234", "txtNoControl", "20150001", "txtCarrera", "Sistemas",
                "txtSemestre", "5", "txtGrupo", "A", "txtTurno", "Matutino", "txtAula", "B4", "txtDescripcion", "No hay agua en el bebedero", "btnEnviar", "Enviar");
            return folio;
        }

        /// <summary>
        /// Only the representative may open AdministrarBuzon.aspx, as
        /// SoloElRepresentanteAdministraElBuzon checks, so the search runs under that login.
        /// </summary>
        static Sitio Consultar(string folio)
        {
            var sitio = new Sitio().Entrar("representante", "Representante2026");
            sitio.Abrir("AdministrarBuzon.aspx");
            sitio.Enviar("txtFolio", folio, "btnDatosBQ", "Buscar");
            return sitio;
        }

        static string Asignar(string email)
        {
            string folio = Presentar(new Sitio(), email);
            var sitio = Consultar(folio);
            // The user is chosen by its id as text. The alert is checked here so that every test
            // built on Asignar stops at once if assignment failed.
            sitio.Enviar("ddlUsuario", Sitio.Id("jefe").ToString(), "txtMensaje", "Revisar el bebedero", "btnGuardar", "Guardar");
            Assert.Equal("Asignación realizada correctamente", sitio.Alerta);
            return folio;
        }

        static tAsignacionesBQ Asignacion(string folio)
        {
            // Single throws when the folio has no assignment or more than one, so each caller also
            // proves there is exactly one.
            return new Control_DocumentosEntities().tAsignacionesBQ.Single(s => s.tBuzon_Quejas.No_Folio == folio);
        }

        static void Comentar(string tipo, string folio, string comentario, string calificacion)
        {
            var sitio = new Sitio();
            sitio.Abrir("WebForm1.aspx");
            // tipo says who is writing, "Asignado" or "Solicitante". Only the requester's comment
            // carries a rating, so the assignee passes an empty one.
            sitio.Enviar("txtTipo", tipo, "txtFolioR", folio, "txtComentarios", comentario, "txtEvaluacion", calificacion, "btnEvaluar", "Enviar");
            Assert.Equal("Gracias por sus comentarios.", sitio.Alerta);
        }

        [Fact]
        public void UnaQuejaSeGuardaConElFolioMostradoYSuPdf()
        {
            var sitio = new Sitio();
            string folio = Presentar(sitio, Solicitante);
            Assert.Equal("Su solicitud fue registrada con el No. de Folio: " + folio, sitio.Alerta);
            var queja = new Control_DocumentosEntities().tBuzon_Quejas.Single(s => s.No_Folio == folio);
            Assert.Equal(Solicitante, queja.Email);
            // The first four bytes of the stored Archivo must be the PDF header, which shows the
            // complaint is kept as a generated PDF.
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(queja.Archivo, 0, 4));
        }

        [Fact]
        public void UnCorreoDeOtroDominioSeRechazaSinGuardar()
        {
            var sitio = new Sitio();
            Presentar(sitio, "luis@correo.example");
            Assert.StartsWith("Ha ocurrido un error en el registro.", sitio.Alerta);
            // After the refusal, no row with that address may exist, so a rejected mail causes no
            // partial save.
            Assert.False(new Control_DocumentosEntities().tBuzon_Quejas.Any(a => a.Email == "luis@correo.example"));
        }

        [Fact]
        public void EnviosConElMismoFolioRecibenFoliosSeguidos()
        {
            Sitio primero = new Sitio(), segundo = new Sitio(), tercero = new Sitio();
            primero.Abrir("BuzonQuejas.aspx");
            segundo.Abrir("BuzonQuejas.aspx");
            tercero.Abrir("BuzonQuejas.aspx");
            string folio = Presentar(primero, Solicitante);
            Assert.Equal(folio, Presentar(segundo, Solicitante));
            Assert.Equal(folio, Presentar(tercero, Solicitante));

            // The first 11 characters are "BQ-", month and year as MM-yyyy, and "-". The rest is
            // the sequence number.
            Assert.Equal("BQ-" + DateTime.Now.ToString("MM-yyyy") + "-", folio.Substring(0, 11));
            for (int i = 0; i < 3; i++)
            {
                // Example: a shown folio ending in 07 means rows 07, 08 and 09 must each exist
                // exactly once, with D2 keeping two digits. This is how the test proves the three
                // posts did not share or lose a number.
                string siguiente = folio.Substring(0, 11) + (Convert.ToInt32(folio.Substring(11)) + i).ToString("D2");
                Assert.Equal(1, new Control_DocumentosEntities().tBuzon_Quejas.Count(c => c.No_Folio == siguiente));
            }
        }

        [Fact]
        public void ElRepresentanteConsultaUnaQuejaPendiente()
        {
            string folio = Presentar(new Sitio(), Solicitante);
            var sitio = Consultar(folio);
            Assert.Equal("Luis Pérez", sitio.Valor("txtNombre"));
            Assert.Equal("B4", sitio.Valor("txtAula"));
            Assert.Equal("Pendiente de Asignación", sitio.Valor("lblStatus"));
            // The page writes a script call carrying the status key, PA while no one is assigned,
            // which the test matches literally.
            Assert.Contains("BQPosition('PA','-');", sitio.Pagina);
        }

        [Fact]
        public void ConsultarSinFolioOConUnFolioQueNoExiste()
        {
            // An empty folio gives a prompt instead of a search. The second search reuses the page
            // and session already loaded.
            var sitio = Consultar("");
            Assert.Equal("Capture No. de Folio.", sitio.Alerta);
            sitio.Enviar("txtFolio", "BQ-01-1999-99", "btnDatosBQ", "Buscar");
            Assert.Equal("No existe información para el Folio: BQ-01-1999-99", sitio.Alerta);
        }

        [Fact]
        public void SoloElRepresentanteAdministraElBuzon()
        {
            var sitio = new Sitio().Entrar("jefe", "Jefe2026");
            sitio.Abrir("AdministrarBuzon.aspx");
            Assert.Equal("/Default.aspx", sitio.Url);
        }

        [Fact]
        public void LaQuejaSeDescargaEnPdf()
        {
            string folio = Presentar(new Sitio(), Solicitante);
            var sitio = Consultar(folio);
            // An image button posts its click point as name.x and name.y, and those fields are
            // what mark the button as pressed.
            sitio.Enviar("btnDescargar.x", "4", "btnDescargar.y", "4");
            Assert.Equal("application/pdf", sitio.Respuesta.Content.Headers.ContentType.MediaType.ToLowerInvariant());
            // The download is named after the folio with a .pdf extension, and its body starts
            // with the PDF header.
            Assert.Equal(folio + ".pdf", sitio.Respuesta.Content.Headers.ContentDisposition.FileName);
            Assert.StartsWith("%PDF", sitio.Pagina);
        }

        [Fact]
        public void ElJefeDirectoDelUsuarioElegido()
        {
            var sitio = new Sitio().Entrar("representante", "Representante2026");
            // getJefeDirecto returns the direct boss of the chosen user, or "No Capturado" when
            // none is set. It returns "Denegado" both with no login and with a login other than
            // the representative.
            Assert.Equal("Sergio Subdirector", sitio.Metodo("AdministrarBuzon.aspx", "getJefeDirecto", new { idUsuarioAsignado = Sitio.Id("jefe") }));
            Assert.Equal("No Capturado", sitio.Metodo("AdministrarBuzon.aspx", "getJefeDirecto", new { idUsuarioAsignado = Sitio.Id("alta") }));
            Assert.Equal("Denegado", new Sitio().Metodo("AdministrarBuzon.aspx", "getJefeDirecto", new { idUsuarioAsignado = Sitio.Id("jefe") }));
            Assert.Equal("Denegado", new Sitio().Entrar("jefe", "Jefe2026").Metodo("AdministrarBuzon.aspx", "getJefeDirecto", new { idUsuarioAsignado = Sitio.Id("jefe") }));
        }

        [Fact]
        public void AsignarUnaQuejaLaDejaAsignadaPorCincoDias()
        {
            string folio = Asignar(Solicitante);
            var asignacion = Asignacion(folio);
            Assert.Equal(Sitio.Id("jefe"), asignacion.Id_UsuarioAsignado);
            Assert.Equal("Asig", asignacion.tEstatusDocumento.Clave);
            // The deadline must equal today plus five days with no time part. An assignment read
            // on another day than it was made would not match.
            Assert.Equal(DateTime.Today.AddDays(5), asignacion.Fecha_Limite);

            var sitio = Consultar(folio);
            Assert.Equal("Asignado a: Jorge Jefe de Departamento", sitio.Valor("lblStatus"));
            Assert.Contains("BQPosition('Asig','-');", sitio.Pagina);
        }

        [Fact]
        public void DesestimarUnaQuejaLaQuita()
        {
            string folio = Presentar(new Sitio(), Solicitante);
            var sitio = Consultar(folio);
            sitio.Enviar("btnDesestimar.x", "4", "btnDesestimar.y", "4");
            Assert.Equal("/AdministrarBuzon.aspx", sitio.Url);
            // Dismissing the complaint deletes its row and leaves the user on
            // AdministrarBuzon.aspx.
            Assert.False(new Control_DocumentosEntities().tBuzon_Quejas.Any(a => a.No_Folio == folio));
        }

        [Fact]
        public void ElSeguimientoSoloParaElSolicitanteYElAsignado()
        {
            string folio = Asignar(Solicitante);
            // The deadline is turned into a short date, the same text datosSeguimiento sends back.
            string limite = Asignacion(folio).Fecha_Limite.ToShortDateString();
            var sitio = new Sitio();
            // datosSeguimiento returns the folio, assignee name, status text, deadline and the
            // caller's role. The role follows from the email: "Solicitante" for the filer and
            // "Asignado" for the assignee.
            Assert.Equal(new object[] { folio, "Jorge Jefe de Departamento", "Asignado", limite, "Solicitante" },
                sitio.Metodo("WebForm1.aspx", "datosSeguimiento", new { email = Solicitante, noFolio = folio }));
            Assert.Equal(new object[] { folio, "Jorge Jefe de Departamento", "Asignado", limite, "Asignado" },
                sitio.Metodo("WebForm1.aspx", "datosSeguimiento", new { email = "jefe@instituto.example", noFolio = folio }));
            // Any other email gets "Denegado" as the first element, with no complaint data
            // checked.
            Assert.Equal("Denegado", ((object[])sitio.Metodo("WebForm1.aspx", "datosSeguimiento", new { email = "otro@instituto.example", noFolio = folio }))[0]);
        }

        [Fact]
        public void ElAsignadoComentaYElSolicitanteCierraConSuCalificacion()
        {
            string folio = Asignar(Solicitante);
            Comentar("Asignado", folio, "Se reparó el bebedero", "");
            // The assignee's comment moves the status to EAS. The requester's comment then closes
            // it as C and keeps the rating and both messages.
            Assert.Equal("EAS", Asignacion(folio).tEstatusDocumento.Clave);

            Comentar("Solicitante", folio, "Ya hay agua", "BUENA");
            var asignacion = Asignacion(folio);
            Assert.Equal("C", asignacion.tEstatusDocumento.Clave);
            Assert.Equal("BUENA", asignacion.Calificacion);
            Assert.Equal("Ya hay agua", asignacion.Mensaje_Solicitante);
            Assert.Equal("Se reparó el bebedero", asignacion.Mensaje_Asignado);
        }

        [Fact]
        public void UnaCalificacionMalaLaRegresaAlAsignado()
        {
            string folio = Asignar(Solicitante);
            var db = new Control_DocumentosEntities();
            // The deadline is moved to yesterday through a separate context, so the MALA rating is
            // given on an overdue assignment. It must still return to Asig with a new five-day
            // deadline.
            var vencida = db.tAsignacionesBQ.Single(s => s.tBuzon_Quejas.No_Folio == folio);
            vencida.Fecha_Limite = DateTime.Today.AddDays(-1);
            db.SaveChanges();

            Comentar("Solicitante", folio, "Sigue sin agua", "MALA");
            var asignacion = Asignacion(folio);
            Assert.Equal("Asig", asignacion.tEstatusDocumento.Clave);
            Assert.Equal(DateTime.Today.AddDays(5), asignacion.Fecha_Limite);
        }
    }
}
