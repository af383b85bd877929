/*
 * Status row keyed by IdEstatusDoc, referenced by tSolicitudes.IdEstatus and
 * tAsignacionesBQ.IdStatus.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tEstatusDocumento
    {
        public int IdEstatusDoc { get; set; }
        public string Clave { get; set; }
        public string DescripcionEstatus { get; set; }
    }
}
