/*
 * Reads the site's role definitions and stores them as a named dataset with columns for name,
 * description, role type and order. The call runs through ThreadExecution so that the activity can
 * pump messages and be aborted. Failures other than an abort go to GetException with the activity
 * label and the site URL. Each returned role becomes one row.
 */
using BelveNex.Plugins.SharePoint.Constructs;
using System;
using System.Collections.Generic;
using BelveNex.Plugins.Types;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(BelveNex.Plugins.SharePoint.Activities.SharePoint.GetRolesActivity))]
    public class GetRolesRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as BelveNex.Plugins.SharePoint.Binders.SharePoint.GetRolesBinder;
            var datasetName = binder.RDataset;
            Log(Resources.Plugins.SharePoint.R.ActivityRunningSharePointGetRoles, datasetName);
            var sharePointServer = base.GetSharePointServer(binder);
            base.Progress = 30;

            // The list starts empty, so if the call assigns nothing the dataset still gets its
            // four columns and zero rows.
            List<RoleConstruct> roles = new List<RoleConstruct>();

            try
            {
                var sharePoint = base.GetISharePoint(sharePointServer);
                ThreadExecution.Execute(() =>
                {
                    roles = sharePoint.GetRoles();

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
                    Activity = Resources.Plugins.SharePoint.R.ActivityLabelSharePointGetRoles,
                    Url = sharePointServer.SiteURL,
                };
                GetException(ex, errorArgs);
            }
            base.Progress = 85;

            // The column order must match the order of the values passed to CreateRow below.
            DataSet resultDataset = new DataSet(new string[] { "Name", "Description", "RoleType", "Order" });
            foreach (RoleConstruct role in roles)
            {
                resultDataset.Rows.Add(resultDataset.CreateRow(role.Name, role.Description, role.RoleType, role.Order));
            }

            base.CreateDataset(datasetName, resultDataset);
            base.Progress = 90;
        }

    }
}
