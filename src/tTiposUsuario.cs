/*
 * User type keyed by IdTipoUsuario; every tUsuarios row must reference one.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tTiposUsuario
    {
        public int IdTipoUsuario { get; set; }
        public string DescripcionTipoUsuario { get; set; }
        public string Clave { get; set; }
    }
}
