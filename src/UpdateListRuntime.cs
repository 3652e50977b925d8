/*
 * Updates a SharePoint list's settings and columns. Scalar settings come from the binder and are
 * copied as strings into a ListConstruct. Column definitions come from the step parameters, with
 * their SchemaXml evaluated. The construct, including the columns to remove, is then sent to the
 * server's UpdateList.
 */
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.SharePoint.Datasets;
using BelveNex.Resources.Plugins.SharePoint;
using System;
using System.Collections.Generic;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntimeAttribute(Executes = typeof(UpdateListActivity))]
    public class UpdateListRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            AmlParam parameters = arg.Parameters;
            UpdateListBinder binder = arg.Binder as UpdateListBinder;

            String rList = binder.RList;
            String description = binder.Description;
            String newTitle = binder.NewTitle;
            // QuickLaunch and the three Enable settings are passed on as their ToString text.
            string quickLaunch = binder.QuickLaunch.ToString();
            String removeColumns = binder.RemoveColumns;
            
            string attachment = binder.EnableAttachment.ToString();
            string folder = binder.EnableFolderCreation.ToString();
            string versioning = binder.EnableVersioning.ToString();

            Log(R.ActivityRunningSharePointUpdateList, rList);
            var server = GetSharePointServer(binder);

            //Constructs
            var spList = new ListConstruct();
            // Title holds the list named by RList, the same value used for the log entry and the
            // error title; NewTitle is taken separately from the binder.
            spList.Title = rList;
            spList.NewTitle = newTitle;
            spList.Description = description;
            spList.QuickLaunch = quickLaunch;
            spList.EnableAttachments = attachment;
            spList.EnableFolderCreation = folder;
            spList.EnableVersioning = versioning;
            spList.Fields = new List<ColumnConstruct>();

            //Evaluate Strings
            foreach (var item in parameters.GetObjects<ColumnConstruct>())
            {
                item.SchemaXml =  Evaluate(item.SchemaXml);               

                spList.Fields.Add(item);
            }

            spList.RemoveColumns = removeColumns;
            Progress = 30;

            try
            {
                ThreadExecution.Execute(
                    () => GetISharePoint(server).UpdateList(spList), this);                    
            }
            catch (AmAbortException)
            {
                // Aborts are rethrown unchanged so they are not handed to GetException.
                throw;
            }
            catch (Exception ex)
            {
                var args = new ErrorArgs();
                args.Title = rList;
                args.Activity = R.ActivityLabelSharePointUpdateList;
                args.Url = server.SiteURL;

                GetException(ex, args);
            }
            Progress = 90;
        }
    }
}
