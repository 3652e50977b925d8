// Stand-in for a SharePoint server, written from the plug-in's client calls: it serves exactly
// those over HTTP and JSON on the paths of SharePoint's REST interface, holds its sites in memory
// and answers errors with SharePoint's own texts. It is not SharePoint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SharePointServer
{
    /// <summary>A failed call, answered with SharePoint's error text.</summary>
    public class SPException : Exception
    {
        public int Status { get; private set; }

        public SPException(string message, int status = 500) : base(message)
        {
            Status = status;
        }
    }

    /// <summary>One call: the site it is made on, the route's groups (a quoted name with its doubled quotes undone), its body and its user.</summary>
    public class Call
    {
        public Web Web;
        public Match Match;
        public JObject Body;
        public byte[] Data;
        public HttpListenerRequest Request;
        public string User;

        public string this[string group]
        {
            get { return Uri.UnescapeDataString(Match.Groups[group].Value).Replace("''", "'"); }
        }

        public string Query(string name)
        {
            return Request.QueryString[name];
        }
    }

    public partial class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string user, password;
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly List<Tuple<string, Regex, Func<Call, object>>> routes = new List<Tuple<string, Regex, Func<Call, object>>>();
        private readonly object sync = new object();
        public readonly Uri BaseUri;
        public Web Root;

        public Server(string url, string user, string password, string seedFile)
        {
            BaseUri = new Uri(url.EndsWith("/") ? url : url + "/");
            this.user = user;
            this.password = password;
            Root = NewWeb(BaseUri.AbsolutePath.TrimEnd('/'), "Home", "", "STS#0", "1033");
            Seed(seedFile);
            Map("GET", @"web/lists", c => c.Web.Lists.Select(l => new
            {
                l.Id, l.Title, l.Description, l.Created, l.Modified, ItemCount = l.Items.Count,
                Parent = c.Web.Title, l.BaseTemplate, BaseType = l.BaseType == 1 ? "DocumentLibrary" : "GenericList"
            }));
            MapSites();
            MapLists();
            MapViews();
            MapFiles();
            MapWorkflows();
            MapRoles();
            MapGroups();
            MapServer();
            listener.Prefixes.Add(BaseUri.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        partial void Seed(string seedFile);
        partial void MapSites();
        partial void MapLists();
        partial void MapViews();
        partial void MapFiles();
        partial void MapWorkflows();
        partial void MapRoles();
        partial void MapGroups();
        partial void MapServer();

        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: SharePointServer URL USER PASSWORD [WORKFLOW-SEED-FILE]");
                Environment.Exit(2);
            }
            using (new Server(args[0], args[1], args[2], args.Length > 3 ? args[3] : null))
            {
                Console.WriteLine("Serving " + args[0] + " until Ctrl+C.");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>Adds a route: a method and a pattern on the path after the site's "_api/".</summary>
        public void Map(string method, string pattern, Func<Call, object> handler)
        {
            routes.Add(Tuple.Create(method, new Regex("^" + pattern + "$", RegexOptions.IgnoreCase), handler));
        }

        public Web NewWeb(string path, string title, string description, string template, string language)
        {
            var web = new Web { Path = path, Title = title, Description = description, WebTemplate = template, Language = language };
            // The template argument is only stored, and every new site gets just this one library,
            // whereas SharePoint creates further lists depending on the site template.
            web.Lists.Add(NewList(web, "Documents", "", "DocumentLibrary", 1));
            web.Assignments.Add(new Assignment { Principal = user, Roles = { "Full Control" } });
            return web;
        }

        public SpList NewList(Web web, string title, string description, string template, int baseType)
        {
            var list = new SpList { Title = title, Description = description, BaseTemplate = template, BaseType = baseType };
            // A list's folder is its title with every character outside A-Z, a-z and 0-9 dropped,
            // so a site's first library sits at "/Documents", whereas a SharePoint team site keeps
            // that library at "Shared Documents".
            list.RootFolder = web.Path + (baseType == 1 ? "/" : "/Lists/") + Regex.Replace(title, "[^A-Za-z0-9]", "");
            // Lists get only these six fields, plus two for a library, whereas SharePoint lists
            // carry many more built-in fields.
            foreach (var name in new[] { "ID", "Title", "Created", "Modified", "Author", "Editor" })
                list.Fields.Add(new Field { InternalName = name, Title = name, Type = name == "ID" ? "Counter" : name == "Title" ? "Text" : name.StartsWith("C") || name.StartsWith("M") ? "DateTime" : "User" });
            if (baseType == 1)
                list.Fields.AddRange(new[] { new Field { InternalName = "FileLeafRef", Title = "Name", Type = "File" }, new Field { InternalName = "FileRef", Title = "URL Path", Type = "Lookup" } });
            return list;
        }

        /// <summary>The site whose path is given, searched through the subsites; null when none is.</summary>
        public Web FindWeb(string path, Web web = null)
        {
            web = web ?? Root;
            if (string.Equals(web.Path, path.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
                return web;
            return web.Webs.Select(w => FindWeb(path, w)).FirstOrDefault(w => w != null);
        }

        /// <summary>The list by title, or SharePoint's text for a missing one.</summary>
        public SpList GetList(Web web, string title)
        {
            var list = web.Lists.FirstOrDefault(l => string.Equals(l.Title, title, StringComparison.OrdinalIgnoreCase));
            if (list == null)
                throw new SPException("List '" + title + "' does not exist at site with URL '" + SiteUrl(web) + "'.", 404);
            return list;
        }

        public Item GetItem(SpList list, int id)
        {
            var item = list.Items.FirstOrDefault(i => i.Id == id);
            if (item == null)
                throw new SPException("Item does not exist. It may have been deleted by another user.", 404);
            return item;
        }

        public string SiteUrl(Web web)
        {
            return BaseUri.GetLeftPart(UriPartial.Authority) + web.Path + "/";
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = Uri.UnescapeDataString(context.Request.RawUrl.Split('?')[0]);
                var at = path.IndexOf("/_", StringComparison.Ordinal);
                var rest = at < 0 ? "" : path.Substring(at + 2);
                byte[] data;
                using (var buffer = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(buffer);
                    data = buffer.ToArray();
                }
                object result;
                lock (sync)
                {
                    var web = at < 0 ? null : FindWeb(path.Substring(0, at));
                    if (web == null)
                    {
                        response.StatusCode = 404;
                        response.Close();
                        return;
                    }
                    result = Dispatch(context.Request, web, rest, data);
                }
                var bytes = result as byte[] ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
                response.ContentType = result is byte[] ? "application/octet-stream" : "application/json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (SPException e)
            {
                response.StatusCode = e.Status;
                if (e.Status == 401)
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"SharePoint\"");
                else
                {
                    // Every error carries this one fixed code, whereas SharePoint's code depends
                    // on the exception that was raised.
                    var error = new { error = new { code = "-2130575338, Microsoft.SharePoint.SPException", message = new { lang = "en-US", value = e.Message } } };
                    var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(error));
                    response.ContentType = "application/json";
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception)
            {
                response.StatusCode = 500;
            }
            try
            {
                response.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Calls on "_api/" need the configured user's credentials, by Basic authentication or the
        /// cookie of a forms sign-in; calls on "_admin/" come from the server's own process, as the
        /// server object model's would, and need none. Each change is audited.
        /// </summary>
        private object Dispatch(HttpListenerRequest request, Web web, string rest, byte[] data)
        {
            var call = new Call { Web = web, Data = data, Request = request };
            if (request.ContentType != null && request.ContentType.StartsWith("application/json") && data.Length > 0)
                call.Body = JObject.Parse(Encoding.UTF8.GetString(data));
            // This sign-in takes a JSON body and returns the cookie inside the JSON answer,
            // whereas SharePoint's Authentication.asmx is a SOAP service that sets the FedAuth
            // cookie in a Set-Cookie header.
            if (rest.Equals("vti_bin/authentication.asmx/Login", StringComparison.OrdinalIgnoreCase))
            {
                if (!Accepts((string)call.Body["username"], (string)call.Body["password"]))
                    throw new SPException("Unauthorized", 401);
                var token = Guid.NewGuid().ToString("N");
                // Tokens are kept until the process ends and never expire, unlike SharePoint's
                // FedAuth cookies.
                tokens.Add(token);
                return new { cookie = "FedAuth=" + token };
            }
            if (rest.StartsWith("api/", StringComparison.OrdinalIgnoreCase))
            {
                call.User = Authenticate(request);
                rest = rest.Substring(4);
            }
            else if (rest.StartsWith("admin/", StringComparison.OrdinalIgnoreCase))
            {
                call.User = "SHAREPOINT\\system";
                rest = rest.Substring(6);
            }
            else
                throw new SPException("Not found", 404);
            foreach (var route in routes.Where(r => r.Item1 == request.HttpMethod))
            {
                call.Match = route.Item2.Match(rest);
                if (!call.Match.Success)
                    continue;
                var result = route.Item3(call);
                if (request.HttpMethod != "GET")
                    Audit(call, web, rest);
                return result;
            }
            throw new SPException("The method or operation is not implemented.", 501);
        }

        partial void Audit(Call call, Web web, string rest);

        private string Authenticate(HttpListenerRequest request)
        {
            var cookie = request.Cookies["FedAuth"];
            if (cookie != null && tokens.Contains(cookie.Value))
                return user;
            var header = request.Headers["Authorization"];
            if (header != null && header.StartsWith("Basic "))
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2);
                if (pair.Length == 2 && Accepts(pair[0], pair[1]))
                    return pair[0];
            }
            throw new SPException("Unauthorized", 401);
        }

        /// <summary>The configured user, with or without a domain, and its password.</summary>
        private bool Accepts(string login, string secret)
        {
            login = login ?? "";
            return string.Equals(login.Substring(login.IndexOf('\\') + 1), user, StringComparison.OrdinalIgnoreCase) && secret == password;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
