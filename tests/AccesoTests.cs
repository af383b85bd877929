/*
 * Drives the login page through Sitio and checks three things: a valid login yields a session that
 * can open RegistrarDocumento.aspx, a wrong password leaves no session so that page sends the user
 * back to Default.aspx, and the mailbox menu links its three pages.
 */
using Xunit;

namespace SistemaCtrlDoctos.Tests
{
    public class AccesoTests
    {
        [Fact]
        public void UnUsuarioEntraYAbreLasPaginasConSesion()
        {
            var sitio = new Sitio().Entrar("controlador", "Controlador2026");
            Assert.Contains("href=\"RegistrarDocumento.aspx\"", sitio.Pagina);
            sitio.Abrir("RegistrarDocumento.aspx");
            // Url is the path of the last request, so when the site redirects, this reads the
            // target page instead of the one asked for.
            Assert.Equal("/RegistrarDocumento.aspx", sitio.Url);
        }

        [Fact]
        public void UnaContrasenaEquivocadaNoDaSesion()
        {
            var sitio = new Sitio().Entrar("controlador", "Controlador");
            Assert.Equal("Usuario o contraseña incorrectos.", sitio.Alerta);
            sitio.Abrir("RegistrarDocumento.aspx");
            Assert.Equal("/Default.aspx", sitio.Url);
        }

        [Fact]
        public void ElMenuDelBuzonLlevaASusPaginas()
        {
            var sitio = new Sitio();
            sitio.Abrir("MenuBuzon.aspx");
            foreach (var pagina in new[] { "BuzonQuejas.aspx", "WebForm1.aspx", "AdministrarBuzon.aspx" })
                Assert.Contains("href=\"" + pagina + "\"", sitio.Pagina);
        }
    }
}
