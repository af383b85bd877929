/*
 * Category row keyed by IdCategoria; every tDocumentos row must point at one.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tCategoriasDocumentos
    {
        public int IdCategoria { get; set; }
        public string NombreCategoria { get; set; }
    }
}
