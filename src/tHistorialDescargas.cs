/*
 * Records one download by user and request at FechaDescarga; both ids are plain columns with no
 * mapped link.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tHistorialDescargas
    {
        public int IdHistorial { get; set; }
        public int IdUsuario { get; set; }
        public int IdSolicitud { get; set; }
        public System.DateTime FechaDescarga { get; set; }
    }
}
