/*
 * Support file row with bytes, name and MIME type; Id_Solicitud is a plain column with no mapped
 * link.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tArchivos_Soporte
    {
        public int Id_Archivo { get; set; }
        public int Id_Solicitud { get; set; }
        public byte[] Archivo_Soporte { get; set; }
        public string Nombre_Soporte { get; set; }
        public string Mime_Soporte { get; set; }
    }
}
