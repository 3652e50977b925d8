/*
 * Reads the field definitions of a list and stores them as a four-column dataset under the name
 * the binder gives. ExecuteStep logs the request, resolves the server, and fetches the fields
 * through ThreadExecution.Execute. It then writes one row per field with its internal name, column
 * name, type and required flag. An abort is rethrown unchanged; other errors go to GetException
 * with the list title, activity label and site address.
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
    [ActivityRuntime(Executes = typeof(DescribeListActivity))]
    public class DescribeListRuntime : SharePointRuntime
    {

        #region Runtime Actions
        /// <summary>
        /// Raised when the Am.Studio executes this Activity. 
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            //get current activity binder
            DescribeListBinder binder = arg.Binder as DescribeListBinder;
            string listTitle = binder.RList;
            string resultDataset = binder.RDataset;
            Log(R.ActivityRunningSharePointDescribeList, listTitle, resultDataset);


            //setup the server
            ServerConstruct construct = GetSharePointServer(binder);
            Progress = 30;

            
            //describe the list
            List<FieldConstruct> fields = null;

            try
            {
                ISharePoint sharePoint = GetISharePoint(construct);
                // The lambda assigns the captured local, which is how the fields get back out of
                // ThreadExecution.Execute.
                ThreadExecution.Execute(() => 
                                        fields = sharePoint.DescribeList(listTitle), 
                                this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs error = new ErrorArgs();
                error.Title = listTitle;
                error.Activity = R.ActivityLabelSharePointDescribeList;
                error.Url = construct.SiteURL;

                GetException(ex, error);
            }

            Progress = 85;
            

            //build the data
            DataSet data = new DataSet(new string[] { "InternalName", "ColumnName", "Type", "Required"});

            // fields stays null if the call fails and GetException returns, or if DescribeList
            // yields null; the check then leaves the dataset with columns but no rows.
            if (fields != null)
            {
                foreach (FieldConstruct f in fields)
                {
                    data.Rows.Add(data.CreateRow(f.InternalName, f.ColumnName, f.Type, f.Required));
                }
            }
            
            // The dataset is created even when no rows were added.
            CreateDataset(resultDataset, data);


            Progress = 90;
        }

        #endregion
    }
}
