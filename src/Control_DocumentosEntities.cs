/*
 * Entity Framework 6 context that reads its connection string by name from config and exposes one
 * DbSet per table class. EF calls OnModelCreating when it first builds the model. That method sets
 * the schema, the table naming, every entity's key and the foreign-key links between users,
 * documents, requests, follow-ups, reminders and assignments. Every link uses WithMany() with no
 * collection, so navigation runs only from the row holding the foreign key to the row it points
 * at.
 */
namespace SistemaCtrlDoctos
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration.Conventions;
    
    public partial class Control_DocumentosEntities : DbContext
    {
        /// <summary>
        /// With the "name=" form, EF takes the connection string of that name from the application
        /// config and throws if it is missing, rather than treating the text as a database name.
        /// </summary>
        public Control_DocumentosEntities()
            : base("name=Control_DocumentosEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema("dbo");
            // Without this, EF would derive table names by pluralizing class names; with it
            // removed, each class maps to a table named exactly like the class.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            // None of the key names here is Id or the class name plus Id, so EF's key convention
            // finds nothing and the model would fail to build without these HasKey calls.
            modelBuilder.Entity<tTiposUsuario>().HasKey(k => k.IdTipoUsuario);
            modelBuilder.Entity<tCategoriasDocumentos>().HasKey(k => k.IdCategoria);
            modelBuilder.Entity<tEstatusDocumento>().HasKey(k => k.IdEstatusDoc);
            modelBuilder.Entity<tPaginas_Relacionadas>().HasKey(k => k.IdPagina);
            modelBuilder.Entity<tArchivos_Soporte>().HasKey(k => k.Id_Archivo);
            modelBuilder.Entity<tTiposRecordatorios>().HasKey(k => k.IdTipoRecordatorio);
            modelBuilder.Entity<tDestinatariosRecordatorios>().HasKey(k => k.IdDestinatario);
            modelBuilder.Entity<tHistorialDescargas>().HasKey(k => k.IdHistorial);
            modelBuilder.Entity<tBuzon_Quejas>().HasKey(k => k.Id_Solicitud);

            modelBuilder.Entity<tUsuarios>().HasKey(k => k.IdUsuario);
            modelBuilder.Entity<tUsuarios>().HasRequired(r => r.tTiposUsuario).WithMany().HasForeignKey(f => f.IdTipoUsuario);
            // Self-reference: Id_Jefe points at another tUsuarios row, and HasOptional fits its
            // nullable int, so a null Id_Jefe is allowed.
            modelBuilder.Entity<tUsuarios>().HasOptional(r => r.tUsuarios2).WithMany().HasForeignKey(f => f.Id_Jefe);

            modelBuilder.Entity<tNoticias>().HasKey(k => k.IdNoticia);
            modelBuilder.Entity<tNoticias>().HasRequired(r => r.tUsuarios).WithMany().HasForeignKey(f => f.IdUsuario);

            modelBuilder.Entity<tDocumentos>().HasKey(k => k.IdDocumento);
            modelBuilder.Entity<tDocumentos>().HasRequired(r => r.tCategoriasDocumentos).WithMany().HasForeignKey(f => f.IdCategoria);

            modelBuilder.Entity<tSolicitudes>().HasKey(k => k.IdSolicitud);
            modelBuilder.Entity<tSolicitudes>().HasRequired(r => r.tDocumentos).WithMany().HasForeignKey(f => f.IdDocumento);
            modelBuilder.Entity<tSolicitudes>().HasRequired(r => r.tEstatusDocumento).WithMany().HasForeignKey(f => f.IdEstatus);
            modelBuilder.Entity<tSolicitudes>().HasRequired(r => r.tUsuarios).WithMany().HasForeignKey(f => f.IdUsuario);

            modelBuilder.Entity<tSeguimientosDocumento>().HasKey(k => k.IdSeguimiento);
            modelBuilder.Entity<tSeguimientosDocumento>().HasRequired(r => r.tSolicitudes).WithMany().HasForeignKey(f => f.IdSolicitud);
            modelBuilder.Entity<tSeguimientosDocumento>().HasRequired(r => r.tUsuarios).WithMany().HasForeignKey(f => f.IdUsuario);

            modelBuilder.Entity<tRecordatorios>().HasKey(k => k.IdRecordatorio);
            // Optional, matching the nullable IdSolicitud, so a reminder may exist without a
            // tSolicitudes row.
            modelBuilder.Entity<tRecordatorios>().HasOptional(r => r.tSolicitudes).WithMany().HasForeignKey(f => f.IdSolicitud);

            modelBuilder.Entity<tAsignacionesBQ>().HasKey(k => k.Id_Asignacion);
            // These foreign keys are named unlike the keys they point at (Id_SolicitudBuzon,
            // Id_UsuarioAsignado, IdStatus), so they must be declared here; convention would not
            // pair them.
            modelBuilder.Entity<tAsignacionesBQ>().HasRequired(r => r.tBuzon_Quejas).WithMany().HasForeignKey(f => f.Id_SolicitudBuzon);
            modelBuilder.Entity<tAsignacionesBQ>().HasRequired(r => r.tUsuarios).WithMany().HasForeignKey(f => f.Id_UsuarioAsignado);
            modelBuilder.Entity<tAsignacionesBQ>().HasRequired(r => r.tEstatusDocumento).WithMany().HasForeignKey(f => f.IdStatus);
        }
    
        public virtual DbSet<tArchivos_Soporte> tArchivos_Soporte { get; set; }
        public virtual DbSet<tAsignacionesBQ> tAsignacionesBQ { get; set; }
        public virtual DbSet<tBuzon_Quejas> tBuzon_Quejas { get; set; }
        public virtual DbSet<tCategoriasDocumentos> tCategoriasDocumentos { get; set; }
        public virtual DbSet<tDestinatariosRecordatorios> tDestinatariosRecordatorios { get; set; }
        public virtual DbSet<tDocumentos> tDocumentos { get; set; }
        public virtual DbSet<tEstatusDocumento> tEstatusDocumento { get; set; }
        public virtual DbSet<tHistorialDescargas> tHistorialDescargas { get; set; }
        public virtual DbSet<tNoticias> tNoticias { get; set; }
        public virtual DbSet<tPaginas_Relacionadas> tPaginas_Relacionadas { get; set; }
        public virtual DbSet<tRecordatorios> tRecordatorios { get; set; }
        public virtual DbSet<tSeguimientosDocumento> tSeguimientosDocumento { get; set; }
        public virtual DbSet<tSolicitudes> tSolicitudes { get; set; }
        public virtual DbSet<tTiposRecordatorios> tTiposRecordatorios { get; set; }
        public virtual DbSet<tTiposUsuario> tTiposUsuario { get; set; }
        public virtual DbSet<tUsuarios> tUsuarios { get; set; }
    }
}
