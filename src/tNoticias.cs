/*
 * Row keyed by IdNoticia with title, text, image bytes and date; IdUsuario is a required link to a
 * tUsuarios row, loaded through the tUsuarios property.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tNoticias
    {
        public int IdNoticia { get; set; }
        public string Titulo { get; set; }
        public string Contenido { get; set; }
        public byte[] Imagen { get; set; }
        public int IdUsuario { get; set; }
        public System.DateTime FechaPublicacion { get; set; }
    
        public virtual tUsuarios tUsuarios { get; set; }
    }
}
