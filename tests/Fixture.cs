using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Runtime;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Starts the SharePoint stand-in in-process on a free loopback port for the tests of the collection.</summary>
    public class SharePointFixture : IDisposable
    {
        public readonly SharePointServer.Server Server;
        public readonly string Url;

        public SharePointFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workflows.json");
            Server = new SharePointServer.Server(Url, "admin", "secret", File.Exists(seed) ? seed : null);
        }

        /// <summary>A step of a task file with its own connection to the stand-in, which settings may override.</summary>
        public JObject Step(string activity, object settings = null)
        {
            var step = JObject.FromObject(new
            {
                Activity = activity, ProviderType = "New", SiteUrl = Url, ServerVersion = "ObjectModel",
                ObjAuthMode = "UseCredentials", UserName = "admin", UserPassword = "secret"
            });
            if (settings != null)
                step.Merge(JObject.FromObject(settings));
            return step;
        }

        /// <summary>Runs the steps through the task runner, as the example does.</summary>
        public TaskRunner Run(params JObject[] steps)
        {
            return Run(new Dictionary<string, object>(), steps);
        }

        /// <summary>Runs the steps with the task's variables set first, as an earlier step would set them.</summary>
        public TaskRunner Run(Dictionary<string, object> variables, params JObject[] steps)
        {
            var runner = new TaskRunner(typeof(SharePointPluginRuntime).Assembly);
            foreach (var variable in variables)
                runner.Variables[variable.Key] = variable.Value;
            foreach (var step in steps)
                runner.RunStep(step);
            return runner;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    [CollectionDefinition("SharePoint")]
    public class SharePointCollection : ICollectionFixture<SharePointFixture>
    {
    }
}
