using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(CreateSessionActivity))]
    public class CreateSessionRuntime : ActivityRuntime
    {
        /// <summary>
        /// Stores the connection settings under the session name for later activities; no server is
        /// contacted here.
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            BelveNex.Plugins.SharePoint.Binders.SharePoint.CreateSessionBinder _binder = arg.Binder as BelveNex.Plugins.SharePoint.Binders.SharePoint.CreateSessionBinder;

            String _siteUrl = _binder.RSiteUrl;
            String _sessionName = _binder.SessionName;

            var serverType = _binder.ServerVersion;

            var authUserName = string.Empty;
            var authPassword = string.Empty;
            var authDomain = string.Empty;
            var authenticationMode = _binder.AuthType;

            // Which credentials are kept depends on server type and auth mode; in the other cases
            // they remain empty strings.
            if (serverType == ServerType.ObjectModel)
            {
                if (_binder.ObjAuthMode == ObjectModelAuthMode.CredentialsWithKdc || _binder.ObjAuthMode == ObjectModelAuthMode.UseCredentials)
                {
                    authUserName = _binder.RUserName;
                    authPassword = _binder.RUserPassword;
                    authDomain = _binder.RDomain;
                }
            }
            else if (serverType == ServerType.SharePointOnline)
            {
                authUserName = _binder.RUserName;
                authPassword = _binder.RUserPassword;
            }
            else
            {
                if (_binder.WebAuthMode != WebServiceAuthMode.UseDefaultCreds)
                {
                    authUserName = _binder.RUserName;
                    authPassword = _binder.RUserPassword;
                    authDomain = _binder.RDomain;
                }
            }

            int timeout;
            // An empty timeout stores 0; a non-numeric value throws a FormatException.
            if (!string.IsNullOrWhiteSpace(_binder.Timeout))
                timeout = Convert.ToInt32(_binder.Timeout);
            else
                timeout = 0;

            var ignoreServerCertificate = _binder.IgnoreServerCertificate;
            var certificateFilePath = _binder.Certificate;

            var proxy = new Constructs.ProxyConstruct();
            proxy.Type = _binder.ProxyType;
            // Windows default proxy settings are stored as no proxy.
            if (proxy.Type == ProxyType.SystemDefault)
            {
                proxy.Type = ProxyType.None;
            }
            else if (proxy.Type == ProxyType.Custom)
            {
                proxy.Server = _binder.RProxyServer;

                // An empty custom port falls back to 808.
                if (!string.IsNullOrWhiteSpace(_binder.ProxyPort))
                    proxy.Port = Convert.ToInt32(_binder.ProxyPort);
                else
                    proxy.Port = 808;

                // Proxy credentials are kept only when both user and password are given.
                if (!string.IsNullOrWhiteSpace(_binder.ProxyUser) && !string.IsNullOrWhiteSpace(_binder.ProxyPassword))
                {
                    proxy.Username = _binder.ProxyUser;
                    proxy.Password = _binder.ProxyPassword;
                }
            }
            Progress = 30;

            Log(Resources.Plugins.SharePoint.R.ActivityRunningSharePointCreateSession, _sessionName, _siteUrl);
            
            Progress = 90;

            Constructs.ServerConstruct server = new Constructs.ServerConstruct();

            server.SiteURL = _siteUrl;
            server.Version = serverType;

            server.AuthenticationMode = authenticationMode;
            server.Username = authUserName;
            server.Password = authPassword;
            server.DomainName = authDomain;
            server.Timeout = timeout;
            server.IgnoreServerCertificate = ignoreServerCertificate;
            server.Certificate = certificateFilePath;
            server.Proxy = proxy;

            // Dictionary-style Add; reusing a session name that is already open likely throws
            // rather than replacing it.
            Action.Sessions.Add(_sessionName, server);
            Progress = 90;
        }
    }
}
