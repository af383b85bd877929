/*
 * Pairs a reminder with a user by id; the context maps no link for either column.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tDestinatariosRecordatorios
    {
        public int IdDestinatario { get; set; }
        public int IdRecordatorio { get; set; }
        public int IdUsuario { get; set; }
    }
}
