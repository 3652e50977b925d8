/*
 * Queries a SharePoint library and stores the rows as a named dataset. A blank query is replaced
 * with a default CAML view. The query runs through ThreadExecution, and failures other than an
 * abort go to GetException with the library title, activity label and site URL. If no dataset
 * comes back, an empty one is stored in its place.
 */
using BelveNex.Plugins.SharePoint.Constructs;
using System;
using BelveNex.Plugins.Types;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(BelveNex.Plugins.SharePoint.Activities.SharePoint.GetFilesActivity))]
    public class GetFilesRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as BelveNex.Plugins.SharePoint.Binders.SharePoint.GetFilesBinder;
            var libTitle = binder.RLibrary;
            var datasetName = binder.RDataset;
            var query = binder.Query;

            if (string.IsNullOrEmpty(query))
            {
                // By default the query searches all sub-folders and returns at most 25 rows.
                query = @"<View Scope='Recursive'><RowLimit>25</RowLimit></View>";
            }
                
            Log(Resources.Plugins.SharePoint.R.ActivityRunningSharePointGetFiles, libTitle,  datasetName);
            var sharePointServer = base.GetSharePointServer(binder);

            base.Progress = 30;

            DataSet resultDataset = null;

            try
            {
                var sharePoint = base.GetISharePoint(sharePointServer);

                ThreadExecution.Execute(() =>
                {
                    // The dataset is assigned on the worker thread and read only after Execute
                    // returns.
                    resultDataset = sharePoint.GetFiles(libTitle, query);

                }, this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs errorArgs = new ErrorArgs()
                {
                    Title = libTitle,
                    Activity = Resources.Plugins.SharePoint.R.ActivityLabelSharePointGetFiles,
                    Url = sharePointServer.SiteURL
                };
                GetException(ex, errorArgs);
            }

            // If the call yielded no dataset, a dataset with Id and Title columns and no rows is
            // stored instead.
            if (resultDataset == null)
            {
                resultDataset = new DataSet(new string[] { "Id", "Title" });
            }

            base.Progress = 85;

            base.CreateDataset(datasetName, resultDataset);
            base.Progress = 90;
        }
    }
}
