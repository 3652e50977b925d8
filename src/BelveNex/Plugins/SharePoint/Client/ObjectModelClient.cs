using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.SharePoint.Datasets;
using BelveNex.Plugins.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelveNex.Plugins.SharePoint.Client
{
    /// <summary>
    /// ISharePoint over HTTP and JSON on the paths of SharePoint's REST interface; every request is
    /// built from the ServerConstruct's authentication, timeout, certificate and proxy settings.
    /// </summary>
    public partial class ObjectModelClient : ISharePoint
    {
        protected readonly ServerConstruct server;
        private string formsCookie;

        public ObjectModelClient(ServerConstruct server)
        {
            this.server = server;
        }

        /// <summary>Sends a JSON body (if any) to a path of the site, such as "_api/web/lists", and returns the JSON answer.</summary>
        public JToken Request(string method, string path, object body = null)
        {
            var answer = Send(method, path, body == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)), "application/json");
            return answer.Length == 0 ? null : JToken.Parse(Encoding.UTF8.GetString(answer));
        }

        /// <summary>
        /// The one request helper. A failed call throws an exception whose message is the server's
        /// error text where it sent one, else the web error's own text.
        /// </summary>
        public byte[] Send(string method, string path, byte[] data, string contentType = "application/octet-stream")
        {
            var request = (HttpWebRequest)WebRequest.Create(server.SiteURL.TrimEnd('/') + "/" + path);
            request.Method = method;
            if (server.Timeout > 0)
                request.Timeout = server.Timeout * 1000;
            Authenticate(request);
            if (server.IgnoreServerCertificate)
                request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            if (!string.IsNullOrEmpty(server.Certificate))
                request.ClientCertificates.Add(new X509Certificate(server.Certificate));
            var proxy = server.Proxy ?? new ProxyConstruct();
            if (proxy.Type == ProxyType.None)
                request.Proxy = null;
            else if (proxy.Type == ProxyType.InternetExplorer)
                request.Proxy = WebRequest.GetSystemWebProxy();
            else if (proxy.Type == ProxyType.Custom)
                request.Proxy = new WebProxy(proxy.Server, proxy.Port)
                {
                    Credentials = string.IsNullOrEmpty(proxy.Username) ? null : new NetworkCredential(proxy.Username, proxy.Password)
                };
            try
            {
                if (data != null)
                {
                    request.ContentType = contentType;
                    request.ContentLength = data.Length;
                    using (var stream = request.GetRequestStream())
                        stream.Write(data, 0, data.Length);
                }
                else if (method != "GET")
                    request.ContentLength = 0;
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var buffer = new MemoryStream())
                {
                    stream.CopyTo(buffer);
                    return buffer.ToArray();
                }
            }
            catch (WebException e)
            {
                string text = null;
                if (e.Response != null)
                {
                    using (var reader = new StreamReader(e.Response.GetResponseStream()))
                    {
                        try
                        {
                            text = (string)JObject.Parse(reader.ReadToEnd()).SelectToken("error.message.value");
                        }
                        catch (JsonException)
                        {
                        }
                    }
                }
                // Mono words a refused connection in its own way; the framework's text is kept.
                if (text == null && e.Status == WebExceptionStatus.ConnectFailure)
                    text = "Unable to connect to the remote server";
                throw new Exception(text ?? e.Message, e);
            }
        }

        /// <summary>
        /// Anonymous sends no credentials; Forms signs in once and sends the sign-in's cookie; any
        /// other mode sends the user, password and domain, or the process's default credentials
        /// where no user is given.
        /// </summary>
        private void Authenticate(HttpWebRequest request)
        {
            var mode = server.AuthenticationMode ?? string.Empty;
            if (mode.Equals("Anonymous", StringComparison.OrdinalIgnoreCase))
                return;
            if (mode.Equals("Forms", StringComparison.OrdinalIgnoreCase))
            {
                if (formsCookie == null)
                {
                    formsCookie = string.Empty;
                    var login = Request("POST", "_vti_bin/authentication.asmx/Login", new { username = server.Username, password = server.Password });
                    formsCookie = (string)login["cookie"];
                }
                if (formsCookie.Length > 0)
                    request.Headers[HttpRequestHeader.Cookie] = formsCookie;
            }
            else if (!string.IsNullOrEmpty(server.Username))
            {
                var login = string.IsNullOrEmpty(server.DomainName) ? server.Username : server.DomainName + "\\" + server.Username;
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":" + server.Password));
            }
            else
                request.UseDefaultCredentials = true;
        }

        /// <summary>A dataset from the server's columns and rows.</summary>
        protected static DataSet ToDataSet(JToken table)
        {
            var dataset = new DataSet(table["columns"].ToObject<string[]>());
            foreach (var row in table["rows"])
                dataset.Rows.Add(dataset.CreateRow(row.ToObject<object[]>()));
            return dataset;
        }

        protected static string Escape(string text)
        {
            return Uri.EscapeDataString((text ?? string.Empty).Replace("'", "''"));
        }

        public List<ListDataset> GetLists()
        {
            return Request("GET", "_api/web/lists").ToObject<List<ListDataset>>();
        }
    }

    /// <summary>SharePoint 2013 in classic mode: the server answers it as it answers the object model.</summary>
    public class WebServiceClient : ObjectModelClient
    {
        public WebServiceClient(ServerConstruct server) : base(server)
        {
        }
    }
}
