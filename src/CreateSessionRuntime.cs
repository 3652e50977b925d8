/*
 * Builds a SharePoint connection description from the binder and stores it under the session name
 * in Action.Sessions; the code here opens no connection. Later activities look the session up
 * through the shared runtime base, and EndSession removes it. Which credentials are kept depends
 * on the server type and the authentication mode. The timeout and proxy settings are parsed from
 * binder strings.
 */
using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(CreateSessionActivity))]
    public class CreateSessionRuntime : ActivityRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            BelveNex.Plugins.SharePoint.Binders.SharePoint.CreateSessionBinder binder = arg.Binder as BelveNex.Plugins.SharePoint.Binders.SharePoint.CreateSessionBinder;

            String siteUrl = binder.RSiteUrl;
            String sessionName = binder.SessionName;

            var serverType = binder.ServerVersion;

            var authUserName = string.Empty;
            var authPassword = string.Empty;
            var authDomain = string.Empty;
            var authenticationMode = binder.AuthType;

            // For the object model, credentials are kept only in the two credential modes; in
            // other modes the empty defaults stay, so the current identity is presumably used.
            if (serverType == ServerType.ObjectModel)
            {
                if (binder.ObjAuthMode == ObjectModelAuthMode.CredentialsWithKdc || binder.ObjAuthMode == ObjectModelAuthMode.UseCredentials)
                {
                    authUserName = binder.RUserName;
                    authPassword = binder.RUserPassword;
                    authDomain = binder.RDomain;
                }
            }
            else if (serverType == ServerType.SharePointOnline)
            {
                authUserName = binder.RUserName;
                authPassword = binder.RUserPassword;
            }
            else
            {
                // For every other server type, credentials are kept unless default credentials are
                // chosen.
                if (binder.WebAuthMode != WebServiceAuthMode.UseDefaultCreds)
                {
                    authUserName = binder.RUserName;
                    authPassword = binder.RUserPassword;
                    authDomain = binder.RDomain;
                }
            }

            int timeout;
            // A blank timeout becomes 0; a non-numeric value makes Convert.ToInt32 throw a
            // FormatException.
            if (!string.IsNullOrWhiteSpace(binder.Timeout))
                timeout = Convert.ToInt32(binder.Timeout);
            else
                timeout = 0;

            var ignoreServerCertificate = binder.IgnoreServerCertificate;
            var certificateFilePath = binder.Certificate;

            var proxy = new Constructs.ProxyConstruct();
            proxy.Type = binder.ProxyType;
            // A system default proxy is stored as no proxy at all.
            if (proxy.Type == ProxyType.SystemDefault)
            {
                proxy.Type = ProxyType.None;
            }
            else if (proxy.Type == ProxyType.Custom)
            {
                proxy.Server = binder.RProxyServer;

                // A custom proxy with no port defaults to 808.
                if (!string.IsNullOrWhiteSpace(binder.ProxyPort))
                    proxy.Port = Convert.ToInt32(binder.ProxyPort);
                else
                    proxy.Port = 808;

                // Proxy credentials are stored only when both the user and the password are
                // non-blank.
                if (!string.IsNullOrWhiteSpace(binder.ProxyUser) && !string.IsNullOrWhiteSpace(binder.ProxyPassword))
                {
                    proxy.Username = binder.ProxyUser;
                    proxy.Password = binder.ProxyPassword;
                }
            }
            Progress = 30;

            Log(Resources.Plugins.SharePoint.R.ActivityRunningSharePointCreateSession, sessionName, siteUrl);
            
            Progress = 90;

            Constructs.ServerConstruct server = new Constructs.ServerConstruct();

            server.SiteURL = siteUrl;
            server.Version = serverType;

            server.AuthenticationMode = authenticationMode;
            server.Username = authUserName;
            server.Password = authPassword;
            server.DomainName = authDomain;
            server.Timeout = timeout;
            server.IgnoreServerCertificate = ignoreServerCertificate;
            server.Certificate = certificateFilePath;
            server.Proxy = proxy;

            Action.Sessions.Add(sessionName, server);
            Progress = 90;
        }
    }
}
