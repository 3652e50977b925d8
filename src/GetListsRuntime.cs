/*
 * Copies the lists returned by the site's GetLists call into a nine-column dataset stored under
 * the name from the binder. The lookup runs through ThreadExecution.Execute, the rows are built
 * afterwards, and progress moves 30, 85, then 90.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.SharePoint.Datasets;
using BelveNex.Plugins.Types;
using DataSet = BelveNex.Plugins.Types.DataSet;
using R = BelveNex.Resources.Plugins.SharePoint.R;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(GetListsActivity))]
    public class GetListsRuntime : SharePointRuntime
    {
        #region Methods (2) 

        // Protected Methods (1) 

        protected override void ExecuteStep(ExecuteArgs arg)
        {
            #region Initialization

            GetListsBinder binder = arg.Binder as GetListsBinder;

            string listDataset = binder.RDataset;

            Log(R.ActivityRunningSharePointGetLists, listDataset);

            ServerConstruct server = GetSharePointServer(binder);

            Progress = 30;

            // Starts as an empty list so that, if the call fails and GetException returns, the
            // loop below adds no rows and an empty dataset is still stored.
            List<ListDataset> lists = new List<ListDataset>();

            #endregion

            #region SharePoint

            try
            {
                // The lambda assigns the captured local, which is read after Execute returns.
                ThreadExecution.Execute(() => lists = this.GetISharePoint(server).GetLists(), this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs errorArgs = new ErrorArgs
                {
                    Activity = R.ActivityLabelSharePointGetLists,
                    Url = server.SiteURL
                };

                GetException(ex, errorArgs);
            }

            Progress = 85;

            #endregion

            #region Dataset

            // Column order must match the CreateRow arguments below; a list with ItemCount 12, for
            // example, puts 12 in the sixth column.
            DataSet returnDataset = new DataSet("Id", "Title", "Description", "Created", "Modified", "ItemCount", "Parent", "BaseTemplate", "BaseType");
            foreach (ListDataset l in lists)
            {
                returnDataset.Rows.Add(returnDataset.CreateRow(l.Id, l.Title, l.Description, l.Created, l.Modified, l.ItemCount, l.Parent, l.BaseTemplate, l.BaseType));
            }

            // Stored even when it has no rows.
            CreateDataset(listDataset, returnDataset);

            #endregion

            Progress = 90;
        }

        #endregion
    }
}
