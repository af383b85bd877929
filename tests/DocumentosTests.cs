/*
 * Tests document registration. The getLastDoc page method of NuevoDocumento.aspx proposes the next
 * code, Guardar posts the new-document form with that code, and RegistrarDocumento.aspx looks a
 * code up and takes a request with uploaded files. Results are checked in tDocumentos,
 * tSolicitudes, tArchivos_Soporte and tSeguimientosDocumento. Logins differ per test because the
 * allowed roles differ.
 */
using System.Linq;
using Xunit;

namespace SistemaCtrlDoctos.Tests
{
    public class DocumentosTests
    {
        static object SiguienteCodigo(Sitio sitio, string proceso, string tipo, string procedimiento, string esAnexo)
        {
            // esForma is always "N" here. esAnexo is "Y" for an annex, and procedimiento names the
            // parent code, or is empty for a top-level document.
            return sitio.Metodo("NuevoDocumento.aspx", "getLastDoc", new { proceso, tipo, esForma = "N", procedimiento, esAnexo });
        }

        // guarda un documento nuevo desde NuevoDocumento.aspx con el codigo que la pagina da
        static string Guardar(Sitio sitio, string proceso, string titulo)
        {
            // The code is asked for in the same session before the form opens, so it is the one
            // the page itself would propose.
            string codigo = (string)SiguienteCodigo(sitio, proceso, "PO", "", "N");
            sitio.Abrir("NuevoDocumento.aspx");
            sitio.Enviar("ddlProceso", proceso, "ddlTipo", "PO", "ddlFmt", "N", "ddlAnexo", "N", "txtCodigo", codigo, "txtTitulo", titulo, "btnGuardar", "Guardar");
            Assert.Equal("Su documento con código: " + codigo + " fue registrado exitosamente.", sitio.Alerta);
            return codigo;
        }

        [Fact]
        public void ElCodigoSiguienteDeProcedimientosFormatosYAnexos()
        {
            var sitio = new Sitio().Entrar("controlador", "Controlador2026");
            // Codes are process, type and a three-digit sequence, and VI-PO-001 holds only while
            // no VI-PO document exists yet. After one save the next is 002. Under parent
            // VI-PO-001, a document of type IT gets the suffix -01 and an annex gets -A01.
            Assert.Equal("VI-PO-001", SiguienteCodigo(sitio, "VI", "PO", "", "N"));
            Guardar(sitio, "VI", "Procedimiento de vinculación");
            Assert.Equal("VI-PO-002", SiguienteCodigo(sitio, "VI", "PO", "", "N"));
            Assert.Equal("VI-PO-001-01", SiguienteCodigo(sitio, "VI", "IT", "VI-PO-001", "N"));
            Assert.Equal("VI-PO-001-A01", SiguienteCodigo(sitio, "VI", "PO", "VI-PO-001", "Y"));
        }

        [Fact]
        public void UnDocumentoNuevoQuedaEnElProcesoElegido()
        {
            var sitio = new Sitio().Entrar("subdirector", "Subdirector2026");
            string codigo = Guardar(sitio, "CA", "Manual de calidad");
            var documento = new Control_DocumentosEntities().tDocumentos.Single(s => s.CodigoDocumento == codigo);
            Assert.Equal("Manual de calidad", documento.NombreDocumento);
            // The process chosen as CA becomes the document's category "Calidad".
            Assert.Equal("Calidad", documento.tCategoriasDocumentos.NombreCategoria);
        }

        [Fact]
        public void LaAltaDireccionNoRegistraDocumentosNuevos()
        {
            var sitio = new Sitio().Entrar("alta", "Alta2026");
            sitio.Abrir("NuevoDocumento.aspx");
            // Top management is redirected to Default.aspx instead of reaching the form.
            Assert.Equal("/Default.aspx", sitio.Url);
        }

        [Fact]
        public void UnaSolicitudGuardaElDocumentoSuNativoYSusSoportes()
        {
            var sitio = new Sitio().Entrar("controlador", "Controlador2026");
            string codigo = Guardar(sitio, "AC", "Plan de estudios");
            sitio.Abrir("RegistrarDocumento.aspx");
            sitio.Enviar("txtCodigo", codigo, "btnBuscar", "Buscar");
            Assert.Equal("Plan de estudios", sitio.Valor("txtNombre"));
            // A document never requested before shows revision 0.
            Assert.Equal("0", sitio.Valor("txtRevision"));

            // Files are given as triples of field, file name and content. fuSoporte appears twice
            // so two support files are sent under one field name.
            sitio.EnviarArchivos(new[] { "txtCodigo", codigo, "txtNombre", "Plan de estudios", "txtRevision", "0", "ddlCategoria", "2", "btnEnviar", "Enviar solicitud" },
                "fuDocumento", "plan.pdf", "%PDF-1.4 plan", "fuNativo", "plan.docx", "nativo", "fuSoporte", "acta.txt", "acta", "fuSoporte", "oficio.txt", "oficio");
            Assert.Equal("Su solicitud para el documento " + codigo + " fue registrada exitosamente.", sitio.Alerta);

            var db = new Control_DocumentosEntities();
            var solicitud = db.tSolicitudes.Single(s => s.tDocumentos.CodigoDocumento == codigo);
            // A new request starts as PRCD. fuNativo is stored as Documento, with its extension
            // taken from the file name, and fuDocumento is stored as Documento_PDF.
            Assert.Equal("PRCD", solicitud.tEstatusDocumento.Clave);
            Assert.Equal("nativo", System.Text.Encoding.UTF8.GetString(solicitud.Documento));
            Assert.Equal("docx", solicitud.Extension_Documento);
            Assert.Equal("%PDF-1.4 plan", System.Text.Encoding.UTF8.GetString(solicitud.Documento_PDF));
            // The names are sorted before comparing because the order of the rows is not fixed.
            Assert.Equal(new[] { "acta.txt", "oficio.txt" }, db.tArchivos_Soporte.Where(w => w.Id_Solicitud == solicitud.IdSolicitud).Select(s => s.Nombre_Soporte).OrderBy(o => o).ToArray());
            // The request must also have a tracking row with its current status.
            Assert.True(db.tSeguimientosDocumento.Any(a => a.IdSolicitud == solicitud.IdSolicitud && a.IdEstatusDoc == solicitud.IdEstatus));
        }

        [Fact]
        public void BuscarUnCodigoQueNoExiste()
        {
            var sitio = new Sitio().Entrar("controlador", "Controlador2026");
            sitio.Abrir("RegistrarDocumento.aspx");
            sitio.Enviar("txtCodigo", "XX-PO-999", "btnBuscar", "Buscar");
            Assert.Equal("No existe un documento con el código: XX-PO-999", sitio.Alerta);
        }
    }
}
