/*
 * Runs a search on the server using the query, row limit and duplicate-trimming setting from the
 * binder. The hits are stored as a dataset with author, document flag, path, site name, size,
 * title and write columns. ExecuteStep builds a SearchConstruct first, then resolves the server
 * and passes the construct to Search through ThreadExecution.Execute. Aborts are rethrown; other
 * errors go to GetException with the activity label and site address.
 */
using System;
using System.Collections.Generic;
using BelveNex.Plugins;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;
using BelveNex.Plugins.SharePoint;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.SharePoint.Datasets;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Resources.Plugins.SharePoint;


namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(SearchSitesActivity))]
    public class SearchSitesRuntime : SharePointRuntime
    {

        #region Runtime Actions
        /// <summary>
        /// Raised when the Am.Studio executes this Activity. 
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            //get current activity binder
            SearchSitesBinder binder = arg.Binder as SearchSitesBinder;
            string resultDataset = binder.RResultDataset;
            // The query is logged as read from the binder; the same property is read again for the
            // construct below.
            Log(R.ActivityRunningSharePointSearchSites, binder.RQuery, resultDataset);

            // The construct is filled before the server is set up and is only read afterwards, by
            // the lambda that calls Search.
            SearchConstruct searchConstruct = new SearchConstruct();
            searchConstruct.Query = binder.RQuery;
            searchConstruct.RowLimit = binder.RRowLimit;
            searchConstruct.TrimDuplicates = binder.TrimDuplicates;
         
            //setup the server
            ServerConstruct construct = GetSharePointServer(binder);
            Progress = 30;


            //search the sites
            List<SearchResultConstruct> searchResults = new List<SearchResultConstruct>();

            try
            {
                ISharePoint sharePoint = GetISharePoint(construct);
                ThreadExecution.Execute(() =>
                                        searchResults =
                                        sharePoint.Search(
                                            searchConstruct), this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs error = new ErrorArgs();
                error.Activity = R.ActivityLabelSharePointSearchSites;
                error.Url = construct.SiteURL;

                GetException(ex, error);
            }

            Progress = 85;

            //build the data
            DataSet data = new DataSet(new string[] { "Author", "IsDocument", "Path", "SiteName", "Size", "Title", "Write" });

            // searchResults begins as an empty list, so a failed search whose error GetException
            // does not rethrow leaves a dataset with columns and no rows.
            foreach (SearchResultConstruct result in searchResults)
            {
                data.Rows.Add(data.CreateRow(result.Author, result.IsDocument, result.Path, result.SiteName, result.Size, result.Title, result.Write));
            }
                               
            CreateDataset(resultDataset, data);

            Progress = 90;
        }

        #endregion
    }
}
