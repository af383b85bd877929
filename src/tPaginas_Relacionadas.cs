/*
 * Row pairing a name with a link text and a user id; IdUsuario has no mapped relationship.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tPaginas_Relacionadas
    {
        public int IdPagina { get; set; }
        public string NombrePagina { get; set; }
        public string Hipervinculo { get; set; }
        public int IdUsuario { get; set; }
    }
}
