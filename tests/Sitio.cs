/*
 * Acts as a minimal browser for the site running on local port 8080, and also sets up in-process
 * calls to ClsTransacciones. Each Sitio has its own cookie container, so separate instances are
 * separate sessions. Every response passes through Leer, which keeps it, and the next post takes
 * its hidden fields from that page and posts back to its Url, so a page must be loaded before
 * Enviar, Valor or Alerta. Parallel tests are turned off because they share the database, the
 * static configuration and the HttpContext.Current that Sesion sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.SessionState;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SistemaCtrlDoctos.Tests
{
    // Un navegador minimo contra el sitio en marcha: guarda la cookie de sesion y devuelve
    // cada formulario con sus campos ocultos, como lo haria el navegador.
    public class Sitio
    {
        readonly HttpClient cliente = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:8080/") };
        public HttpResponseMessage Respuesta;
        public string Pagina;

        public string Url { get { return Respuesta.RequestMessage.RequestUri.AbsolutePath; } }

        /// <summary>
        /// Returns the text of the first alert('...') in the page, or an empty string when there is
        /// none. A message containing an apostrophe is cut at it.
        /// </summary>
        public string Alerta { get { return Regex.Match(Pagina, @"alert\('([^']*)'\)").Groups[1].Value; } }

        public Sitio Entrar(string usuario, string password)
        {
            Abrir("Default.aspx");
            Enviar("txtUsuario", usuario, "txtPassword", password, "btnEntrar", "Entrar");
            return this;
        }

        public string Abrir(string pagina)
        {
            // Result blocks until the response arrives, so every call is synchronous.
            return Leer(cliente.GetAsync(pagina).Result);
        }

        public string Enviar(params string[] campos)
        {
            // Posting to the current path makes the form post back to the page it came from.
            return Leer(cliente.PostAsync(Url, new FormUrlEncodedContent(Campos(campos))).Result);
        }

        // archivos: ternas de campo, nombre del archivo y contenido
        public string EnviarArchivos(string[] campos, params string[] archivos)
        {
            var contenido = new MultipartFormDataContent();
            foreach (var campo in Campos(campos))
                contenido.Add(new StringContent(campo.Value), campo.Key);
            for (int i = 0; i < archivos.Length; i += 3)
                contenido.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(archivos[i + 2])), archivos[i], archivos[i + 1]);
            return Leer(cliente.PostAsync(Url, contenido).Result);
        }

        // metodo de pagina: POST JSON a Pagina.aspx/Metodo, la respuesta viene en "d"
        public object Metodo(string pagina, string metodo, object argumentos)
        {
            var json = new JavaScriptSerializer();
            var respuesta = cliente.PostAsync(pagina + "/" + metodo, new StringContent(json.Serialize(argumentos), Encoding.UTF8, "application/json")).Result;
            var d = json.Deserialize<Dictionary<string, object>>(respuesta.Content.ReadAsStringAsync().Result)["d"];
            // The serializer returns arrays as ArrayList. Turning one into object[] lets
            // Assert.Equal compare it element by element with an expected array.
            return d is ArrayList ? ((ArrayList)d).ToArray() : d;
        }

        public string Valor(string id)
        {
            // Matches an input or span with that exact id. An input yields its value attribute and
            // a span its text up to the next tag, HTML-decoded.
            var control = Regex.Match(Pagina, "<(input|span)[^>]*id=\"" + id + "\"[^>]*>([^<]*)");
            var valor = Regex.Match(control.Value, "value=\"([^\"]*)\"");
            return WebUtility.HtmlDecode(valor.Success ? valor.Groups[1].Value : control.Groups[2].Value);
        }

        Dictionary<string, string> Campos(string[] campos)
        {
            // Only hidden inputs written as type, then name, then value are matched. ToDictionary
            // throws if two of them share a name.
            var valores = Regex.Matches(Pagina, "<input type=\"hidden\"[^>]*?name=\"([^\"]+)\"[^>]*?value=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            for (int i = 0; i < campos.Length; i += 2)
                valores[campos[i]] = campos[i + 1];
            return valores;
        }

        string Leer(HttpResponseMessage respuesta)
        {
            Respuesta = respuesta;
            return Pagina = respuesta.Content.ReadAsStringAsync().Result;
        }

        public static int Id(string usuario)
        {
            // First throws when no user has that name.
            return new Control_DocumentosEntities().tUsuarios.First(f => f.NombreUsuario == usuario).IdUsuario;
        }

        // Mono cambia la configuracion por la del sitio web en cuanto se crea un HttpContext, y fuera de un
        // sitio esa no encuentra la aplicacion: se vuelve a la del ejecutable, que es Web.config (AppConfig).
        static readonly FieldInfo sistemaDeConfiguracion = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// Reading ConnectionStrings makes the executable's configuration load, so the private
        /// field holds it when captured, once, before any HttpContext exists.
        /// </summary>
        static readonly object configuracionDelEjecutable = ConfigurationManager.ConnectionStrings != null ? sistemaDeConfiguracion.GetValue(null) : null;

        // una peticion hecha aqui mismo, con sesion, para llamar a ClsTransacciones sin pagina
        public static void Sesion(object idUsuario)
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            var contexto = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            // The captured configuration is put back right after the context is built, as the
            // comment above the field explains.
            sistemaDeConfiguracion.SetValue(null, configuracionDelEjecutable);
            // The session has id "prueba", a 20-minute timeout, is new, uses cookies, is
            // in-process and is not read-only, so ClsTransacciones can write to it.
            SessionStateUtility.AddHttpSessionStateToContext(contexto, new HttpSessionStateContainer("prueba", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            contexto.Session["IdUsuario"] = idUsuario;
            // HttpContext.Current is static and is replaced on every call, which is one reason
            // tests must not run in parallel.
            HttpContext.Current = contexto;
        }
    }
}
