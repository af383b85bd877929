/*
 * Request row keyed by IdSolicitud, holding file bytes in Documento and Documento_PDF along with a
 * MIME type and an extension. IdDocumento, IdEstatus and IdUsuario are required links behind the
 * three virtual navigation properties, which EF can load lazily.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tSolicitudes
    {
        public int IdSolicitud { get; set; }
        public int IdDocumento { get; set; }
        public byte[] Documento { get; set; }
        public byte[] Documento_PDF { get; set; }
        public string Mime_Documento { get; set; }
        public string Extension_Documento { get; set; }
        public int IdEstatus { get; set; }
        public int NoRevision { get; set; }
        public int IdUsuario { get; set; }
        public System.DateTime FechaSolicitud { get; set; }
    
        public virtual tDocumentos tDocumentos { get; set; }
        public virtual tEstatusDocumento tEstatusDocumento { get; set; }
        public virtual tUsuarios tUsuarios { get; set; }
    }
}
