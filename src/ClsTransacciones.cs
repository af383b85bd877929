/*
 * Acts as the data and mail layer of a quality-document system over one Entity Framework context:
 * login, users, news, links, reminders, a document change-request workflow and a
 * complaint-and-suggestion box. Status changes on a request are recorded by guardarSeguimiento,
 * which logs a tracking row, copies the status onto the request, mails the people tied to that
 * status and obsoletes the prior approved revision on approval. Complaint entries get a monthly
 * folio, a stamped PDF copy, an assignment with a five-day deadline, and comment rounds that
 * either close or reopen them. Many writes read the session value IdUsuario that validarUsuario
 * sets, and many failures are mailed to support instead of being thrown.
 */
using System;
using System.Linq;
using System.Web;
using System.Net.Mail;
using System.IO;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.UI;
using System.Net;
using System.Data.OleDb;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.IO.Compression;
using System.Collections.Generic;
using System.Configuration;
using Word = Microsoft.Office.Interop.Word;
using app  = Microsoft.Office.Interop.Word;
using System.Data;

namespace SistemaCtrlDoctos
{
    /// <summary>
    /// Every method works through the shared context in db and through HttpContext.Current, so an
    /// instance only works inside a web request. Entities loaded by one call stay tracked by the
    /// context, and later calls on the same instance get those same tracked objects back from Find.
    /// </summary>
    public class ClsTransacciones
    {
        /// <summary>
        /// The one Entity Framework context behind every query and save in this class. SaveChanges
        /// near the end of the class passes straight through to it, so each this.SaveChanges call
        /// commits every pending change tracked so far, not only the entity the calling method just
        /// touched.
        /// </summary>
        Control_DocumentosEntities db = new Control_DocumentosEntities();

        #region Login
        /// <summary>
        /// Looks up the first non-deleted user with exactly this user name, hashes the given
        /// password with SHA1 through FormsAuthentication and compares the result with the stored
        /// Password text. On a match it puts the user id in the session and issues a non-persistent
        /// forms authentication cookie. An unknown user, a wrong password and any exception all
        /// return false; the exception case also mails the message to support first.
        /// </summary>
        public bool validarUsuario(string usuario, string password)
        {
            try
            {
                // Deleted users are filtered out before the name match, so when a deleted and an
                // active account share a name, only the active one can log in.
                var rUsuario = db.tUsuarios.Where(w=>w.Eliminado == false).FirstOrDefault(f => f.NombreUsuario == usuario);
                if (rUsuario != null)
                {
                    // The stored Password must have been produced by this same hashing call, as
                    // guardarUsuario does, because the comparison below is a plain string equality
                    // on the hash text.
                    string passwordEncriptado = FormsAuthentication.HashPasswordForStoringInConfigFile(password, "SHA1");
                    if (passwordEncriptado == rUsuario.Password)
                    {
                        // Session IdUsuario is the key later read by guardarNoticia,
                        // crearSolicitud, guardarSeguimiento, getIdEstatus, the reminder methods
                        // and others. Where they read it with Convert.ToInt32, a missing value
                        // becomes 0; where they use a direct (int) cast, a missing value throws.
                        System.Web.HttpContext.Current.Session["IdUsuario"] = rUsuario.IdUsuario;
                        FormsAuthentication.SetAuthCookie(rUsuario.NombreUsuario, false);
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                SendEmail(e.Message);
                return false;
            }
        }
        #endregion

        #region Administracion de Usuarios

        /// <summary>
        /// Returns three strings in this order: user name, user type description and user type key
        /// (Clave). An unknown id makes Find return null and the property reads throw; there is no
        /// empty-array fallback here.
        /// </summary>
        public string[] infoUsuarioDisplay(int idUsuario)
        {
            tUsuarios rUsuario = db.tUsuarios.Find(idUsuario);
            return new string[] { rUsuario.NombreUsuario, rUsuario.tTiposUsuario.DescripcionTipoUsuario, rUsuario.tTiposUsuario.Clave };
        }

        /// <summary>
        /// Returns seven strings laid out as id, full name, user name, type id, email, process id
        /// and boss id. A missing boss becomes an empty string, and a null IdProceso also prints as
        /// an empty string because ToString on an empty nullable int yields "".
        /// </summary>
        public string[] infoUsuarioEdicion(int idUsuario)
        {
            tUsuarios rUsuario = db.tUsuarios.Find(idUsuario);
            return new string[] { rUsuario.IdUsuario.ToString(), rUsuario.NombreCompleto, rUsuario.NombreUsuario, rUsuario.IdTipoUsuario.ToString(), rUsuario.Email, rUsuario.IdProceso.ToString(), !rUsuario.Id_Jefe.HasValue ? "" : rUsuario.Id_Jefe.ToString() };
        }

        /// <summary>
        /// Inserts or updates a user and returns false after mailing the error when anything
        /// throws. A name that belongs to a deleted user revives that row instead of inserting a
        /// duplicate, because the lookup below rewrites idUsuario and Eliminado is reset to false.
        /// For subdirectors (type key "SD") the process is stored and the boss is forced to the
        /// first "AD" user; every other type has its process cleared.
        /// </summary>
        public bool guardarUsuario(int idUsuario, string nombreCompleto, string nombreUsuario, string password, int tipoUsuario, string email, int idProceso, int idJefe)
        {
            try
            {

                // The return value is ignored; the call is used only for its ref effect. If the
                // name belongs to a deleted user, idUsuario becomes that user's id; if it belongs
                // to an active user or to nobody, idUsuario keeps the value passed in.
                this.usuarioExistente(nombreUsuario, ref idUsuario);
                // Zero means a new user; Create only builds an entity, which joins the context at
                // the Add call further down.
                tUsuarios varUsuario = idUsuario != 0 ? db.tUsuarios.Find(idUsuario) : db.tUsuarios.Create();
                varUsuario.NombreCompleto = nombreCompleto;
                varUsuario.NombreUsuario = nombreUsuario;
                // An empty password keeps the existing hash, so an edit form can leave the field
                // blank without resetting the user's password.
                if (password != "")
                {
                    varUsuario.Password = FormsAuthentication.HashPasswordForStoringInConfigFile(password, "SHA1");
                }
                varUsuario.IdTipoUsuario = tipoUsuario;
                varUsuario.Email = email;
                varUsuario.Eliminado = false;
                // An idJefe of 0 leaves the current boss as it is instead of clearing it.
                if (idJefe != 0)
                    varUsuario.Id_Jefe = idJefe;
                // For subdirectors the idJefe argument has no effect, because Id_Jefe is
                // reassigned right after. Both the type check and the boss lookup are separate
                // database queries.
                if (this.esSubDirector(tipoUsuario))
                {
                    varUsuario.IdProceso = idProceso;
                    varUsuario.Id_Jefe = this.usuarioAltaDireccion();
                }
                else
                    varUsuario.IdProceso = null;

                // Setting the state to Modified makes Entity Framework write every column of the
                // row, not only the ones assigned above.
                if (idUsuario != 0)
                    db.Entry(varUsuario).State = System.Data.Entity.EntityState.Modified;
                else
                    db.tUsuarios.Add(varUsuario);

                this.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                SendEmail(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the id of the first user whose type key is "AD", with no filter on Eliminado, so
        /// a deleted user can be returned. When there is no such user FirstOrDefault yields null
        /// and reading IdUsuario throws, which guardarUsuario's catch turns into false.
        /// </summary>
        private int usuarioAltaDireccion()
        {
            return db.tUsuarios.FirstOrDefault(f => f.tTiposUsuario.Clave == "AD").IdUsuario;
        }

        /// <summary>
        /// True only when the type key is exactly "SD". An unknown type id makes Find return null,
        /// and the Clave read then throws.
        /// </summary>
        private Boolean esSubDirector(int idTipoUsuario)
        {
            if (db.tTiposUsuario.Find(idTipoUsuario).Clave == "SD")
                return true;
            else
                return false;
        }

        public List<tTiposUsuario> listaTiposUsuario()
        {
            return db.tTiposUsuario.ToList();
        }

        /// <summary>
        /// Candidate bosses are the active users of type "SD", ordered by full name; these are the
        /// same users guardarUsuario treats as subdirectors.
        /// </summary>
        public List<tUsuarios> listaJefes()
        {
            return db.tUsuarios.Where(w=> w.tTiposUsuario.Clave == "SD" && w.Eliminado == false).OrderBy(o=> o.NombreCompleto).ToList();
        }

        /// <summary>
        /// Processes are read from the document categories table, the same rows as listaCategorias,
        /// so a user's IdProceso and a document's IdCategoria share one id space;
        /// correosPorTipoUsuario compares them directly for the "PASD" status.
        /// </summary>
        public List<tCategoriasDocumentos> listaProcesos()
        {
            return db.tCategoriasDocumentos.ToList();
        }

        /// <summary>
        /// Takes the first row with this name regardless of its Eliminado flag and answers from
        /// that row alone: true only when it exists and is active. On an exception it mails the
        /// error and returns true, so callers treat a failed check as "name taken".
        /// </summary>
        public bool usuarioExistente(string usuario)
        {
            try
            {
                var rUsuario = db.tUsuarios.FirstOrDefault(f => f.NombreUsuario == usuario);
                if (rUsuario != null)
                {
                    if (rUsuario.Eliminado == false)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                SendEmail(e.Message);
                return true;
            }
        }

        /// <summary>
        /// Same lookup with an extra ref result. An active match returns true and leaves idUsuario
        /// untouched; a deleted match copies its id into idUsuario and returns false; no match
        /// returns false with idUsuario untouched. An exception returns true without touching
        /// idUsuario.
        /// </summary>
        public bool usuarioExistente(string usuario, ref int idUsuario)
        {
            try
            {
                var rUsuario = db.tUsuarios.FirstOrDefault(f => f.NombreUsuario == usuario);
                if (rUsuario != null)
                {
                    if (rUsuario.Eliminado == false)
                    {
                        return true;
                    }
                    idUsuario = rUsuario.IdUsuario;
                }
                return false;
            }
            catch (Exception e)
            {
                SendEmail(e.Message);
                return true;
            }
        }



        /// <summary>
        /// Llena un dropdown con los posibles usuarios a los que se le va a notificar por correo
        /// </summary>
        /// <param name="ddlCorreos">El dropdown dentro de la pagina a llenar</param>
        public void fillDropCorreos(ref DropDownList ddlCorreos)
        {
            ddlCorreos.DataSource = db.tUsuarios.Where(w=> w.Eliminado == false).OrderBy(o=> o.NombreCompleto).ToList();
            ddlCorreos.DataValueField = "IdUsuario";
            ddlCorreos.DataTextField = "NombreCompleto";
            ddlCorreos.DataBind();
        }

        #endregion
    
        #region Administracion de Noticias

        /// <summary>
        /// Returns at most five entries from the news with the highest ids, newest first, each
        /// formatted as id, title and a fixed link label joined by '=', for example "12=Aviso=Leer
        /// Más". Every row is loaded before the list is trimmed to five in memory. A title
        /// containing '=' yields extra pieces when the caller splits the string.
        /// </summary>
        public string[] listadoNoticias()
        {
            var rNoticias = db.tNoticias.Select(s => new { s.IdNoticia, s.Titulo }).OrderByDescending(o=> o.IdNoticia).ToList();

            if (rNoticias.Count > 5)
                rNoticias = rNoticias.Take(5).ToList();
            string[] noticias = new string[rNoticias.Count];
            for (int i = 0; i < rNoticias.Count; i++)
            {
                noticias[i] = rNoticias[i].IdNoticia + "=" + rNoticias[i].Titulo + "=Leer Más";
            }
            return noticias;
        }

        /// <summary>
        /// Returns five strings: id, title, content, author full name and publication date as
        /// dd/MM/yyyy. An unknown id returns the five-slot array with every entry null rather than
        /// throwing.
        /// </summary>
        public string[] infoNoticia(int idNoticia)
        {
            var rNoticia = db.tNoticias.FirstOrDefault(f => f.IdNoticia == idNoticia);
            string[] noticia = new string[5];
            if (rNoticia != null)
            {
                noticia[0] = rNoticia.IdNoticia.ToString();
                noticia[1] = rNoticia.Titulo;
                noticia[2] = rNoticia.Contenido;
                noticia[3] = rNoticia.tUsuarios.NombreCompleto;
                noticia[4] = rNoticia.FechaPublicacion.ToString("dd/MM/yyyy");
            }
            return noticia;
        }

        /// <summary>
        /// Returns the raw image bytes saved by guardarNoticia, which stay null when no image was
        /// ever uploaded; an unknown id throws because Find returns null.
        /// </summary>
        public byte[] imagenNoticia(int id)
        {
            return db.tNoticias.Find(id).Imagen;
        }

        /// <summary>
        /// Inserts or updates a news item and returns false after mailing the error on failure. The
        /// image is replaced only when the posted file has content, so an edit without a new file
        /// keeps the old image. Author and publication date are reset to the session user and today
        /// on every save, including edits.
        /// </summary>
        public bool guardarNoticia(int idNoticia, string titulo, string contenido, HttpPostedFile imagen)
        {
            try
            {
                tNoticias varNoticia = idNoticia != 0 ? db.tNoticias.Find(idNoticia) : db.tNoticias.Create();

                varNoticia.Titulo = titulo;
                varNoticia.Contenido = contenido;
                // A ContentLength of 0 is what the upload control posts when no file was chosen.
                if (imagen.ContentLength > 0) //Se cambio la images
                {
                    int longitud = imagen.ContentLength;
                    byte[] binaryimage = new byte[longitud];
                    imagen.InputStream.Read(binaryimage, 0, longitud);
                    varNoticia.Imagen = binaryimage;
                }
                // Convert.ToInt16 narrows the session id to a short, so a user id above 32767
                // overflows and the catch returns false.
                varNoticia.IdUsuario = Convert.ToInt16(HttpContext.Current.Session["IdUsuario"]);
                varNoticia.FechaPublicacion = DateTime.Now.Date;

                if (idNoticia != 0)
                {
                    db.Entry(varNoticia).State = System.Data.Entity.EntityState.Modified;
                }
                else
                {
                    db.tNoticias.Add(varNoticia);
                }

                this.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                SendEmail(e.Message);
                return false;
            }
        }
        #endregion
        #region Administracion de Paginas
        /// <summary>
        /// Returns three strings: page id, page name and hyperlink. An unknown id throws because
        /// Find returns null.
        /// </summary>
        public string[] infoPagina(int idPagina)
        {
            tPaginas_Relacionadas varPagina = db.tPaginas_Relacionadas.Find(idPagina);
            string[] pagina = new string[3];
            for (int i = 0; i < pagina.Length; i++)
            {
                pagina[0] = varPagina.IdPagina.ToString();
                pagina[1] = varPagina.NombrePagina;
                pagina[2] = varPagina.Hipervinculo;
            }
            return pagina;
        }
        /// <summary>
        /// Each entry is the hyperlink and the page name joined by '=', link first, in table order.
        /// A hyperlink carrying its own '=' (such as a query string) yields extra pieces when the
        /// caller splits it.
        /// </summary>
        public string[] listadoPaginas()
        {
            List<tPaginas_Relacionadas> rPagina = db.tPaginas_Relacionadas.ToList();
            string[] paginas = new string[rPagina.Count];
            for (int i = 0; i < paginas.Length; i++)
            {
                paginas[i] = rPagina[i].Hipervinculo + "=" + rPagina[i].NombrePagina;
            }
            return paginas;
        }
        /// <summary>
        /// Same insert-or-update pattern as guardarNoticia: 0 inserts, any other id updates the
        /// found row and marks it Modified. The editor is recorded from the session as a short,
        /// with the same overflow limit.
        /// </summary>
        public bool guardarPagina(int idPagina, string nombrePagina, string hipervinculo)
        {
            try
            {
                tPaginas_Relacionadas varPagina = idPagina != 0 ? db.tPaginas_Relacionadas.Find(idPagina) : db.tPaginas_Relacionadas.Create();

                varPagina.NombrePagina = nombrePagina;
                varPagina.Hipervinculo = hipervinculo;
                varPagina.IdUsuario = Convert.ToInt16(HttpContext.Current.Session["IdUsuario"]);

                if (idPagina != 0)
                {
                    db.Entry(varPagina).State = System.Data.Entity.EntityState.Modified;
                }
                else
                {
                    db.tPaginas_Relacionadas.Add(varPagina);
                }

                this.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                SendEmail(e.Message);
                return false;
            }
        }
        #endregion
        #region Administracion de Documentos

        #region General

        public List<tCategoriasDocumentos> listaCategorias()
        {
            return db.tCategoriasDocumentos.ToList();
        }

        /// <summary>
        /// Loads every category and filters in memory by exact name. With no match, categories[0]
        /// throws ArgumentOutOfRangeException; with duplicate names the first in table order wins.
        /// </summary>
        public int getIdCategoria(string nombreCat)
        {
            List<tCategoriasDocumentos> categorias = db.tCategoriasDocumentos.ToList();
            categorias = categorias.Where(w => w.NombreCategoria == nombreCat).ToList();
            int idCategoria = categorias[0].IdCategoria;
            return idCategoria;
        }

        /// <summary>
        /// Builds the next unused code by scanning every document code in the table, one past the
        /// highest number found after the prefix, so gaps are never reused. Document example:
        /// proceso "P", tipo "PR" gives prefix "P-PR-"; existing "P-PR-001" and "P-PR-007" give
        /// "P-PR-008". Form example: procedimiento "P-PR-003" with esAnexo "Y" gives prefix
        /// "P-PR-003-A"; with no annex codes yet it returns "P-PR-003-A01".
        /// </summary>
        public string getLastDoc(string proceso, string tipo, string esForma, string procedimiento, string esAnexo)
        {
            // formato: codigo del procedimiento + consecutivo de 2 digitos (A para anexos); documento: proceso-tipo-consecutivo de 3 digitos
            string prefijo = esForma == "Y" ? procedimiento + "-" + (esAnexo == "Y" ? "A" : "") : proceso + "-" + tipo + "-";
            int consecutivo, siguiente = 1;
            foreach (string codigo in db.tDocumentos.Select(s => s.CodigoDocumento).ToList())
            {
                // A code counts only if it starts with the prefix and the remainder parses as an
                // integer. Under prefix "P-PR-003-" an annex "P-PR-003-A01" leaves "A01", which
                // fails to parse, so annexes never affect form numbering.
                if (codigo.StartsWith(prefijo) && int.TryParse(codigo.Substring(prefijo.Length), out consecutivo) && consecutivo >= siguiente)
                    siguiente = consecutivo + 1;
            }
            // D2 and D3 are minimum widths, so 9 becomes "09" or "009", while 100 prints as "100"
            // under both.
            return prefijo + siguiente.ToString(esForma == "Y" ? "D2" : "D3");
        }

        /// <summary>
        /// Select(d =&gt; d) loads every document into memory before the exact-code filter. Returns
        /// five strings: id, code, name, next revision number and category id. An unknown code
        /// returns five nulls.
        /// </summary>
        public string[] datosDocumentoPorCodigo(string codigo)
        {
            List<tDocumentos> documentos = db.tDocumentos.Select(d => d).ToList();
            documentos = documentos.Where(w => w.CodigoDocumento == codigo).ToList();
            string[] documento = new string[5];
            if (documentos.Count > 0)
            {
                documento[0] = documentos[0].IdDocumento.ToString();
                documento[1] = documentos[0].CodigoDocumento;
                documento[2] = documentos[0].NombreDocumento;
                documento[3] = this.NoRevision(documentos[0].IdDocumento);
                documento[4] = documentos[0].IdCategoria.ToString();
            }
            return documento;
        }

        /// <summary>
        /// The next revision is the highest NoRevision among this document's requests in status
        /// "A", plus one, or "0" when none has been approved. Example: approved revisions 0 and 1
        /// give "2". Pending and rejected requests are not counted.
        /// </summary>
        private string NoRevision(int idDocumento)
        {
            var numRevisiones = db.tSolicitudes.Where(w => w.tEstatusDocumento.Clave == "A" && w.IdDocumento == idDocumento);
            if (numRevisiones.Count() > 0)
                return (numRevisiones.Max(m => m.NoRevision) + 1).ToString();
            else
                return "0";
        }

        #endregion

        #region Seguimiento

        /// <summary>
        /// Returns seven strings: request id, document code, document name, category name, revision
        /// number, the tracking comment and the stored file extension. An unknown tracking id
        /// throws because Find returns null.
        /// </summary>
        public string[] datosSeguimiento(int idSeguimiento)
        {
            tSeguimientosDocumento seguimiento = db.tSeguimientosDocumento.Find(idSeguimiento);
            string[] infoSeg = new string[7];
            infoSeg[0] = seguimiento.IdSolicitud.ToString();
            infoSeg[1] = seguimiento.tSolicitudes.tDocumentos.CodigoDocumento;
            infoSeg[2] = seguimiento.tSolicitudes.tDocumentos.NombreDocumento;
            infoSeg[3] = seguimiento.tSolicitudes.tDocumentos.tCategoriasDocumentos.NombreCategoria;
            infoSeg[4] = seguimiento.tSolicitudes.NoRevision.ToString();
            infoSeg[5] = seguimiento.Comentarios.ToString();
            // Requests without a stored extension report "doc", which the caller then uses as the
            // file type.
            if (seguimiento.tSolicitudes.Extension_Documento != null)
            {
                infoSeg[6] = seguimiento.tSolicitudes.Extension_Documento.ToString();
            }
            else
            {
                infoSeg[6] = "doc";
            }
            return infoSeg;
        }
        #endregion

        #region Solicitudes Documentos
       
        /// <summary>
        /// Creates a change request and returns false after mailing the error on failure. A new
        /// document (id 0) is inserted first; revision 0 rewrites the document's name and category.
        /// The main upload becomes a request in status PRCD, then the tracking row is logged (which
        /// sends mail), the native file and supporting files are stored, and an active rejection
        /// reminder for the document is switched off. Steps saved before a failure stay saved.
        /// </summary>
        public bool crearSolicitud(int idDocumento, string codigo, string nombre, int noRevision, int idCategoria, HttpPostedFile documento, IList<HttpPostedFile> archivosSoporte, int postedNativo)
        {
            try
            {
                //Evita el error que se da al intentar leer el segmento de la url despues del caracter \
                nombre = nombre.Replace('\\', '-');
                // Both separators are replaced, so a name like "Manual 1/2" is stored as "Manual
                // 1-2"; the same name later becomes part of PDF and download file names.
                nombre = nombre.Replace('/', '-');

                // If guardarDocumento fails it has already mailed the error, and the request is
                // not created.
                if (idDocumento == 0) //Si se esta creando un documento nuevo
                {
                    if (!this.guardarDocumento(codigo, nombre, idCategoria))
                        return false;
                    // The new document's id is read back as the largest IdDocumento in the table
                    // right after guardarDocumento saved its row.
                    idDocumento = this.ultimoDocumento();
                }

                // Only requests with revision number 0 rewrite the document's name and category
                // and clear Derogado; later revisions leave the document row as it is.
                if (noRevision == 0)
                {
                    this.actualizarDocumento(idDocumento, nombre, idCategoria);
                }

                tSolicitudes solicitud = db.tSolicitudes.Create();
                Stream fs = documento.InputStream;
                // The extension is taken as the text after the last dot: "plan.v2.docx" gives
                // "docx", and a name with no dot gives the whole name.
                var extension = documento.FileName.Split('.');
                BinaryReader br = new BinaryReader(fs);
                // The whole upload is read into memory in one call; the length is cast to Int32.
                Byte[] bytes = br.ReadBytes((Int32)fs.Length);
                solicitud.IdDocumento = idDocumento;
                solicitud.Documento = bytes;
                solicitud.Mime_Documento = documento.ContentType;
                solicitud.Extension_Documento = extension[(extension.Length) - 1];
                // getIdEstatus("PRCD") looks up the status row with key PRCD. guardarSeguimiento
                // below sets the same status again while logging it.
                solicitud.IdEstatus = this.getIdEstatus("PRCD");
                solicitud.NoRevision = noRevision;
                solicitud.IdUsuario = Convert.ToInt32(HttpContext.Current.Session["IdUsuario"]);
                solicitud.FechaSolicitud = DateTime.Now;

                // Only an extension of exactly "pdf" (lowercase) fills Documento_PDF, the column
                // DesplegarPDF writes to disk; "PDF" or any other format leaves it unset here.
                if (solicitud.Extension_Documento == "pdf")
                {
                    solicitud.Documento_PDF = bytes;
                }
                

                db.tSolicitudes.Add(solicitud);
                // This save assigns IdSolicitud, which guardarSeguimiento and
                // guardarArchivosSoporte use next.
                this.SaveChanges();

                // guardarSeguimiento reports its own errors and returns false instead of throwing,
                // so a failure here does not stop the following steps or the true result.
                this.guardarSeguimiento(solicitud.IdSolicitud, "PRCD", "");
                //Code for Archivos de Soporte
                this.guardarArchivosSoporte(solicitud, archivosSoporte, postedNativo);
                //si hay solicitud rechazada se desactiva el rechazo
                this.haySolicitudRechazada(idDocumento);
                return true;
            }
            catch (Exception e)
            {
                SendEmail(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Inserts a new document, not derogated, and returns false after mailing the error when
        /// the save fails, which makes crearSolicitud stop. The code is stored as given; getLastDoc
        /// is where codes are computed.
        /// </summary>
        public bool guardarDocumento(string codigo, string nombre, int idCategoria)
        {
            try
            {
                tDocumentos documento = db.tDocumentos.Create();
                documento.CodigoDocumento = codigo;
                documento.NombreDocumento = nombre;
                documento.IdCategoria = idCategoria;
                documento.Derogado = false;

                db.tDocumentos.Add(documento);
                this.SaveChanges();

                return true;
            }
            catch (Exception e)
            {
                SendEmail(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets name and category and clears Derogado. An unknown id does nothing and raises no
        /// error.
        /// </summary>
        public void actualizarDocumento(int idDocumento, string nombreDocumento, int idCategoria)
        {
            tDocumentos doc = db.tDocumentos.Find(idDocumento);
            if (doc != null)
            {
                doc.NombreDocumento = nombreDocumento;
                doc.IdCategoria = idCategoria;
                doc.Derogado = false;

                db.Entry(doc).State = System.Data.Entity.EntityState.Modified;
                this.SaveChanges();
            }
        }


        /// <summary>
        /// Highest document id in the table. Max over an empty table throws; crearSolicitud only
        /// calls this after inserting a row.
        /// </summary>
        private int ultimoDocumento()
        {
            return db.tDocumentos.Max(m => m.IdDocumento);
        }

        /// <summary>
        /// Highest request id in the table, using the same max-based lookup as ultimoDocumento.
        /// </summary>
        private int ultimaSolicitud()
        {
            return db.tSolicitudes.Max(m => m.IdSolicitud);
        }

        
        #endregion

        #region Gestion del Flujo
        /// <summary>
        /// Logs one status change and returns false after mailing the error on failure. It saves a
        /// tracking row (session user, resolved status id, now, comments), then
        /// cambioEstatusSolicitud copies the status onto the request, sends the notification mail
        /// and, for approvals, obsoletes the earlier approved revision. The action "Rechazar" also
        /// creates a rejection reminder. Rows saved before a failure stay saved.
        /// </summary>
        public bool guardarSeguimiento(int idSolicitud, string estatus, string comentarios)
        {
            try
            {
                tSeguimientosDocumento varSeguimiento = db.tSeguimientosDocumento.Create();
                varSeguimiento.IdSolicitud = idSolicitud;
                varSeguimiento.IdUsuario = Convert.ToInt32(HttpContext.Current.Session["IdUsuario"]);
                // Action text that matches no case in getIdEstatus yields 0, which is stored as
                // the status id.
                varSeguimiento.IdEstatusDoc = getIdEstatus(estatus);
                varSeguimiento.FechaModificacion = DateTime.Now;
                varSeguimiento.Comentarios = comentarios;

                db.tSeguimientosDocumento.Add(varSeguimiento);
                this.SaveChanges();
                // The tracking row is saved first, so its id and navigation properties are
                // available to cambioEstatusSolicitud and to the mail it sends.
                this.cambioEstatusSolicitud(idSolicitud, varSeguimiento.IdEstatusDoc, varSeguimiento);
                // Only the exact text "Rechazar" triggers the reminder; it is the same text
                // getIdEstatus maps to status key R.
                if (estatus == "Rechazar")
                    this.guardarRecordatorioRechazo(0, varSeguimiento);
                return true;
            }
            catch (Exception e)
            {
                SendEmail(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds a daily reminder for a rejected request: subject and message from the document
        /// name and the rejection comments, a limit seven days out, the request's native file
        /// attached as "name.extension", and IdSolicitud set so haySolicitudRechazada can switch it
        /// off later. The sole recipient is the user who created the request. The reminder type is
        /// found by fixed description; if that row is missing, the property read throws.
        /// </summary>
        private void guardarRecordatorioRechazo(int idRecordatorio, tSeguimientosDocumento varSeguimiento)
        {
            // Example: a rejection made on the 3rd at 10:00 gets a limit of the 10th at 10:00;
            // unlike the complaint-box deadlines, the time of day is kept.
            DateTime limite = DateTime.Now.AddDays(7);
            tRecordatorios rec = db.tRecordatorios.Create();
            // A direct (int) cast, so the session value must be a boxed int, as validarUsuario
            // stores it; a missing session throws here.
            rec.IdUsuario = (int)HttpContext.Current.Session["IdUsuario"];
            rec.Asunto = "Seguimiento a Rechazo de Documento: " + varSeguimiento.tSolicitudes.tDocumentos.NombreDocumento;
            rec.Frecuencia = "Diario";
            rec.Mensaje = "Su solicitud de cambio al documento " + varSeguimiento.tSolicitudes.tDocumentos.NombreDocumento + " ha sido rechazada. Se solicita la corrección correspondiente: " + varSeguimiento.Comentarios;
            rec.Activa = true;
            rec.IdSolicitud = varSeguimiento.IdSolicitud;
            rec.IdTipoRecordatorio = db.tTiposRecordatorios.FirstOrDefault(f => f.Descripcion == "Seguimiento de Buzon de Quejas").IdTipoRecordatorio;
            rec.Limite_Rechazo = limite;
            rec.Adjunto = varSeguimiento.tSolicitudes.Documento;
            rec.NombreAdjunto = varSeguimiento.tSolicitudes.tDocumentos.NombreDocumento + "." + varSeguimiento.tSolicitudes.Extension_Documento;
            rec.MimeAdjunto = varSeguimiento.tSolicitudes.Mime_Documento;

            // guardarSeguimiento passes 0, so this path adds a new reminder, and its id is then
            // taken as the highest IdRecordatorio.
            if (idRecordatorio != 0)
                db.Entry(rec).State = System.Data.Entity.EntityState.Modified;
            else
                db.tRecordatorios.Add(rec);

            this.SaveChanges();
            // The recipient string is the request owner's id as text;
            // guardarDestinatariosRecordatorios splits on commas, so this yields exactly one
            // recipient row.
            this.guardarDestinatariosRecordatorios((idRecordatorio == 0 ? ultimoRecordatorio(): idRecordatorio), varSeguimiento.tSolicitudes.IdUsuario.ToString());
        }

        /// <summary>
        /// Maps an action text to a status id by its key. " Aprobar" depends on the session user's
        /// type: "CD" gives PASD, "SD" gives PAAD, any other type gives 0. " Autorizar" gives A,
        /// "Rechazar" R, "Obsoleto" O, and "PRCD", "Asig", "EAS" and "C" give the status with that
        /// same key. Any other text returns 0. Each lookup throws if its status row is missing.
        /// </summary>
        private int getIdEstatus(string estatus)
        {
            // The session user only matters for the approval case; Convert.ToInt32 turns a missing
            // session value into 0 instead of throwing, which lets seguimientoBQ call this from an
            // anonymous page.
            int idUsuario = Convert.ToInt32(HttpContext.Current.Session["IdUsuario"]);
            int idEstatus = 0;

            switch (estatus)
            {
                // The approval and authorization cases include a leading space, so callers must
                // pass the text exactly that way; "Aprobar" without it falls through and returns
                // 0.
                case " Aprobar":

                    string claveUsuario = db.tUsuarios.Find(idUsuario).tTiposUsuario.Clave;
                    if (claveUsuario == "CD")
                    {
                        idEstatus = db.tEstatusDocumento.FirstOrDefault(f => f.Clave == "PASD").IdEstatusDoc;
                        break;
                    }
                    if (claveUsuario == "SD")
                    {
                        idEstatus = db.tEstatusDocumento.FirstOrDefault(f => f.Clave == "PAAD").IdEstatusDoc;
                        break;
                    }
                    break;
                case " Autorizar":
                    idEstatus = db.tEstatusDocumento.FirstOrDefault(f => f.Clave == "A").IdEstatusDoc;
                    break;
                case "Rechazar":
                    idEstatus = db.tEstatusDocumento.FirstOrDefault(f => f.Clave == "R").IdEstatusDoc;
                    break;
                case "Obsoleto":
                    idEstatus = db.tEstatusDocumento.FirstOrDefault(f => f.Clave == "O").IdEstatusDoc;
                    break;
                case "PRCD":
                    idEstatus = db.tEstatusDocumento.FirstOrDefault(f => f.Clave == "PRCD").IdEstatusDoc;
                    break;
                case "Asig":
                    idEstatus = db.tEstatusDocumento.FirstOrDefault(f => f.Clave == "Asig").IdEstatusDoc;
                    break;
                case "EAS":
                    idEstatus = db.tEstatusDocumento.FirstOrDefault(f => f.Clave == "EAS").IdEstatusDoc;
                    break;
                case "C":
                    idEstatus = db.tEstatusDocumento.FirstOrDefault(f => f.Clave == "C").IdEstatusDoc;
                    break;
            }
            return idEstatus;
        }

        /// <summary>
        /// Updates the request's status and saves, then sends the status-change mail using the
        /// status key read through the request. When the new status key is "A", the document's
        /// earlier approved revision is made obsolete.
        /// </summary>
        public void cambioEstatusSolicitud(int idSolicitud, int idEstatusDoc, tSeguimientosDocumento varSeguimiento)
        {
            // An unknown request id makes Find return null and the next line throw, which
            // guardarSeguimiento's catch reports.
            tSolicitudes varSolicitud = db.tSolicitudes.Find(idSolicitud);
            varSolicitud.IdEstatus = idEstatusDoc;
            db.Entry(varSolicitud).State = System.Data.Entity.EntityState.Modified;
            this.SaveChanges();
            this.SendEmail(varSolicitud.tEstatusDocumento.Clave, varSeguimiento);
            if (db.tEstatusDocumento.Find(idEstatusDoc).Clave == "A")
                this.documentoObsoleto(varSolicitud.IdDocumento);
        }

        /// <summary>
        /// Takes the document's approved requests in the order the query returns them, which has no
        /// explicit ordering, and marks the second-to-last one obsolete through guardarSeguimiento.
        /// Example: approved requests 10, 14 and 20 mark 14 obsolete. With one approved request
        /// nothing happens. The nested call sets status O, which is not "A", so the recursion stops
        /// after one level; that change is also mailed.
        /// </summary>
        private void documentoObsoleto(int idDoc)
        {
            List<tSolicitudes> solicitudes = db.tSolicitudes.Where(w => w.IdDocumento == idDoc).ToList();
            if (solicitudes.Count > 0)
            {
                solicitudes = solicitudes.Where(w => w.tEstatusDocumento.Clave == "A").ToList();
                if (solicitudes.Count > 1)
                {
                    this.guardarSeguimiento(solicitudes[solicitudes.Count - 2].IdSolicitud, "Obsoleto", "Obsoleto por nueva revisón");
                }
            }
        }


        /// <summary>
        /// Looks at the request with the highest id for the document and returns false while it is
        /// in any status other than A, O or R, that is, while it is still moving through the
        /// workflow. Example: a latest request in PASD gives false. A document with no requests
        /// counts as closed.
        /// </summary>
        public bool solicitudCerrada(int idDocumento)
        {
            var subset = db.tSolicitudes.Where(w => w.IdDocumento == idDocumento);
            if (subset.Count() > 0)
            {
                var idSolicitud = subset.Max(m => m.IdSolicitud);
                var lSolicitud = db.tSolicitudes.Find(idSolicitud);
                if ((lSolicitud.tEstatusDocumento.Clave != "A") && (lSolicitud.tEstatusDocumento.Clave != "O") && (lSolicitud.tEstatusDocumento.Clave != "R"))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Loads every active reminder linked to a request and deactivates the first one whose
        /// request belongs to this document, then stops, so one call switches off at most one
        /// reminder even if several match.
        /// </summary>
        public void haySolicitudRechazada(int idDoc)
        {
            var recordatorios = db.tRecordatorios.Where(f => f.IdSolicitud != null && f.Activa == true).ToList();
            foreach (var r in recordatorios)
            {
                if (r.tSolicitudes.IdDocumento == idDoc)
                {
                    r.Activa = false;
                    db.Entry(r).State = System.Data.Entity.EntityState.Modified;
                    this.SaveChanges();
                    break;
                }
            }
        }
        #endregion

        #region Control Documental

        #region Formatos

        /// <summary>
        /// Stores the uploaded file's bytes in the document's Formato column, replacing any earlier
        /// file; neither name nor MIME type is kept. An unknown document id does nothing.
        /// </summary>
        public void guardarFormatoAdjunto(int idDocumento, HttpPostedFile formato)
        {
            tDocumentos doc = db.tDocumentos.Find(idDocumento);
            if (doc != null)
            {
                Stream fs = formato.InputStream;
                BinaryReader br = new BinaryReader(fs);
                Byte[] bytes = br.ReadBytes((Int32)fs.Length);
                doc.Formato = bytes;

                db.Entry(doc).State = System.Data.Entity.EntityState.Modified;
                this.SaveChanges();
            }
        }


        /// <summary>
        /// Clears the stored format; an unknown document id does nothing.
        /// </summary>
        public void eliminarFormatoAdjunto(int idDocumento)
        {
            tDocumentos doc = db.tDocumentos.Find(idDocumento);
            if (doc != null)
            {
                doc.Formato = null;
                db.Entry(doc).State = System.Data.Entity.EntityState.Modified;
                this.SaveChanges();
            }
        }
        #endregion

        /// <summary>
        /// Reads through its own new context instead of db, so it sees what is in the database, not
        /// unsaved changes held by db. filePath then writes the PDF to disk and returns its
        /// relative URL.
        /// </summary>
        public string DesplegarPDF(int idSolicitud)
        {
            Control_DocumentosEntities db = new Control_DocumentosEntities();
            tSolicitudes solicitud = db.tSolicitudes.Find(idSolicitud);
            return filePath(solicitud);

        }

        /// <summary>
        /// Stores the request id in session "idSol" for the parameterless registrarDescarga, writes
        /// Documento_PDF into the PDFTemp folder under the application root, and returns a URL two
        /// folders up from the calling page. Example: document "Manual" at revision 2 gives
        /// "../../PDFTemp/Manual- Rev. 2.pdf". When the request has no PDF bytes, the write throws.
        /// </summary>
        private string filePath(tSolicitudes solicitud)
        {
            System.Web.HttpContext.Current.Session["idSol"] = solicitud.IdSolicitud;
            byte[] bytes = solicitud.Documento_PDF;
            FileStream fs;
            string carpeta = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "PDFTemp\\";
            string pdfName = solicitud.tDocumentos.NombreDocumento + "- Rev. " + solicitud.NoRevision + ".pdf";
            // Any earlier copy with the same name is deleted first, so the file on disk always
            // matches the stored bytes.
            if (System.IO.File.Exists(carpeta + pdfName))
            {
                System.IO.File.Delete(carpeta + pdfName);
            }

            fs = System.IO.File.Create(carpeta + pdfName);
            BinaryWriter bw = new BinaryWriter(fs);
            bw.Write(bytes);
            bw.Flush();
            bw.Close();
            fs.Close();

            // The path is relative, so it only resolves from pages that sit two folder levels
            // below the application root.
            return "../../PDFTemp/" + pdfName;
        }

        /// <summary>
        /// Shows the first approved request for the code in query order; with no approved request
        /// solicitudes[0] throws. Find on the same context returns the entity the list already
        /// loaded.
        /// </summary>
        public string DesplegarPDF(string codigoDoc)
        {
            Control_DocumentosEntities db = new Control_DocumentosEntities();
            List<tSolicitudes> solicitudes = db.tSolicitudes.Where(w => w.tDocumentos.CodigoDocumento == codigoDoc && w.tEstatusDocumento.Clave == "A").ToList();
            tSolicitudes solicitud = db.tSolicitudes.Find(solicitudes[0].IdSolicitud);
            return filePath(solicitud);
        }

        #endregion

        #region Correos Electronicos

        #region Buscar Destinatario

        /// <summary>
        /// Agrega al correo los destinatarios que corresponden al estatus del documento
        /// </summary>
        /// <param name="claveEstatus">Estatus del documento</param>
        /// <param name="mm">Correo electronica a enviar</param>
        private void correosPorTipoUsuario(string claveEstatus, ref MailMessage mm, int idSolicitud)
        {
            // Adds recipients by status key, from active users only: PRCD adds CD and RD users,
            // PAAD adds AD and RD users, PASD adds SD and RD users whose process equals the
            // document's category, and R adds users whose email appears on any tracking row of the
            // request. Other keys such as A and O add nobody here. Users are loaded into memory
            // first, then filtered.
            var usuarios = db.tUsuarios.Where(w=>w.Eliminado==false).Select(s => new { Email = s.Email, TipoUsuario = s.tTiposUsuario.Clave, Proceso = s.IdProceso }).ToList();
            switch (claveEstatus)
            {
                case "PRCD":
                    usuarios = usuarios.Where(w => w.TipoUsuario == "CD" || w.TipoUsuario == "RD").ToList();
                    break;
                case "PAAD":
                    usuarios = usuarios.Where(w => w.TipoUsuario == "AD" || w.TipoUsuario == "RD").ToList();
                    break;
                case "PASD":
                    int idProceso = db.tSolicitudes.Find(idSolicitud).tDocumentos.IdCategoria;
                    usuarios = usuarios.Where(w => w.Proceso == idProceso && (w.TipoUsuario == "SD" || w.TipoUsuario == "RD")).ToList();
                    break;
                case "R":
                    List<string> correosS = correosSeguimiento(idSolicitud);
                    usuarios = usuarios.Where(w=> correosS.Contains(w.Email)).ToList();
                    break;
            }
            // Distinct here only removes repeats within this list; addresses already in mm.To are
            // not compared, and null emails are skipped.
            var correos = usuarios.Select(s => new { Email = s.Email }).Distinct().ToList();
            foreach (var c in correos)
                if (c.Email != null)
                    mm.To.Add(c.Email);
        }

        /// <summary>
        /// Adds the email of every active RD user, skipping nulls. Every notification mail calls
        /// this, so RD users receive a copy of each.
        /// </summary>
        private void correosUsuariosRD(ref MailMessage mm)
        {
            var usuarios = db.tUsuarios.Where(w => w.Eliminado == false).Select(s => new { Email = s.Email, TipoUsuario = s.tTiposUsuario.Clave }).ToList();
            usuarios = usuarios.Where(w => w.TipoUsuario == "RD").ToList();
            var correos = usuarios.Select(s => new { Email = s.Email }).Distinct().ToList();
            foreach (var c in correos)
                if (c.Email != null)
                    mm.To.Add(c.Email);
        }
        /// <summary>
        /// Emails of every user who logged a tracking row on the request, one per row, so repeats
        /// and nulls can occur; correosPorTipoUsuario only uses the list for membership checks.
        /// </summary>
        private List<string> correosSeguimiento(int idSolicitud)
        {
            List<string> correos = db.tSeguimientosDocumento.Where(w => w.IdSolicitud == idSolicitud).Select(s => s.tUsuarios.Email).ToList();
            return correos;
        }

        #endregion

        /// <summary>
        /// Sends the status-change mail to the request owner, the author of this tracking step, all
        /// RD users and the status-based recipients. The HTML body lists code, name, revision,
        /// current status, author, long-format date and comments; rejections also attach the native
        /// file. Any failure is mailed to support and not rethrown, so guardarSeguimiento still
        /// returns true.
        /// </summary>
        private void SendEmail(string claveEstatus, tSeguimientosDocumento varSeguimiento)
        {
            try
            {
                // Sender address and password come from the appSettings keys correoRemitente and
                // passwordRemitente; every mail method in this class reads the same pair.
                string remitente = ConfigurationManager.AppSettings["correoRemitente"];
                string contraseña = ConfigurationManager.AppSettings["passwordRemitente"];
                MailMessage mm = new MailMessage();
                mm.Subject = "Cambio de Estatus. Documento: " + varSeguimiento.tSolicitudes.tDocumentos.NombreDocumento.ToUpper();
                mm.From = new MailAddress(remitente, "Sistema de Gestión de la Calidad");
                if (varSeguimiento.tSolicitudes.tUsuarios.Email != null)
                    mm.To.Add(varSeguimiento.tSolicitudes.tUsuarios.Email);
                if (varSeguimiento.tUsuarios.Email != null)
                    mm.To.Add(varSeguimiento.tUsuarios.Email);

                //correo adicional RD
                this.correosUsuariosRD(ref mm);
                #region Remover
                // Copying through Distinct, clearing and refilling collapses repeats among the
                // addresses added so far, so an owner who is also the step author or an RD user
                // gets one copy.
                var cor = mm.To.Distinct().ToList();
                mm.To.Clear();
                cor.ForEach(mm.To.Add);
                #endregion
                this.correosPorTipoUsuario(claveEstatus, ref mm, varSeguimiento.IdSolicitud);
                string bodyMessage = "<body style='font-family: Montserrat'><div style='background-color: #0C231E; height:45px; color: white;'><h1><strong>&nbsp;Informe de Seguimiento</strong></h1></div>";
                bodyMessage = bodyMessage + "<p><strong>Código:</strong> " + varSeguimiento.tSolicitudes.tDocumentos.CodigoDocumento + "</p>";
                bodyMessage = bodyMessage + "<p><strong>Documento:</strong> " + varSeguimiento.tSolicitudes.tDocumentos.NombreDocumento.ToUpper() + ". Revisión No. " + varSeguimiento.tSolicitudes.NoRevision + "</p>";
                bodyMessage = bodyMessage + "<p><strong>Estatus Actual:</strong> " + varSeguimiento.tSolicitudes.tEstatusDocumento.DescripcionEstatus + "</p>";
                bodyMessage = bodyMessage + "<p><strong>Modificado por:</strong> " + varSeguimiento.tUsuarios.NombreCompleto + "</p>";
                // The "D" format prints the long date pattern of the server's current culture.
                bodyMessage = bodyMessage + "<p><strong>Fecha de Modificación:</strong> " + varSeguimiento.FechaModificacion.ToString("D") + "</p>";
                bodyMessage += "<p><strong>Comentarios:</strong> ";
                // Only an exactly empty comment prints "Ninguno."; a null comment concatenates as
                // nothing.
                bodyMessage += (varSeguimiento.Comentarios == "") ? "Ninguno.": varSeguimiento.Comentarios;
                bodyMessage += "</p><br/>";

                bodyMessage += "<hr/><br /><img src='http://www.instituto.example/assets/files/main/img/pleca.jpg'/>";
                bodyMessage += "<h2 style='font-variant: small-caps;'>La Ciencia y la Tecnología para la Liberación del Hombre</h2></body>";
                bodyMessage += "<img src='https://framework-gb.cdn.gob.mx/landing/img/pleca.svg'/>";

                mm.Body = bodyMessage;
                mm.IsBodyHtml = true;

                // Only rejection mails carry the file, named like "Manual Rev-2.docx" and built
                // from Documento, the native file rather than the PDF. A null or empty file adds
                // no attachment.
                if (claveEstatus == "R")
                {
                    var bytes = varSeguimiento.tSolicitudes.Documento;
                    if (bytes != null)
                    {
                        if (bytes.Length > 0)
                        {
                            string nombreAdjunto = varSeguimiento.tSolicitudes.tDocumentos.NombreDocumento + " Rev-" + varSeguimiento.tSolicitudes.NoRevision + "." + varSeguimiento.tSolicitudes.Extension_Documento;
                            Stream stream = new MemoryStream(bytes);
                            Attachment adjunto = new Attachment(stream, nombreAdjunto);
                            mm.Attachments.Add(adjunto);
                        }
                    }
                }

                // The same SMTP setup is repeated in every mail method: fixed host, SSL, port 587.
                // UseDefaultCredentials is set to true before Credentials is assigned, and the
                // later assignment replaces the default credentials, so the configured sender
                // account is the one used; swapping the two lines would change that.
                SmtpClient smtp = new SmtpClient();
                smtp.Host = "smtp.gmail.com";
                smtp.EnableSsl = true;
                NetworkCredential NetworkCred = new NetworkCredential(remitente, contraseña);
                smtp.UseDefaultCredentials = true;
                smtp.Credentials = NetworkCred;
                smtp.Port = 587;
                smtp.Send(mm);
            }
            catch (Exception e)
            {
                // A failure only produces an error mail to support; this method never rethrows.
                SendEmail(e.Message);
            }
        }

        /// <summary>
        /// Announces a new complaint-box entry to all RD users and to the complainant, with the
        /// folio and the description. An invalid complainant address makes To.Add throw, which is
        /// caught and reported.
        /// </summary>
        private void SendEmail(string noFolio, string descripcion, string mailSolicitante)
        {
            try
            {
                string remitente = ConfigurationManager.AppSettings["correoRemitente"];
                string contraseña = ConfigurationManager.AppSettings["passwordRemitente"];
                MailMessage mm = new MailMessage();
                mm.Subject = "Buzón de Quejas y Sugerencias";
                mm.From = new MailAddress(remitente, "Sistema de Gestión de la Calidad");

                this.correosUsuariosRD(ref mm);
                // The complainant is added after the RD list, so the Distinct step below keeps one
                // copy when the complainant is also an RD user.
                mm.To.Add(mailSolicitante);
                #region Remover
                var cor = mm.To.Distinct().ToList();
                mm.To.Clear();
                cor.ForEach(mm.To.Add);
                #endregion

                string bodyMessage = "<body style='font-family: Montserrat'><div style='background-color: #0C231E; height:45px; color: white;'><h1><strong>&nbsp;Nueva Solicitud del Buzón de Quejas y Sugerencias</strong></h1></div>";
                bodyMessage = bodyMessage + "<p><strong>No. de Folio: </strong>" + noFolio + "</p>";
                // The description is free text from the complaint form, so it is HTML-encoded
                // before going into an HTML body.
                bodyMessage = bodyMessage + "<p><strong>Con la siguiente descripción:</strong> " + HttpUtility.HtmlEncode(descripcion) + "</p>";
                bodyMessage += "<br /><br /><p><strong>Favor de darle seguimiento a esta petición.</strong></p><br />";

                bodyMessage += "<hr/><br /><img src='http://www.instituto.example/assets/files/main/img/pleca.jpg'/>";
                bodyMessage += "<h2 style='font-variant: small-caps;'>La Ciencia y la Tecnología para la Liberación del Hombre</h2></body>";
                bodyMessage += "<img src='https://framework-gb.cdn.gob.mx/landing/img/pleca.svg'/>";

                mm.Body = bodyMessage;
                mm.IsBodyHtml = true;

                SmtpClient smtp = new SmtpClient();
                smtp.Host = "smtp.gmail.com";
                smtp.EnableSsl = true;
                NetworkCredential NetworkCred = new NetworkCredential(remitente, contraseña);
                smtp.UseDefaultCredentials = true;
                smtp.Credentials = NetworkCred;
                smtp.Port = 587;
                smtp.Send(mm);
            }
            catch (Exception e)
            {
                SendEmail(e.Message);
            }
        }

        /// <summary>
        /// Tells the assigned user, with all RD users copied, about a new or renewed assignment:
        /// folio, assignment date, instructions and deadline, with dates in the server's short date
        /// format. guardarAsignacion and guardarComentarios call it after saving the assignment.
        /// </summary>
        public void SendEmail(string noFolio, tAsignacionesBQ varAsignacion)
        {
            try
            {
                string remitente = ConfigurationManager.AppSettings["correoRemitente"];
                string contraseña = ConfigurationManager.AppSettings["passwordRemitente"];
                MailMessage mm = new MailMessage();
                mm.Subject = "Buzón de Quejas y Sugerencias";
                mm.From = new MailAddress(remitente, "Sistema de Gestión de la Calidad");

                this.correosUsuariosRD(ref mm);
                mm.To.Add(varAsignacion.tUsuarios.Email);
                #region Remover
                var cor = mm.To.Distinct().ToList();
                mm.To.Clear();
                cor.ForEach(mm.To.Add);
                #endregion
                string bodyMessage = "<body style='font-family: Montserrat'><div style='background-color: #0C231E; height:45px; color: white;'><h1><strong>&nbsp;Asignación de Solicitud de Buzón de Quejas/Sugerencias</strong></h1></div>";
                bodyMessage += "<p>Usted <strong>" + varAsignacion.tUsuarios.NombreCompleto + "</strong> ha sido asignado a resolver la queja/sugerencia con el No. de Folio: <strong>" + noFolio + "</strong>.</p>";
                bodyMessage += "<p>Asignada a usted con fecha:<strong> " + varAsignacion.Fecha_Asignacion.ToShortDateString() + "</strong>.</p>";
                bodyMessage += "<p>Debe realizar las siguientes instrucciones:<strong> " + varAsignacion.Mensaje + "</strong></p>";
                bodyMessage += "<br /><p>Estas instrucciones deben llevarse a cabo antes del día:<strong> " + varAsignacion.Fecha_Limite.ToShortDateString() + "</strong>.</p>";
                bodyMessage += "<br /><br /><p><strong>Favor de darle seguimiento a esta petición.</strong></p><br/>";

                bodyMessage += "<hr/><br /><img src='http://www.instituto.example/assets/files/main/img/pleca.jpg'/>";
                bodyMessage += "<h2 style='font-variant: small-caps;'>La Ciencia y la Tecnología para la Liberación del Hombre</h2></body>";
                bodyMessage += "<img src='https://framework-gb.cdn.gob.mx/landing/img/pleca.svg'/>";

                mm.Body = bodyMessage;
                mm.IsBodyHtml = true;

                SmtpClient smtp = new SmtpClient();
                smtp.Host = "smtp.gmail.com";
                smtp.EnableSsl = true;
                NetworkCredential NetworkCred = new NetworkCredential(remitente, contraseña);
                smtp.UseDefaultCredentials = true;
                smtp.Credentials = NetworkCred;
                smtp.Port = 587;
                smtp.Send(mm);
            }
            catch (Exception e)
            {
                SendEmail(e.Message);
            }
        }

        /// <summary>
        /// The sink every catch block in this class reports to: it mails the given text, inserted
        /// into the HTML body as it is, plus today's date to one fixed support address. Its own
        /// catch is empty, so a failed error mail is dropped silently and cannot recurse into
        /// itself.
        /// </summary>
        public void SendEmail(string errorMessage)
        {
            try
            {
                string remitente = ConfigurationManager.AppSettings["correoRemitente"];
                string contraseña = ConfigurationManager.AppSettings["passwordRemitente"];
                MailMessage mm = new MailMessage();
                mm.Subject = "Error en el Sistema";
                mm.From = new MailAddress(remitente, "Sistema de Gestión de la Calidad");
                mm.To.Add("soporte@correo.example");
                #region Remover
                var cor = mm.To;
                cor.Distinct();
                #endregion
                string bodyMessage = "<body style='font-family: Montserrat'><div style='background-color: #0C231E; height:45px; color: white;'><h1><strong>&nbsp;Error en el Sistema</strong></h1></div>";
                bodyMessage += errorMessage;
                // Only the date part is reported, so several errors on one day carry the same
                // timestamp.
                bodyMessage += "<p>Fecha de ocurrencia: </p> <strong>" + DateTime.Now.Date.ToShortDateString() + "</strong><br/>";

                bodyMessage += "<hr/><br /><img src='http://www.instituto.example/assets/files/main/img/pleca.jpg'/>";
                bodyMessage += "<h2 style='font-variant: small-caps;'>La Ciencia y la Tecnología para la Liberación del Hombre</h2></body>";
                bodyMessage += "<img src='https://framework-gb.cdn.gob.mx/landing/img/pleca.svg'/>";

                mm.Body = bodyMessage;
                mm.IsBodyHtml = true;

                SmtpClient smtp = new SmtpClient();
                smtp.Host = "smtp.gmail.com";
                smtp.EnableSsl = true;
                NetworkCredential NetworkCred = new NetworkCredential(remitente, contraseña);
                smtp.UseDefaultCredentials = true;
                smtp.Credentials = NetworkCred;
                smtp.Port = 587;
                smtp.Send(mm);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sends a complaint-box status update to all RD users and the assigned user. When tipo is
        /// "Asignado" the body quotes the assigned user's comment; any other value is treated as
        /// the complainant's turn and shows their comment and rating. Free text is HTML-encoded.
        /// Failures are reported to support.
        /// </summary>
        public void SendEmail(string noFolio, string tipoComentario, tAsignacionesBQ varAsignacion)
        {
            try
            {
                string remitente = ConfigurationManager.AppSettings["correoRemitente"];
                string contraseña = ConfigurationManager.AppSettings["passwordRemitente"];
                MailMessage mm = new MailMessage();
                mm.Subject = "Buzón de Quejas y Sugerencias";
                mm.From = new MailAddress(remitente, "Sistema de Gestión de la Calidad");

                this.correosUsuariosRD(ref mm);
                mm.To.Add(varAsignacion.tUsuarios.Email);
                #region Remover
                var cor = mm.To.Distinct().ToList();
                mm.To.Clear();
                cor.ForEach(mm.To.Add);
                #endregion
                string bodyMessage = "<body style='font-family: Montserrat'><div style='background-color: #0C231E; height:45px; color: white;'><h1><strong>&nbsp;Actualización de Solicitud de Buzón de Quejas/Sugerencias</strong></h1></div>";
                bodyMessage += "<p>La queja/sugerencia con el <strong>No. de Folio: </strong>" + noFolio;
                bodyMessage += ", asignada a: <strong>" + varAsignacion.tUsuarios.NombreCompleto + "</strong>";
                bodyMessage += ", se encuentra <strong>" + varAsignacion.tEstatusDocumento.DescripcionEstatus + "</strong>.</p>";
                bodyMessage += "<br /><p>";
                if (tipoComentario == "Asignado")
                {
                    bodyMessage += varAsignacion.tUsuarios.NombreCompleto + " hizo el siguiente comentario al respecto:</p><p><strong>";
                    bodyMessage += HttpUtility.HtmlEncode(varAsignacion.Mensaje_Asignado) + "</strong></p><br/>";
                }
                else //es Solicitante
                {
                    bodyMessage += "El solicitante hizo el siguiente comentario: <br/>" + HttpUtility.HtmlEncode(varAsignacion.Mensaje_Solicitante);
                    bodyMessage += "</strong></p><p>La resolución fue calificada como: <strong>" + HttpUtility.HtmlEncode(varAsignacion.Calificacion) + "</strong></p><br/>";
                }

                bodyMessage += "<hr/><br /><img src='http://www.instituto.example/assets/files/main/img/pleca.jpg'/>";
                bodyMessage += "<h2 style='font-variant: small-caps;'>La Ciencia y la Tecnología para la Liberación del Hombre</h2></body>";
                bodyMessage += "<img src='https://framework-gb.cdn.gob.mx/landing/img/pleca.svg'/>";

                mm.Body = bodyMessage;
                mm.IsBodyHtml = true;

                SmtpClient smtp = new SmtpClient();
                smtp.Host = "smtp.gmail.com";
                smtp.EnableSsl = true;
                NetworkCredential NetworkCred = new NetworkCredential(remitente, contraseña);
                smtp.UseDefaultCredentials = true;
                smtp.Credentials = NetworkCred;
                smtp.Port = 587;
                smtp.Send(mm);
            }
            catch (Exception e)
            {
                var error = e.Message;
                this.SendEmail(error);
            }
        }
        #endregion

        #region Bitacora y Estadisticas

        #region Estadisticas

        /// <summary>
        /// Logs a download for the session user against the request id that filePath stored in
        /// session "idSol", so a DesplegarPDF call must have happened earlier in the same session.
        /// Both values use direct (int) casts, which throw when missing.
        /// </summary>
        public void registrarDescarga()
        {
            int idUsuario = (int)HttpContext.Current.Session["IdUsuario"];
            int idSol = (int)HttpContext.Current.Session["idSol"];
            tHistorialDescargas varHistorial = db.tHistorialDescargas.Create();
            varHistorial.IdUsuario = idUsuario;
            varHistorial.IdSolicitud = idSol;
            varHistorial.FechaDescarga = DateTime.Now;
            db.tHistorialDescargas.Add(varHistorial);
            this.SaveChanges();
        }

        /// <summary>
        /// Same log entry with the request id passed in, so it does not depend on an earlier
        /// DesplegarPDF call in the session.
        /// </summary>
        public void registrarDescarga(int idSolicitud)
        {
            int idUsuario = (int)HttpContext.Current.Session["IdUsuario"];
            int idSol = idSolicitud;
            tHistorialDescargas varHistorial = db.tHistorialDescargas.Create();
            varHistorial.IdUsuario = idUsuario;
            varHistorial.IdSolicitud = idSol;
            varHistorial.FechaDescarga = DateTime.Now;
            db.tHistorialDescargas.Add(varHistorial);
            this.SaveChanges();
        }
        #endregion
        #region Buzon de Quejas
        /// <summary>
        /// Keeps session "numBQSol" as text: the number of complaint-box assignments in status
        /// "Asig" for the logged-in user when that user's type key is "CC", and "0" for any other
        /// type or when nobody is logged in. Every assignment is loaded and filtered in memory.
        /// </summary>
        public void getCantSolicitudesBQ()
        {
            int cantidad = 0;
            if (HttpContext.Current.Session["IdUsuario"] == null)
                HttpContext.Current.Session["numBQSol"] = "0";
            else
            {
                var idUsuarioCC = Convert.ToInt32(HttpContext.Current.Session["IdUsuario"]);
                               
                var usuario = db.tUsuarios.Find(idUsuarioCC);
                string clave = usuario.tTiposUsuario.Clave;
                if (clave != "CC")
                    HttpContext.Current.Session["numBQSol"] = "0";
                else
                {
                    var lstAsignacionesBQ = db.tAsignacionesBQ.ToList();
                    lstAsignacionesBQ = lstAsignacionesBQ.Where(w => w.Id_UsuarioAsignado == idUsuarioCC && w.tEstatusDocumento.Clave == "Asig").ToList();
                    if (lstAsignacionesBQ.Count > 0)
                    {
                        cantidad = lstAsignacionesBQ.Count;
                    }

                    HttpContext.Current.Session["numBQSol"] = cantidad.ToString();
                }
            }
        }

        /// <summary>
        /// Deletes the complaint entry with this folio; an unknown folio does nothing.
        /// </summary>
        public void desestimarSolicitud(string noFolio)
        {
            var row = db.tBuzon_Quejas.FirstOrDefault(f => f.No_Folio == noFolio);
            if (row != null)
            {
                db.tBuzon_Quejas.Remove(row);
                this.SaveChanges();
            }
        }

        /// <summary>
        /// Builds the next folio as "BQ-MM-YYYY-NN" from the last entry in the order the table
        /// returns it. If that folio carries the current month and year, its number is incremented;
        /// otherwise numbering restarts at 01. Example: last "BQ-03-&lt;this year&gt;-07" during
        /// March gives "BQ-03-&lt;this year&gt;-08", and during April "BQ-04-&lt;this year&gt;-01".
        /// An empty table starts at 01.
        /// </summary>
        public string getNvoFolio()
        {
            List<tBuzon_Quejas> solicitudes = db.tBuzon_Quejas.ToList();
            int NoFolio;
            string nvoFolio = "BQ-";
            if (solicitudes.Count == 0)
            {
                NoFolio = 1;
            }
            else
            {
                var folioSplit = solicitudes.Last().No_Folio.Split('-');
                // Piece 1 is the month and piece 2 the year, both compared as zero-padded text
                // against the current date.
                if (folioSplit[1] != DateTime.Now.Month.ToString("D2"))
                {
                    NoFolio = 1;
                }
                else if (folioSplit[2] != DateTime.Now.Year.ToString("D4"))
                {
                    NoFolio = 1;
                }
                else
                {
                    int size = folioSplit.Length;
                    int value = Convert.ToInt32(folioSplit[size - 1]);
                    NoFolio = value + 1;
                }
            }
            // D2 is a minimum width, so the 100th folio of a month prints as "100".
            nvoFolio += DateTime.Now.Month.ToString("D2") + "-" + DateTime.Now.Year.ToString("D4") + '-' + NoFolio.ToString("D2");
            return nvoFolio;
        }

        /// <summary>
        /// Increments a given folio in place: when its month and year are the current ones, the
        /// last piece goes up by one, as in "BQ-03-&lt;year&gt;-07" to "BQ-03-&lt;year&gt;-08".
        /// Otherwise the last piece becomes "01" and the old month and year pieces are kept.
        /// guardarBuzon calls it repeatedly until folioDisponible accepts the result.
        /// </summary>
        public string getNvoFolio(string nvoFolio)
        {
            int NoFolio = 1;
            var folioSplit = nvoFolio.Split('-');
            if (folioSplit[1] != DateTime.Now.Month.ToString("D2"))
            {
                NoFolio = 1;
            }
            else if (folioSplit[2] != DateTime.Now.Year.ToString("D4"))
            {
                NoFolio = 1;
            }
            else
            {
                int size = folioSplit.Length;
                int value = Convert.ToInt32(folioSplit[size - 1]);
                NoFolio = value + 1;
            }
            // Rebuilds the folio from every piece except the last, each followed by '-', and then
            // appends the new number.
            nvoFolio = "";
            for (int i = 0; i < folioSplit.Length - 1; i++)
            {
                nvoFolio += folioSplit[i] + '-';
            }
            nvoFolio += NoFolio.ToString("D2");
            return nvoFolio;
        }
        /// <summary>
        /// Stores a new complaint or suggestion and returns false either for an address outside the
        /// accepted domains or after mailing an error. The folio comes from getNvoFolio and is
        /// bumped until no entry uses it; the row is saved, a stamped PDF copy is stored on it, and
        /// RD users and the complainant are notified. The noFolio argument is not read; the folio
        /// is always generated here.
        /// </summary>
        public bool guardarBuzon(string noFolio, string nombre, string email, string telefono, string noControl, string carrera, string semestre, string grupo, string turno, string aula, string descripcion)
        {
            try
            {

                if (!verificarCorreoBQ(email))
                {
                    return false;
                }

                tBuzon_Quejas quejaSugerencia = db.tBuzon_Quejas.Create();
                quejaSugerencia.No_Folio = this.getNvoFolio();
                quejaSugerencia.Fecha = DateTime.Now.Date;
                quejaSugerencia.Nombre = nombre;
                quejaSugerencia.Email = email;
                quejaSugerencia.Telefono = telefono;
                quejaSugerencia.No_Control = noControl;
                quejaSugerencia.Carrera = carrera;
                quejaSugerencia.Semestre = semestre;
                quejaSugerencia.Grupo = grupo;
                quejaSugerencia.Turno = turno;
                quejaSugerencia.Aula = aula;
                quejaSugerencia.Descripcion = descripcion;
                // Covers the case where getNvoFolio's result is already taken, for instance when
                // the last row in table order is not the highest folio; each pass increments the
                // number by one.
                while (!folioDisponible(quejaSugerencia.No_Folio))
                {
                    quejaSugerencia.No_Folio = getNvoFolio(quejaSugerencia.No_Folio);
                }
                db.tBuzon_Quejas.Add(quejaSugerencia);
                this.SaveChanges();
                // The entry is saved first so Id_Solicitud exists, then the PDF is generated from
                // the saved values and written back in a second save.
                this.insertPDFBuzon(quejaSugerencia.Id_Solicitud, InsertDataToFormat(quejaSugerencia));
                this.SendEmail(quejaSugerencia.No_Folio, descripcion, email);
                return true;
            }
            catch (Exception e)
            {
                var error = e.Message;
                this.SendEmail(error);
                return false;
            }
        }

        #region seguimiento
        /// <summary>
        /// Accepts only addresses that split into exactly two parts on '@' and whose domain equals
        /// one of three fixed domains exactly. The comparison is case-sensitive and subdomains are
        /// not matched. A null email throws.
        /// </summary>
        public bool verificarCorreoBQ(string email)
        {
            string[] sp = email.Split('@');
            if (sp.Length == 2)
            {
                string dominio = sp[1];
                if (dominio == "instituto.example" || dominio == "campus.red.example" || dominio =="red.example")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when no complaint entry uses this folio yet.
        /// </summary>
        private bool folioDisponible(string noFolio)
        {
            var solicitud = db.tBuzon_Quejas.FirstOrDefault(f => f.No_Folio == noFolio);
            if (solicitud != null)
                return false;
            else return true;
        }

        /// <summary>
        /// Stores the generated PDF bytes on the entry; an unknown id throws because Find returns
        /// null.
        /// </summary>
        private void insertPDFBuzon(int idSolicitud, byte[] archivo)
        {
            var solicitud = db.tBuzon_Quejas.Find(idSolicitud);
            solicitud.Archivo = archivo;
            db.Entry(solicitud).State = System.Data.Entity.EntityState.Modified;
            this.SaveChanges();
        }

        /// <summary>
        /// Returns eighteen strings. Slots 0 to 11 are the entry's fields, with semester, group,
        /// shift and room replaced by a placeholder text when empty; slot 12 is the assigned user
        /// id or "0". Slots 13 to 17 describe the first assignment found: display status (with the
        /// assignee's name while "Asig"), status key, and rating and both comments only when the
        /// key is "C", otherwise "-". An unknown folio returns eighteen nulls.
        /// </summary>
        public string[] datosBQ(string noFolio)
        {
            var solicitud = db.tBuzon_Quejas.FirstOrDefault(w => w.No_Folio == noFolio);
            string[] datos = new string[18];
            if (solicitud != null)
            {
                datos[0] = solicitud.No_Folio;
                datos[1] = solicitud.Fecha.ToShortDateString();
                datos[2] = solicitud.Nombre;
                datos[3] = solicitud.Email;
                datos[4] = solicitud.Telefono;
                datos[5] = solicitud.No_Control;
                datos[6] = solicitud.Carrera;
                datos[7] = string.IsNullOrEmpty(solicitud.Semestre) ? "No hay información disponible" : solicitud.Semestre;
                datos[8] = string.IsNullOrEmpty(solicitud.Grupo) ? "No hay información disponible" : solicitud.Grupo;
                datos[9] = string.IsNullOrEmpty(solicitud.Turno) ? "No hay información disponible" : solicitud.Turno;
                datos[10] = string.IsNullOrEmpty(solicitud.Aula) ? "No hay información disponible" : solicitud.Aula;
                datos[11] = solicitud.Descripcion;
                datos[12] = this.yaAsignado(solicitud.Id_Solicitud);

                var var = db.tAsignacionesBQ.FirstOrDefault(f => f.tBuzon_Quejas.No_Folio == noFolio);
                if (var != null)
                {
                    datos[13] = var.tEstatusDocumento.Clave == "Asig" ? var.tEstatusDocumento.DescripcionEstatus + " a: " + var.tUsuarios.NombreCompleto : var.tEstatusDocumento.DescripcionEstatus;
                    datos[14] = var.tEstatusDocumento.Clave;
                    datos[15] = var.tEstatusDocumento.Clave == "C" ? var.Calificacion : "-";
                    datos[16] = var.tEstatusDocumento.Clave == "C" ? var.Mensaje_Asignado : "-";
                    datos[17] = var.tEstatusDocumento.Clave == "C" ? var.Mensaje_Solicitante : "-";
                }
                else
                {
                    // Without an assignment, the status key "PA" is a value produced only here,
                    // not a row in tEstatusDocumento.
                    datos[13] = "Pendiente de Asignación";
                    datos[14] = "PA"; // Estatus Asignación
                    datos[15] = "-";
                    datos[16] = "-";
                    datos[17] = "-";
                }
            }
            return datos;
        }
        /// <summary>
        /// Checks a folio and email pair for the tracking page and returns five strings: folio,
        /// assignee, status, deadline and role. The complainant's email gives role "Solicitante";
        /// the assigned user's email gives "Asignado" only while the status is "Asig"; any other
        /// email puts "Denegado" in slot 0. An unknown or unassigned folio returns five nulls.
        /// Email comparisons are exact.
        /// </summary>
        public string[] seguimientoBQ(string email, string noFolio)
        {
            bool existe = this.existeSolicitud(noFolio);
            string[] datos = new string[5];
            if (existe)
            {
                var solicitud = db.tAsignacionesBQ.FirstOrDefault(f => f.tBuzon_Quejas.No_Folio == noFolio );
                if (solicitud != null)
                {
                    if (solicitud.tBuzon_Quejas.Email == email)
                    {
                        datos[0] = noFolio;
                        datos[1] = solicitud.tUsuarios.NombreCompleto;
                        datos[2] = solicitud.tEstatusDocumento.DescripcionEstatus;
                        datos[3] = solicitud.Fecha_Limite.ToShortDateString();
                        datos[4] = "Solicitante";
                    }
                    else if(solicitud.tUsuarios.Email == email && solicitud.IdStatus == this.getIdEstatus("Asig"))
                    {
                        datos[0] = noFolio;
                        datos[1] = solicitud.tUsuarios.NombreCompleto;
                        datos[2] = solicitud.tEstatusDocumento.DescripcionEstatus;
                        datos[3] = solicitud.Fecha_Limite.ToShortDateString();
                        datos[4] = "Asignado";
                    }
                    else
                    {
                        datos[0] = "Denegado";
                    }
                }
            }
            return datos;
        }

        private bool existeSolicitud(string noFolio)
        {
            var solicitud = db.tBuzon_Quejas.FirstOrDefault(w => w.No_Folio == noFolio);
            if (solicitud != null)
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Returns the assigned user's id as text, or "0" when the entry has no assignment; datosBQ
        /// puts this value in slot 12.
        /// </summary>
        public string yaAsignado(int idSolicitudBQ)
        {
            var result = db.tAsignacionesBQ.FirstOrDefault(f => f.Id_SolicitudBuzon == idSolicitudBQ);
            if (result != null)
            {
                return result.Id_UsuarioAsignado.ToString();
            }
            else
                return "0";
        }
        #endregion
        #region Descargar Archivo

        /// <summary>
        /// Sends the stored PDF as a download named "&lt;folio&gt;.pdf". Response.End ends the
        /// request by throwing ThreadAbortException, so page code after this call does not run. An
        /// unknown folio writes nothing.
        /// </summary>
        public void descargarSolicitudBQ(string NoFolio)
        {
            var solicitud = db.tBuzon_Quejas.FirstOrDefault(w => w.No_Folio == NoFolio);
            if (solicitud != null)
            {

                string nombreAdjunto = solicitud.No_Folio + ".pdf";
                string mimeType = "Application/pdf";
                byte[] bytes = solicitud.Archivo;
                HttpContext.Current.Response.AddHeader("Content-type", mimeType);
                HttpContext.Current.Response.AddHeader("Content-Disposition", "attachment; filename=" + nombreAdjunto);
                HttpContext.Current.Response.BinaryWrite(bytes);
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.End();
            }
        }

        #endregion
        #region Asignación

        /// <summary>
        /// Returns the full name read through tUsuarios2 when the user has Id_Jefe set, or "No
        /// Capturado" when the user is unknown or has no boss.
        /// </summary>
        public string getJefeDirecto(int idUsuarioAsignado)
        {
            var respuesta = db.tUsuarios.Find(idUsuarioAsignado);
            string jefe = "No Capturado";
            if (respuesta != null)
            {
                if (respuesta.Id_Jefe != null)
                {
                    jefe = respuesta.tUsuarios2.NombreCompleto;
                }
            }
            return jefe;
        }


        /// <summary>
        /// Assigns a complaint entry to a user with today's date, a deadline five days later and
        /// status "Asig", saves, then mails the assigned user and RD users, and the complainant. An
        /// unknown folio makes the first line throw, and the catch reports it and returns false.
        /// Existing assignments are not checked; yaAsignado and datosBQ read the first one found.
        /// </summary>
        public bool guardarAsignacion(int idUsuario, string noFolio, string mensaje)
        {
            try
            {
                int idSolicitud = db.tBuzon_Quejas.FirstOrDefault(f => f.No_Folio == noFolio).Id_Solicitud;
                tAsignacionesBQ asignacion = db.tAsignacionesBQ.Create();
                asignacion.Id_SolicitudBuzon = idSolicitud;
                asignacion.Id_UsuarioAsignado = idUsuario;
                asignacion.Fecha_Asignacion = DateTime.Now.Date;
                // Both dates drop the time of day; assigning on the 10th gives a deadline of the
                // 15th.
                asignacion.Fecha_Limite = DateTime.Now.Date.AddDays(5);
                asignacion.Mensaje = mensaje;
                asignacion.IdStatus = getIdEstatus("Asig");

                db.tAsignacionesBQ.Add(asignacion);
                this.SaveChanges();
                this.SendEmail(noFolio, asignacion);
                this.SendEmailSolicitante(asignacion);
                return true;
            }
            catch (Exception e)
            {
                var error = e.Message;
                this.SendEmail(error);
                return false; }
        }

        /// <summary>
        /// Tells the complainant which user their entry was assigned to and points them to the
        /// tracking page, where they enter their email and folio to reach seguimientoBQ. Failures
        /// are reported to support.
        /// </summary>
        private void SendEmailSolicitante(tAsignacionesBQ varAsignacion)
        {
            try
            {
                string remitente = ConfigurationManager.AppSettings["correoRemitente"];
                string contraseña = ConfigurationManager.AppSettings["passwordRemitente"];
                MailMessage mm = new MailMessage();
                mm.IsBodyHtml = true;
                mm.Subject = "Buzón de Quejas y Sugerencias";
                mm.From = new MailAddress(remitente, "Sistema de Gestión de la Calidad");
                mm.To.Add(varAsignacion.tBuzon_Quejas.Email);
                #region Remover
                var cor = mm.To;
                cor.Distinct();
                #endregion
                string bodyMessage = "<body style='font-family: Montserrat'><div style='background-color: #0C231E; height:45px; color: white;'><h1><strong>&nbsp;Actualización de Solicitud de Buzón de Quejas/Sugerencias</strong></h1></div>";
                bodyMessage += "<p>Su queja/sugerencia con el número de folio: <strong>" + varAsignacion.tBuzon_Quejas.No_Folio + "</strong>";
                bodyMessage += " ha sido asignada a: <strong> " + varAsignacion.tUsuarios.NombreCompleto + "</strong>.</p>";
                bodyMessage += "<br/>Usted puede consultar el estatus de su solicitud en el siguiente ";
                bodyMessage += "<a href=\"http://www.instituto.example/sgc/BuzonQuejas.aspx\" target=\"_blank\">hipervínculo</a>";
                bodyMessage += " con su correo electrónico y su numero de folio. <br/><br/>";

                bodyMessage += "<hr/><br /><img src='http://www.instituto.example/assets/files/main/img/pleca.jpg'/>";
                bodyMessage += "<h2 style='font-variant: small-caps;'>La Ciencia y la Tecnología para la Liberación del Hombre</h2></body>";
                bodyMessage += "<img src='https://framework-gb.cdn.gob.mx/landing/img/pleca.svg'/>";
                mm.Body = bodyMessage;

                SmtpClient smtp = new SmtpClient();
                smtp.Host = "smtp.gmail.com";
                smtp.EnableSsl = true;
                NetworkCredential NetworkCred = new NetworkCredential(remitente, contraseña);
                smtp.UseDefaultCredentials = true;
                smtp.Credentials = NetworkCred;
                smtp.Port = 587;
                smtp.Send(mm);
            }
            catch (Exception e)
            {
                this.SendEmail(e.Message);
            }
        }

        /// <summary>
        /// Mails the complainant an update. For tipo "Asignado" it shows the actions taken and asks
        /// them to rate the resolution on the tracking page; any other value thanks them and
        /// repeats the rating they gave. Their name, the actions text and the rating are
        /// HTML-encoded.
        /// </summary>
        private void SendEmailSolicitante(tAsignacionesBQ varAsignacion, string tipo)
        {
            try
            {
                string remitente = ConfigurationManager.AppSettings["correoRemitente"];
                string contraseña = ConfigurationManager.AppSettings["passwordRemitente"];
                MailMessage mm = new MailMessage();
                mm.IsBodyHtml = true;
                mm.Subject = "Buzón de Quejas y Sugerencias";
                mm.From = new MailAddress(remitente, "Sistema de Gestión de la Calidad");
                mm.To.Add(varAsignacion.tBuzon_Quejas.Email);
                #region Remover
                var cor = mm.To;
                cor.Distinct();
                #endregion
                string bodyMessage = "<body style='font-family: Montserrat'><div style='background-color: #0C231E; height:45px; color: white;'><h1><strong>&nbsp;Actualización de Solicitud de Buzón de Quejas/Sugerencias</strong></h1></div>";
                bodyMessage += "<p>Estimado <strong>" + HttpUtility.HtmlEncode(varAsignacion.tBuzon_Quejas.Nombre) + "</strong>: Su queja/sugerencia con el No. de Folio: <strong>" + varAsignacion.tBuzon_Quejas.No_Folio + "</strong>";
                bodyMessage += ", asignada a: <strong>" + varAsignacion.tUsuarios.NombreCompleto + "</strong>";
                bodyMessage += ", se encuentra <strong>" + varAsignacion.tEstatusDocumento.DescripcionEstatus + "</strong>.</p>";
                if (tipo == "Asignado")
                {
                    bodyMessage += "<p>Para resolver su solicitud se tomaron las siguientes acciones: " + HttpUtility.HtmlEncode(varAsignacion.Mensaje_Asignado);
                    bodyMessage += "<br /><p>Favor de evaluar la resolución brindada en el siguiente <a href=\"http://www.instituto.example/sgc/BuzonQuejas.aspx\" target=\"_blank\">hipervínculo</a>.";
                    bodyMessage += " con su correo electrónico y su numero de folio para validar información.";
                }
                else
                {
                    bodyMessage += "<p>Usted ha calificado la resolución de su queja como <strong>" + HttpUtility.HtmlEncode(varAsignacion.Calificacion) + "</strong>.</p>";
                    bodyMessage += "<p>Gracias por su colaboración para hacer crecer a nuestro Tecnológico.</p>";
                }
                bodyMessage += "<br/><hr/><br /><img src='http://www.instituto.example/assets/files/main/img/pleca.jpg'/>";
                bodyMessage += "<h2 style='font-variant: small-caps;'>La Ciencia y la Tecnología para la Liberación del Hombre</h2></body>";
                bodyMessage += "<img src='https://framework-gb.cdn.gob.mx/landing/img/pleca.svg'/>";
                mm.Body = bodyMessage;

                SmtpClient smtp = new SmtpClient();
                smtp.Host = "smtp.gmail.com";
                smtp.EnableSsl = true;
                NetworkCredential NetworkCred = new NetworkCredential(remitente, contraseña);
                smtp.UseDefaultCredentials = true;
                smtp.Credentials = NetworkCred;
                smtp.Port = 587;
                smtp.Send(mm);
            }
            catch (Exception e)
            {
                this.SendEmail(e.Message);
            }
        }

        /// <summary>
        /// Word interop helper that replaces toFind with replaceWith through the application's
        /// Selection.Find. Texts shorter than 250 characters use Word's replace-all, which keeps
        /// replacement text under Word's 255-character limit. Longer texts run a plain find, which
        /// selects the first match, and then overwrite that selection, so only one occurrence
        /// changes.
        /// </summary>
        private void findAndReplace(object missing, Word._Application app, string toFind, string replaceWith)
        {
            Word.Find find = app.Selection.Find;
            find.ClearFormatting();
            find.Text = toFind;
            find.Replacement.ClearFormatting();
            if (replaceWith.Length < 250)
            {
                find.Replacement.Text = replaceWith;
                object replace = Word.WdReplace.wdReplaceAll;
                // The missing arguments fill Find.Execute's optional parameters; the eleventh
                // position is the Replace option, set here to replace all.
                find.Execute(ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref replace, ref missing, ref missing, ref missing, ref missing);
            }
            else
            {
                object replace = toFind;
                app.Selection.Find.Execute(ref replace, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
                app.Selection.Text = replaceWith;
            }

        }
        #endregion
        #region Comentarios
        /// <summary>
        /// Records a comment round on an assignment. For tipo "Asignado" it stores the assignee's
        /// comment and moves to EAS. Otherwise it stores the complainant's comment and rating: a
        /// rating containing "MALA" reopens the assignment with fresh dates, a five-day deadline
        /// and status "Asig", and any other rating closes it with "C". It then saves, mails both
        /// sides, resends assignment mails when reopened, and refreshes the session counter. An
        /// unknown folio returns false.
        /// </summary>
        public bool guardarComentarios(string tipo, string comentario, string noFolio, string calificacion)
        {
            try
            {
                tAsignacionesBQ asignacion = db.tAsignacionesBQ.FirstOrDefault(f => f.tBuzon_Quejas.No_Folio == noFolio);
                if (asignacion != null)
                {
                    if (tipo == "Asignado")
                    {
                        asignacion.Mensaje_Asignado = comentario;
                        asignacion.IdStatus = this.getIdEstatus("EAS");
                    }
                    else
                    {
                        asignacion.Mensaje_Solicitante = comentario;
                        asignacion.Calificacion = calificacion;

                        // A case-sensitive substring check, so "MUY MALA" reopens while "mala"
                        // closes the entry; a null rating throws and the catch returns false.
                        if (asignacion.Calificacion.Contains("MALA"))
                        {
                            asignacion.Fecha_Asignacion = DateTime.Now.Date;
                            asignacion.Fecha_Limite = DateTime.Now.Date.AddDays(5);
                            asignacion.IdStatus = this.getIdEstatus("Asig");
                        }
                        else
                        {
                            asignacion.IdStatus = this.getIdEstatus("C");
                        }
                    }
                    db.Entry(asignacion).State = System.Data.Entity.EntityState.Modified;
                    this.SaveChanges();
                    this.SendEmail(noFolio, tipo, asignacion);
                    this.SendEmailSolicitante(asignacion, tipo);
                    // A reopened entry also gets the assignment mails again, carrying the new
                    // deadline.
                    if (asignacion.tEstatusDocumento.Clave == "Asig")
                    {
                        this.SendEmail(asignacion.tBuzon_Quejas.No_Folio, asignacion);
                        this.SendEmailSolicitante(asignacion);
                    }
                    // Refreshes numBQSol for whoever is logged in now, which changes only for
                    // users of type "CC".
                    this.getCantSolicitudesBQ();
                    return true;
                }
                else return false;
            }
            catch(Exception e)
            {
                var error = e.Message;
                this.SendEmail(error);
                return false;
            }
        }
        #region PDF
        /// <summary>
        /// Stamps an entry onto page 1 of a PDF template with iTextSharp. The template is copied
        /// through a PdfStamper into a folder named after the folio, each field is written at fixed
        /// coordinates (PDF points from the bottom-left corner) in an embedded 9-point TrueType
        /// font, and the description goes into a one-column table 500 points wide so it wraps. The
        /// output file is read back and its folder deleted, and the bytes are returned for
        /// insertPDFBuzon.
        /// </summary>
        private static byte[] InsertDataToFormat(tBuzon_Quejas varBuzon)
        {
            string origen = HttpContext.Current.Server.MapPath(@"TempFiles\Buzon\FORMATO.pdf");
            // Server.MapPath resolves a relative path against the folder of the page serving the
            // request, so the template and font are found only when the call comes from a page in
            // the matching folder.
            string carpetaDestino = HttpContext.Current.Server.MapPath(@"TempFiles\Buzon\" + varBuzon.No_Folio);
            Directory.CreateDirectory(carpetaDestino);
            string destino = carpetaDestino + @"\" + varBuzon.No_Folio + ".pdf";
            PdfReader reader;

                using (Stream sourceStream = new FileStream(origen, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                using (Stream destinatioStream = new FileStream(destino, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                     reader = new PdfReader(sourceStream);
                    PdfStamper stamper = new PdfStamper(reader, destinatioStream);
                    PdfContentByte content = stamper.GetOverContent(1);
                    string fontPath = HttpContext.Current.Server.MapPath(@"TempFiles\Buzon\ariblk.ttf");
                    // IDENTITY_H with EMBEDDED embeds the font in the output, so accented text
                    // renders the same in any viewer.
                    iTextSharp.text.pdf.BaseFont bf = iTextSharp.text.pdf.BaseFont.CreateFont(fontPath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
                    content.SetColorFill(iTextSharp.text.BaseColor.Black);
                    content.SetFontAndSize(bf, 9);
                    content.BeginText();
                    content.ShowTextAligned(Element.ALIGN_LEFT, varBuzon.Fecha.ToShortDateString(), 100, 674, 0);
                    content.ShowTextAligned(Element.ALIGN_LEFT, varBuzon.No_Folio, 480, 674, 0);
                    content.ShowTextAligned(Element.ALIGN_LEFT, varBuzon.Nombre, 100, 620, 0);
                    content.ShowTextAligned(Element.ALIGN_LEFT, varBuzon.Email, 420, 620, 0);
                    content.ShowTextAligned(Element.ALIGN_LEFT, varBuzon.Telefono, 85, 601, 0);
                    content.ShowTextAligned(Element.ALIGN_LEFT, varBuzon.No_Control, 140, 579, 0);
                    content.ShowTextAligned(Element.ALIGN_LEFT, varBuzon.Carrera, 100, 562, 0);
                    content.ShowTextAligned(Element.ALIGN_LEFT, varBuzon.Semestre, 110, 540, 0);
                    content.ShowTextAligned(Element.ALIGN_LEFT, varBuzon.Grupo, 205, 540, 0);
                    content.ShowTextAligned(Element.ALIGN_LEFT, varBuzon.Turno, 270, 540, 0);
                    content.ShowTextAligned(Element.ALIGN_LEFT, varBuzon.Aula, 373, 540, 0);
                    content.ShowTextAligned(Element.ALIGN_LEFT, varBuzon.No_Folio, 480, 498, 0);

                    PdfPTable table = new PdfPTable(1);
                    table.SetTotalWidth(new float[] { 500 });
                    Phrase header = new Phrase();
                    header.Hyphenation = new HyphenationAuto("ru", "RU", 2, 2);
                    header.Add(new Chunk(varBuzon.Descripcion, new Font(bf, 9)));
                    PdfPCell cell = new PdfPCell(header);
                    cell.Border = 0;
                    table.AddCell(cell);
                    // WriteSelectedRows draws rows 0 to 9 with the table's top-left corner at (60,
                    // 460); the table has a single row, and it needs the total width set above
                    // before it can be drawn.
                    table.WriteSelectedRows(0, 10, 60, 460, content);
                    content.ShowTextAligned(Element.ALIGN_LEFT, varBuzon.Fecha.ToShortDateString(), 100, 135, 0); //ultima fecha
                    content.EndText();
                    // Closing the stamper writes the finished PDF to the destination stream, which
                    // must happen before the using blocks dispose the streams.
                    stamper.Close();
                }
            }


            // The file is read only after the streams are disposed, so the bytes are the complete
            // stamped PDF; the per-folio folder is then removed recursively.
            Byte[] bytes = System.IO.File.ReadAllBytes(destino);
            Directory.Delete(carpetaDestino, true);
            return bytes;
        }
        public void testPDFCreation()
        {
            string origen = HttpContext.Current.Server.MapPath(@"TempFiles\LMDI\LMDI.pdf");
            string carpetaDestino = HttpContext.Current.Server.MapPath(@"TempFiles\LMDI");
            Directory.CreateDirectory(carpetaDestino);
            string destino = carpetaDestino + @"\LDMI5.pdf";
            PdfReader reader;

            using (Stream sourceStream = new FileStream(origen, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (Stream destinatioStream = new FileStream(destino, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    reader = new PdfReader(sourceStream);
                    PdfStamper stamper = new PdfStamper(reader, destinatioStream);
                    PdfContentByte content = stamper.GetOverContent(1);
                    string fontPath = HttpContext.Current.Server.MapPath(@"TempFiles\Buzon\ariblk.ttf");
                    iTextSharp.text.pdf.BaseFont bf = iTextSharp.text.pdf.BaseFont.CreateFont(fontPath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
                    content.SetColorFill(iTextSharp.text.BaseColor.Black);
                    content.SetFontAndSize(bf, 9);
                    content.BeginText();

                    PdfPTable table = new PdfPTable(3);
                    table.SetTotalWidth(new float[] { 500 });
                    Phrase header = new Phrase();
                    header.Hyphenation = new HyphenationAuto("ru", "RU", 2, 2);
                    table.AddCell("Row 1, Col 1");
                    table.AddCell("Row 1, Col 2");
                    table.AddCell("Row 1, Col 3");
                    table.AddCell("Row 2, Col 1");
                    table.AddCell("Row 2, Col 2");
                    table.AddCell("Row 2, Col 3");
                    table.AddCell("Row 3, Col 1");
                    table.AddCell("Row 3, Col 2");
                    table.AddCell("Row 3, Col 3");
                    content.EndText();
                    stamper.Close();
                }
            }


            Byte[] bytes = System.IO.File.ReadAllBytes(destino);
        }
        #endregion
        #region Archivo Soporte

        /// <summary>
        /// The file at index postedNativo is taken as the native document: it is removed from the
        /// list, so the caller's list changes, and its bytes, MIME type and extension overwrite the
        /// request's Documento, replacing what crearSolicitud read from the main upload, while
        /// Documento_PDF keeps that upload. Each remaining file becomes a supporting-file row with
        /// its original name and MIME type, saved one at a time. An index outside the list throws.
        /// </summary>
        public void guardarArchivosSoporte(tSolicitudes varSolicitud, IList<HttpPostedFile> archivos, int postedNativo)
        {
            var rNativo = archivos[postedNativo];
            archivos.Remove(rNativo);
            Stream fs = rNativo.InputStream;
            var extension = rNativo.FileName.Split('.');
            BinaryReader br = new BinaryReader(fs);
            Byte[] bytes = br.ReadBytes((Int32)fs.Length);
            varSolicitud.Documento = bytes;
            varSolicitud.Mime_Documento = rNativo.ContentType;
            varSolicitud.Extension_Documento = extension[(extension.Length) - 1];
            db.Entry(varSolicitud).State = System.Data.Entity.EntityState.Modified;
            this.SaveChanges();
            foreach (HttpPostedFile post in archivos)
            {
                int idSolicitud = varSolicitud.IdSolicitud;
                tArchivos_Soporte archivoSoporte = db.tArchivos_Soporte.Create();
                archivoSoporte.Id_Solicitud = idSolicitud;
                fs = post.InputStream;
                br = new BinaryReader(fs);
                bytes = br.ReadBytes((Int32)fs.Length);
                archivoSoporte.Archivo_Soporte = bytes;
                archivoSoporte.Nombre_Soporte = post.FileName;
                archivoSoporte.Mime_Soporte = post.ContentType;
                db.tArchivos_Soporte.Add(archivoSoporte);
                this.SaveChanges();
            }
        }

        /// <summary>
        /// Sends a supporting file as a download with its stored name and MIME type; an unknown id
        /// throws, and Response.End ends the request.
        /// </summary>
        public void descargarSoporte(int idArchivo)
        {
            var archivoSoporte = db.tArchivos_Soporte.Find(idArchivo);
            string nombreAdjunto = archivoSoporte.Nombre_Soporte;
            string mimeType = archivoSoporte.Mime_Soporte;
            byte[] bytes = archivoSoporte.Archivo_Soporte;
            HttpContext.Current.Response.AddHeader("Content-type", mimeType);
            HttpContext.Current.Response.AddHeader("Content-Disposition", "attachment; filename=" + nombreAdjunto);
            HttpContext.Current.Response.BinaryWrite(bytes);
            HttpContext.Current.Response.Flush();
            HttpContext.Current.Response.End();
        }

        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region Administracion de Tipos
        /// <summary>
        /// Binds both drop-downs to the same list, with the description as text and the id as
        /// value. That list leaves out the type that guardarRecordatorioRechazo uses for rejection
        /// reminders, so users cannot pick it.
        /// </summary>
        public void fillDropsTiposRecordatorios(DropDownList ddlTipoBusqueda, DropDownList ddlTipoRecordatorio)
        {
            ddlTipoBusqueda.DataSource = ddlTipoRecordatorio.DataSource = this.listaTiposRecordatorios();
            ddlTipoBusqueda.DataTextField = ddlTipoRecordatorio.DataTextField = "Descripcion";
            ddlTipoBusqueda.DataValueField = ddlTipoRecordatorio.DataValueField = "IdTipoRecordatorio";
            ddlTipoBusqueda.DataBind();
            ddlTipoRecordatorio.DataBind();
        }

        private List<tTiposRecordatorios> listaTiposRecordatorios()
        {
            List<tTiposRecordatorios> tipos = db.tTiposRecordatorios.ToList();
            tipos = tipos.Where(w => w.Descripcion != "Seguimiento de Buzon de Quejas").ToList();
            return tipos;
        }
        /// <summary>
        /// Returns three strings, with only slot 0 (id) and slot 1 (description) filled; slot 2
        /// stays null. An unknown id throws.
        /// </summary>
        public string[] infoTipo(int idPagina)
        {
            tTiposRecordatorios varTipo = db.tTiposRecordatorios.Find(idPagina);
            string[] tipo = new string[3];
            for (int i = 0; i < tipo.Length; i++)
            {
                tipo[0] = varTipo.IdTipoRecordatorio.ToString();
                tipo[1] = varTipo.Descripcion;
            }
            return tipo;
        }
        /// <summary>
        /// Same insert-or-update pattern as guardarPagina: 0 inserts a new type, any other id
        /// updates the found one. Errors are mailed and return false.
        /// </summary>
        public bool guardarTipo(int idTipo, string descripcionTipoRecordatorio)
        {
            try
            {
                tTiposRecordatorios varTipo = idTipo != 0 ? db.tTiposRecordatorios.Find(idTipo) : db.tTiposRecordatorios.Create();

                varTipo.Descripcion = descripcionTipoRecordatorio;

                if (idTipo != 0)
                {
                    db.Entry(varTipo).State = System.Data.Entity.EntityState.Modified;
                }
                else
                {
                    db.tTiposRecordatorios.Add(varTipo);
                }

                this.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                SendEmail(e.Message);
                return false;
            }
        }
        #endregion

        #region Administracion de Recordatorios

        /// <summary>
        /// Returns seven strings: subject, frequency, "si" or "no" for a non-empty attachment,
        /// message, recipient ids joined by commas, type id and recurrence day. Example: recipients
        /// 3 and 8 give "3,8". An unknown id returns seven nulls.
        /// </summary>
        public string[] datosRecordatorio(int idRecordatorio)
        {
            tRecordatorios recordatorio = db.tRecordatorios.Find(idRecordatorio);
            string[] infoRec = new string[7];
            if (recordatorio != null)
            {
                infoRec[0] = recordatorio.Asunto;
                infoRec[1] = recordatorio.Frecuencia;
                infoRec[2] = recordatorio.Adjunto != null ?
                    (recordatorio.Adjunto.Length > 0 ? "si" : "no") : "no";
                infoRec[3] = recordatorio.Mensaje;
                var destinatarios = db.tDestinatariosRecordatorios.Where(w => w.IdRecordatorio == idRecordatorio).Select(s => s.IdUsuario).ToList();
                if (destinatarios.Count > 0)
                {
                    foreach (int a in destinatarios)
                    {
                        infoRec[4] += a + ",";
                    }
                    // The count check guarantees at least one "id," was appended, so there is
                    // always a trailing comma to strip.
                    infoRec[4] = infoRec[4].Remove(infoRec[4].Length - 1);
                }
                else
                {
                    infoRec[4] = "";
                }
                infoRec[5] = recordatorio.IdTipoRecordatorio.ToString();
                infoRec[6] = recordatorio.DiaRecurrencia;
            }
            return infoRec;
        }

        /// <summary>
        /// Inserts or updates a reminder, owned by the session user and always set active again on
        /// save. The attachment changes only when the upload has content. Recipients are replaced
        /// by the comma-separated user ids in usuarios. An empty usuarios string makes
        /// Convert.ToInt32 throw on its single empty piece after the reminder is saved and its old
        /// recipients deleted; the catch then returns false.
        /// </summary>
        public bool guardarRecordatorio(int idRecordatorio, string asunto, string frecuencia, HttpPostedFile adjunto, string mensaje, string usuarios, int idTipoRecordatorio, string diaRecurrencia)
        {
            try
            {
                tRecordatorios varRecordatorio = idRecordatorio != 0 ? db.tRecordatorios.Find(idRecordatorio) : db.tRecordatorios.Create();
                varRecordatorio.IdUsuario = (int)HttpContext.Current.Session["IdUsuario"];
                varRecordatorio.Asunto = asunto;
                varRecordatorio.Frecuencia = frecuencia;
                varRecordatorio.Mensaje = mensaje;
                varRecordatorio.Activa = true;
                varRecordatorio.IdTipoRecordatorio = idTipoRecordatorio;
                // Every frequency other than "Diario" keeps the given day, "Quincenal" included;
                // "Diario" stores null.
                varRecordatorio.DiaRecurrencia = (frecuencia != "Diario" || frecuencia == "Quincenal") ? diaRecurrencia : null;

                if (adjunto.ContentLength > 0)
                {
                    Stream fs = adjunto.InputStream;
                    BinaryReader br = new BinaryReader(fs);
                    Byte[] bytes = br.ReadBytes((Int32)fs.Length);
                    varRecordatorio.Adjunto = bytes;
                    varRecordatorio.NombreAdjunto = adjunto.FileName;
                    varRecordatorio.MimeAdjunto = adjunto.ContentType;
                }

                if (idRecordatorio != 0)
                    db.Entry(varRecordatorio).State = System.Data.Entity.EntityState.Modified;
                else
                    db.tRecordatorios.Add(varRecordatorio);

                this.SaveChanges();
                // For a new reminder the id is read back as the highest IdRecordatorio right after
                // the save above.
                this.guardarDestinatariosRecordatorios((idRecordatorio == 0 ? ultimoRecordatorio() : idRecordatorio), usuarios);
                return true;
            }
            catch (Exception e)
            {
                SendEmail(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Replaces a reminder's recipients: existing rows are deleted and saved first, then one
        /// row per comma-separated id is added and saved. Example: "3,8" gives two rows; a repeated
        /// id gives repeated rows.
        /// </summary>
        private void guardarDestinatariosRecordatorios(int idRecordatorio, string usuarios)
        {
            this.eliminarDestinatariosRecordatorios(idRecordatorio);
            string[] uTXT = usuarios.Split(',');
            for (int i = 0; i < uTXT.Length; i++)
            {
                tDestinatariosRecordatorios destinatario = db.tDestinatariosRecordatorios.Create();
                destinatario.IdRecordatorio = idRecordatorio;
                destinatario.IdUsuario = Convert.ToInt32(uTXT[i]);
                db.tDestinatariosRecordatorios.Add(destinatario);
            }
            this.SaveChanges();
        }
        /// <summary>
        /// Loads the recipient row ids, finds and removes each row, then saves once; with no rows
        /// the save commits whatever else is pending on the context.
        /// </summary>
        private void eliminarDestinatariosRecordatorios(int idRecordatorio)
        {
            var destinatarios = db.tDestinatariosRecordatorios.Where(w => w.IdRecordatorio == idRecordatorio).Select(s => s.IdDestinatario).ToList();
            if (destinatarios.Count > 0)
            {
                foreach (int d in destinatarios)
                {
                    tDestinatariosRecordatorios row = db.tDestinatariosRecordatorios.Find(d);
                    db.tDestinatariosRecordatorios.Remove(row);
                }
            }
            this.SaveChanges();
        }


        /// <summary>
        /// Highest reminder id, used as the id of the reminder just inserted.
        /// </summary>
        private int ultimoRecordatorio()
        {
            return db.tRecordatorios.Max(m => m.IdRecordatorio);
        }

        /// <summary>
        /// Flips the Activa flag; an unknown id throws because Find returns null.
        /// </summary>
        public void ActivarDesactivar(int idRecordatorio)
        {
            tRecordatorios row = db.tRecordatorios.Find(idRecordatorio);
            row.Activa = !row.Activa;
            db.Entry(row).State = System.Data.Entity.EntityState.Modified;
            this.SaveChanges();
        }

        /// <summary>
        /// Deletes the reminder row itself; an unknown id makes Remove receive null and throw.
        /// </summary>
        public void eliminarRecordatorio(int idRecordatorio)
        {
            tRecordatorios row = db.tRecordatorios.Find(idRecordatorio);
            db.tRecordatorios.Remove(row);
            this.SaveChanges();
        }

        /// <summary>
        /// Sends the reminder's attachment as a download with its stored name and MIME type;
        /// Response.End ends the request.
        /// </summary>
        public void descargarAdjunto(int idRecordatorio)
        {
            tRecordatorios row = db.tRecordatorios.Find(idRecordatorio);
            string nombreAdjunto = row.NombreAdjunto;
            string mimeType = row.MimeAdjunto;
            byte[] bytes = row.Adjunto;
            HttpContext.Current.Response.AddHeader("Content-type", mimeType);
            HttpContext.Current.Response.AddHeader("Content-Disposition", "attachment; filename=" + nombreAdjunto);
            HttpContext.Current.Response.BinaryWrite(bytes);
            HttpContext.Current.Response.Flush();
            HttpContext.Current.Response.End();
        }

        public void descargarFormato(int idSolicitud)
        {
            int idDoc = db.tSolicitudes.Find(idSolicitud).IdDocumento;
            var doc = db.tDocumentos.Find(idDoc);
        }

        public void descargarNativo(int idSolicitud)
        {
            var rSolicitud = db.tSolicitudes.Find(idSolicitud);
            string nombreAdjunto = rSolicitud.tDocumentos.NombreDocumento;
            string mimeType = rSolicitud.Mime_Documento;
            byte[] bytes = rSolicitud.Documento;
            HttpContext.Current.Response.AddHeader("Content-type", mimeType);
            HttpContext.Current.Response.AddHeader("Content-Disposition", "attachment; filename=" + nombreAdjunto + "." + rSolicitud.Extension_Documento);
            HttpContext.Current.Response.BinaryWrite(bytes);
            HttpContext.Current.Response.Flush();
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// Clears only the attachment bytes; the stored name and MIME type stay, and
        /// datosRecordatorio then reports "no".
        /// </summary>
        public void eliminarAdjunto(int idRecordatorio)
        {
            tRecordatorios row = db.tRecordatorios.Find(idRecordatorio);
            row.Adjunto = null;
            db.Entry(row).State = System.Data.Entity.EntityState.Modified;
            this.SaveChanges();
        }
        #endregion

        /// <summary>
        /// Public so pages can commit pending changes on the shared context; every write in this
        /// class goes through this one call.
        /// </summary>
        public void SaveChanges()
        {
            db.SaveChanges();
        }
    }
}
