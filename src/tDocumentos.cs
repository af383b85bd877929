/*
 * Document row keyed by IdDocumento; IdCategoria is a required link to tCategoriasDocumentos, and
 * every tSolicitudes row refers to one document.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tDocumentos
    {
        public int IdDocumento { get; set; }
        public string CodigoDocumento { get; set; }
        public string NombreDocumento { get; set; }
        public int IdCategoria { get; set; }
        public bool Derogado { get; set; }
        public byte[] Formato { get; set; }
    
        public virtual tCategoriasDocumentos tCategoriasDocumentos { get; set; }
    }
}
