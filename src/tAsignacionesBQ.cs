/*
 * Entity row linking one complaint-box request to an assigned user, with its dates, messages,
 * status and rating.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tAsignacionesBQ
    {
        public int Id_Asignacion { get; set; }
        public int Id_UsuarioAsignado { get; set; }
        public int Id_SolicitudBuzon { get; set; }
        public System.DateTime Fecha_Asignacion { get; set; }
        public System.DateTime Fecha_Limite { get; set; }
        public string Mensaje { get; set; }
        public int IdStatus { get; set; }
        public string Calificacion { get; set; }
        public string Mensaje_Solicitante { get; set; }
        public string Mensaje_Asignado { get; set; }
    
        /// <summary>
        /// Being virtual lets Entity Framework load the related rows on first access when lazy
        /// loading is enabled.
        /// </summary>
        public virtual tBuzon_Quejas tBuzon_Quejas { get; set; }
        public virtual tUsuarios tUsuarios { get; set; }
        public virtual tEstatusDocumento tEstatusDocumento { get; set; }
    }
}
