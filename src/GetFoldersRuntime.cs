/*
 * Reads the folders of a SharePoint library and stores them as a named dataset for later steps.
 * The lookup runs through ThreadExecution.Execute and writes its result into a captured local;
 * after the call, a missing result is replaced with an empty Id/Title dataset, so CreateDataset is
 * never handed null.
 */
using System;
using System.Data;
using BelveNex.Plugins.Binders.Properties.File;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.Types;
using DataSet = BelveNex.Plugins.Types.DataSet;
using R = BelveNex.Resources.Plugins.SharePoint.R;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(GetFoldersActivity))]
    public class GetFoldersRuntime : SharePointRuntime
    {
        #region Methods (2) 

        // Protected Methods (1) 

        protected override void ExecuteStep(ExecuteArgs arg)
        {
            #region Initialization

            GetFoldersBinder binder = arg.Binder as GetFoldersBinder;

            string libTitle = binder.RLibrary;

            // Name under which the result is stored by CreateDataset at the end.
            string strDataset = binder.RDataset;

            Log(R.ActivityRunningSharePointGetFolders, libTitle, strDataset);

            ServerConstruct server = GetSharePointServer(binder);

            Progress = 30;

            // Starts null so the check below can tell whether the lookup produced a dataset.
            DataSet resultDataset = null;

            #endregion

            #region SharePoint

            try
            {
                ThreadExecution.Execute(() => resultDataset = this.GetISharePoint(server).GetFolders(libTitle), this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var errorArgs = new ErrorArgs
                {
                    Title = libTitle,
                    Activity = R.ActivityLabelSharePointGetFolders,
                    Url = server.SiteURL
                };

                GetException(ex, errorArgs);
            }

            Progress = 85;

            #endregion

            #region Dataset

            // Null when GetFolders returned null or when the call threw and GetException returned
            // without throwing; the replacement dataset then has only the Id and Title columns and
            // no rows.
            if (resultDataset == null)
            {
                resultDataset = new DataSet("Id", "Title");
            }

            CreateDataset(strDataset, resultDataset);

            #endregion

            Progress = 90;
        }

        #endregion
    }
}
