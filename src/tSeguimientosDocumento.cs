/*
 * Follow-up row keyed by IdSeguimiento; IdSolicitud and IdUsuario are required links, while
 * IdEstatusDoc is a plain column with no mapped relationship to tEstatusDocumento.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tSeguimientosDocumento
    {
        public int IdSeguimiento { get; set; }
        public int IdSolicitud { get; set; }
        public int IdUsuario { get; set; }
        public int IdEstatusDoc { get; set; }
        public System.DateTime FechaModificacion { get; set; }
        public string Comentarios { get; set; }
    
        public virtual tSolicitudes tSolicitudes { get; set; }
        public virtual tUsuarios tUsuarios { get; set; }
    }
}
