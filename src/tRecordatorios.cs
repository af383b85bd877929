/*
 * Reminder row keyed by IdRecordatorio, with subject, frequency, message, an on/off flag and an
 * optional attachment with its name and MIME type. IdSolicitud is nullable and mapped as an
 * optional link to tSolicitudes; IdUsuario and IdTipoRecordatorio are plain columns.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tRecordatorios
    {
        public int IdRecordatorio { get; set; }
        public int IdUsuario { get; set; }
        public string Asunto { get; set; }
        public string Frecuencia { get; set; }
        public string Mensaje { get; set; }
        public bool Activa { get; set; }
        public int IdTipoRecordatorio { get; set; }
        public string DiaRecurrencia { get; set; }
        public byte[] Adjunto { get; set; }
        public string NombreAdjunto { get; set; }
        public string MimeAdjunto { get; set; }
        public Nullable<int> IdSolicitud { get; set; }
        public Nullable<System.DateTime> Limite_Rechazo { get; set; }
    
        public virtual tSolicitudes tSolicitudes { get; set; }
    }
}
