/*
 * Shared base for the SharePoint activity runtimes. GetSharePointServer turns binder settings, or
 * a named stored session, into a ServerConstruct. GetISharePoint decrypts the passwords and picks
 * a web-service or object-model client by server version. GetException maps a failed call's
 * message to a specific ActivityException. Derived runtimes call these three in that order inside
 * their ExecuteStep.
 */
using System;
using System.Linq;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.SharePoint.Client;
using Newtonsoft.Json;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    public abstract class SharePointRuntime : ActivityRuntime
    {
        /// <summary>
        /// With Provider.New, a fresh construct is built from the binder. Otherwise the construct
        /// stored under SessionName is returned. The passwords are copied as given here and are
        /// decrypted later in GetISharePoint.
        /// </summary>
        protected ServerConstruct GetSharePointServer(SessionControlBinder binder)
        {
            ServerConstruct server = null;
            if (binder.ProviderType == Provider.New)
            {
                string siteURL = binder.SiteUrl;
                ServerType serverVersion = binder.ServerVersion;
                string username = string.Empty;
                string password = string.Empty;
                string domainName = string.Empty;
                string authType = binder.AuthType;

                // The server version decides which credential fields are read. Fields that are not
                // read stay as empty strings instead of null.
                if (serverVersion == ServerType.ObjectModel)
                {
                    // Object-model connections read user, password and domain only in the two
                    // credential modes. Any other mode leaves all three empty.
                    if (binder.ObjAuthMode == ObjectModelAuthMode.UseCredentials ||
                        binder.ObjAuthMode == ObjectModelAuthMode.CredentialsWithKdc)
                    {
                        username = binder.RUserName;
                        password = binder.RUserPassword;
                        domainName = binder.RDomain;
                    }
                }
                else if (serverVersion == ServerType.SharePointOnline)
                {
                    // The online server type reads user and password only. The domain stays empty.
                    username = binder.RUserName;
                    password = binder.RUserPassword;
                }
                else
                {
                    // Every other version reads all three fields unless the mode is
                    // UseDefaultCreds.
                    if (binder.WebAuthMode != WebServiceAuthMode.UseDefaultCreds)
                    {
                        username = binder.RUserName;
                        password = binder.RUserPassword;
                        domainName = binder.RDomain;
                    }
                }

                bool ignoreServerCertificate = binder.IgnoreServerCertificate;
                string certificate = binder.Certificate;

                int timeoutValue;
                // A blank or whitespace timeout becomes 0. A non-blank value must parse as an
                // integer, or Convert.ToInt32 throws FormatException.
                if (!string.IsNullOrWhiteSpace(binder.Timeout))
                    timeoutValue = Convert.ToInt32(binder.Timeout);
                else
                    timeoutValue = 0;
                
                ProxyConstruct proxy = new ProxyConstruct();
                proxy.Type = binder.ProxyType;

                // The SystemDefault choice is stored as InternetExplorer. Only Custom fills in
                // server, port and credentials.
                if (proxy.Type == ProxyType.SystemDefault)
                {
                    proxy.Type = ProxyType.InternetExplorer;
                }
                else if (proxy.Type == ProxyType.Custom)
                {
                    proxy.Server = binder.ProxyServer;
                    // The port text must be numeric, or Convert.ToInt32 throws. For example,
                    // "8080" becomes 8080.
                    proxy.Port = Convert.ToInt32(binder.ProxyPort);

                    // Proxy credentials are set only when both user and password are non-blank. A
                    // user name without a password is dropped.
                    if (!string.IsNullOrWhiteSpace(binder.ProxyUser) && !string.IsNullOrWhiteSpace(binder.ProxyPassword))
                    {
                        proxy.Username = binder.ProxyUser;
                        proxy.Password = binder.ProxyPassword;
                    }
                }

                server = new ServerConstruct();
                server.SiteURL = siteURL;
                server.Version = serverVersion;

                server.AuthenticationMode = authType;
                server.Username = username;
                server.Password = password;
                server.DomainName = domainName;
                server.Timeout = timeoutValue;
                server.IgnoreServerCertificate = ignoreServerCertificate;
                server.Certificate = certificate;
                server.Proxy = proxy;
            }
            else
            {
                string sessionName = binder.SessionName;
                // The as-cast gives null when the stored session object is not a ServerConstruct.
                server = Action.Sessions[sessionName] as ServerConstruct;
            }

            return server;
        }

        /// <summary>
        /// Always throws. Known server message fragments become typed ActivityExceptions, and
        /// anything unmatched becomes ErrorSPError carrying the original text. The checks run in
        /// order and the first match wins, so their order decides the error reported.
        /// </summary>
        protected static void GetException(Exception e, ErrorArgs args)
        {
            // Lowercasing makes every match case-insensitive. For example, "The remote server
            // returned an error: (401) Unauthorized." contains "(401) unauthorized" and becomes
            // ErrorUnAuthorized.
            var message = (!string.IsNullOrEmpty(e.Message)) ? e.Message.ToLower() : string.Empty;

            if (message.Contains("401 unauthorized")
                || message.Contains("401: unauthorized")
                || message.Contains("(401) unauthorized"))
            {
                throw new ActivityException(SharePointError.ErrorUnAuthorized,
                                            Resources.Plugins.SharePoint.R.ErrorUnAuthorized);
            }

            if (message.Contains("404 not found")
               || message.Contains("(404) not found"))
            {
                throw new ActivityException(SharePointError.ErrorWrongUrl,
                                            Resources.Plugins.SharePoint.R.ErrorWrongUrl);
            }

            // The StartsWith test applies to the lowercased text, so a message beginning with
            // "List" that also names the missing site URL qualifies.
            if (message.Contains("please check the list name") || (message.StartsWith("list") && message.Contains("does not exist at site with url")))
            {
                // Without a list title, the lowercased server message itself becomes the error
                // text.
                if (string.IsNullOrEmpty(args.Title))
                {
                    throw new ActivityException(SharePointError.ErrorWrongTitle,
                                                message);
                }
                else
                {
                    throw new ActivityException(SharePointError.ErrorWrongTitle,
                                                Resources.Plugins.SharePoint.R.ErrorWrongTitle_f,
                                            args.Title, args.Url);
                }
            }

            if (message.Contains("workflow does not exist"))
            {
                throw new ActivityException(SharePointError.ErrorWorkflowNotExist,
                                            Resources.Plugins.SharePoint.R.ErrorWorkflowNotExist_f,
                                            args.Workflow);
            }

            if (message.Contains("the specified view is invalid"))
            {
                throw new ActivityException(SharePointError.ErrorViewNotExist,
                                            Resources.Plugins.SharePoint.R.ErrorViewNotExist_f,
                                            args.View, args.Title);
            }

            // Any message containing "unknown error" is reported as an invalid workflow id using
            // args.ID, whatever activity raised it.
            if (message.Contains("unknown error"))
            {
                throw new ActivityException(SharePointError.ErrorInvalidWorkflowID,
                                            Resources.Plugins.SharePoint.R.ErrorInvalidWorkflowID_f,
                                            args.ID);
            }

            // This is a plain substring test, so any message that mentions "instanceid" anywhere
            // lands here. Because it comes after the workflow and view checks, those checks take
            // precedence.
            if (message.Contains("instanceid"))
            {
                throw new ActivityException(SharePointError.ErrorInvalidWorkflowInstanceID,
                                            Resources.Plugins.SharePoint.R.ErrorInvalidWorkflowInstanceID_f,
                                            args.ID);
            }

            if (message.Contains("connection failed") || message.Contains("unable to connect to the remote server"))
            {
                throw new ActivityException(SharePointError.ErrorConnectionFailed,
                                            Resources.Plugins.SharePoint.R.ErrorConnectionFailed);
            }

            if (message.Contains("item does not exist"))
            {
                throw new ActivityException(SharePointError.ErrorItemNotExist,
                                            Resources.Plugins.SharePoint.R.ErrorItemNotExist);
            }

            if (message.Contains("group cannot be found"))
            {
                throw new ActivityException(SharePointError.ErrorGroupNotFound,
                                            Resources.Plugins.SharePoint.R.ErrorGroupNotFound_f,
                                            args.Group);
            }

            if (message.Contains("permission level cannot be found"))
            {
                throw new ActivityException(SharePointError.ErrorRoleNotFound,
                                            Resources.Plugins.SharePoint.R.ErrorRoleNotFound_f,
                                            args.Role);
            }

            // The duplicate is reported as a list, group or role, depending on which of Title,
            // Group and Role is set first. If none is set, nothing is thrown here and matching
            // continues with the checks below.
            if (message.Contains("the specified name is already in use") || message.Contains("please choose another title"))
            {
                if (!string.IsNullOrEmpty(args.Title))
                {
                    throw new ActivityException(SharePointError.ErrorListAlreadyExist,
                                                Resources.Plugins.SharePoint.R.ErrorListAlreadyExist_f,
                                                args.Title);
                }
                else if (!string.IsNullOrEmpty(args.Group))
                {
                    throw new ActivityException(SharePointError.ErrorGroupAlreadyExist,
                                                Resources.Plugins.SharePoint.R.ErrorGroupAlreadyExist_f,
                                                args.Group);
                }
                else if (!string.IsNullOrEmpty(args.Role))
                {
                    throw new ActivityException(SharePointError.ErrorRoleAlreadyExist,
                                                Resources.Plugins.SharePoint.R.ErrorRoleAlreadyExist_f,
                                                args.Role);
                }
            }

            if (message.Contains("the method or operation is not implemented"))
            {
                // AddAttachment gets the alternative _f1 text. Every other activity gets the
                // standard not-supported text. This comparison is why each runtime must set
                // args.Activity to its own resource label.
                if (args.Activity != Resources.Plugins.SharePoint.R.ActivityLabelSharePointAddAttachment)
                {
                    throw new ActivityException(SharePointError.ErrorActivityNotSupported,
                        Resources.Plugins.SharePoint.R.ErrorActivityNotSupported_f, args.Activity);
                }

                throw new ActivityException(SharePointError.ErrorActivityNotSupported,
                    Resources.Plugins.SharePoint.R.ErrorActivityNotSupported_f1, args.Activity);
            }

            if (message.Contains("msoidclil.dll"))
            {
                throw new ActivityException(SharePointError.ErrorSPError,
                    Resources.Plugins.SharePoint.R.ErrorSPError_f,Resources.Plugins.SharePoint.R.SharePointOnlineNotSupported);
            }

            if (message.Contains("could not load file or assembly 'microsoft.sharepoint") || message.Contains("microsoft sharepoint is not supported in 32-bit process"))
            {
                throw new ActivityException(SharePointError.ErrorSPError,
                   Resources.Plugins.SharePoint.R.ErrorSPError_f, Resources.Plugins.SharePoint.R.InfoSharePointServer);
            }

            // The fallback uses e.Message in its original case, with newlines turned into spaces
            // so the error text stays on one line.
            string errorMsg = e.Message.Replace("\n", " ");
            throw new ActivityException(SharePointError.ErrorSPError,
                                        Resources.Plugins.SharePoint.R.ErrorSPError_f,
                                        errorMsg);
        }

        /// <summary>
        /// Decrypts the passwords on a copy of the passed construct, so a session construct reused
        /// through GetSharePointServer keeps its stored values for the next call.
        /// </summary>
        protected ISharePoint GetISharePoint(ServerConstruct server)
        {
            // The JSON round trip builds a new object graph, including a new Proxy. The decryption
            // below therefore changes only this local copy.
            server = JsonConvert.DeserializeObject<ServerConstruct>(JsonConvert.SerializeObject(server));

            //decrypt the password
            if (server.Proxy.Type == ProxyType.Custom)
            {
                // The proxy password is decrypted only for a Custom proxy with a non-empty
                // password.
                if (!string.IsNullOrEmpty(server.Proxy.Password))
                {
                    server.Proxy.Password = Decrypt(server.Proxy.Password);
                }
            }

            server.Password = Decrypt(server.Password);

            ISharePoint sharepoint;
            // Only SharePoint2013Classic gets WebServiceClient. Every other version, including
            // ObjectModel and SharePointOnline, gets ObjectModelClient.
            if (server.Version == ServerType.SharePoint2013Classic)
            {
                sharepoint = new WebServiceClient(server);
            }
            else
            {
                sharepoint = new ObjectModelClient(server);
            }


            return sharepoint;
        }
        
    }
}
