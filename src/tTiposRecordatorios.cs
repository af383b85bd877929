/*
 * Reminder type keyed by IdTipoRecordatorio; the context maps no entity to it.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tTiposRecordatorios
    {
        public int IdTipoRecordatorio { get; set; }
        public string Descripcion { get; set; }
    }
}
