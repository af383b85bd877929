/*
 * User row keyed by IdUsuario. IdTipoUsuario is a required link to tTiposUsuario, and Id_Jefe is
 * an optional link to another tUsuarios row, loaded through tUsuarios2. IdProceso is nullable but
 * linked to nothing.
 */
namespace SistemaCtrlDoctos
{
    using System;
    
    public partial class tUsuarios
    {
        public int IdUsuario { get; set; }
        public string NombreCompleto { get; set; }
        public string NombreUsuario { get; set; }
        public string Password { get; set; }
        public int IdTipoUsuario { get; set; }
        public string Email { get; set; }
        public Nullable<int> IdProceso { get; set; }
        public Nullable<int> Id_Jefe { get; set; }
        public bool Eliminado { get; set; }
    
        public virtual tTiposUsuario tTiposUsuario { get; set; }
        public virtual tUsuarios tUsuarios2 { get; set; }
    }
}
