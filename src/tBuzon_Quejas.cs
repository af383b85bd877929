/*
 * Entity for one form submission, keyed by Id_Solicitud; No_Folio is a separate text field, not
 * the key. The context maps tAsignacionesBQ rows to it through Id_SolicitudBuzon, with no
 * navigation back from this class.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tBuzon_Quejas
    {
        public int Id_Solicitud { get; set; }
        public string No_Folio { get; set; }
        public System.DateTime Fecha { get; set; }
        public string Nombre { get; set; }
        public string Email { get; set; }
        public string Telefono { get; set; }
        public string No_Control { get; set; }
        public string Carrera { get; set; }
        public string Semestre { get; set; }
        public string Grupo { get; set; }
        public string Turno { get; set; }
        public string Aula { get; set; }
        public string Descripcion { get; set; }
        public byte[] Archivo { get; set; }
    }
}
