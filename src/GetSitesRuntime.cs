/*
 * Lists the sites of the configured SharePoint server and stores them as a dataset under the
 * binder's name. Each site becomes one row with Id, Title, Description, Url, Language and Created
 * columns, the same layout CreateSiteRuntime writes.
 */
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.Types;
using BelveNex.Resources.Plugins.SharePoint;
using System;
using System.Collections.Generic;


namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntimeAttribute(Executes = typeof(GetSitesActivity))]
    public class GetSitesRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            GetSitesBinder binder = arg.Binder as GetSitesBinder;

            String name = binder.RDataset;
            Log(R.ActivityRunningSharePointGetSites, name);
            var server = GetSharePointServer(binder);
            Progress = 30;

            // Starting from an empty list means a failure that falls through the catch yields an
            // empty dataset rather than none.
            List<SiteConstruct> sites = new List<SiteConstruct>();

            try
            {              
                ThreadExecution.Execute(
                    () => sites = GetISharePoint(server).GetSites(), this);

            }
            catch (AmAbortException)
            {
                // Aborts are rethrown unchanged so they skip GetException.
                throw;
            }
            catch (Exception ex)
            {
                var args = new ErrorArgs();
                args.Activity = R.ActivityLabelSharePointGetSites;
                args.Url = server.SiteURL;

                GetException(ex, args);
            }
            Progress = 85;

            // The column order must match the order of the arguments passed to CreateRow below.
            var dataset = new DataSet("Id", "Title", "Description", "Url", "Language", "Created");

            foreach (SiteConstruct site in sites)
            {
                dataset.Rows.Add(
                    dataset.CreateRow(
                       site.Id,
                        site.Title,
                        site.Description,
                        site.Url,
                        site.Language,
                        site.Created));
            }

            // The dataset is stored even when no sites were returned.
            CreateDataset(name, dataset);
            Progress = 90;
        }
    }
}
