/*
 * Updates an existing user alert, identified by RID, on the binder's SiteURL through a directly
 * created SharePointServer2013. A UserAlertConstruct carries the title, the user (as a login or an
 * email address) and any delivery, event or frequency settings the binder marks as changed. The
 * update runs inside ThreadExecution. Errors other than aborts go to GetException with the site
 * URL.
 */
using System;
using System.Diagnostics;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.SharePoint.Server2013;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(UpdateUserAlertActivity))]
    public class UpdateUserAlertRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            UpdateUserAlertBinder binder = arg.Binder as UpdateUserAlertBinder;

            Log(Resources.Plugins.SharePoint.R.ActivityRunningSharePointUpdateUserAlert, binder.RUser, binder.RID);

            Progress = 30;

            try
            {

                // The server object and the construct are created inside the try block, so any
                // failure while building them is also translated by GetException.
                ISharePointServer sharePoint = new SharePointServer2013();

                UserAlertConstruct userAlert = new UserAlertConstruct();

                userAlert.Title = binder.Title;

                // Each of the three settings is filled only when the binder's choice is not
                // NoChange. The enum member's name is sent as a string, and a field left unset
                // stays at its default in the construct.
                if (binder.AlertType != UserAlertUpdateDelivery.NoChange)
                    userAlert.DeliveryChannel = binder.AlertType.ToString();

                if (binder.AlertEvent != UserAlertUpdateEventType.NoChange)
                    userAlert.EventType = binder.AlertEvent.ToString();

                if (binder.AlertFrequency != UserAlertUpdateFrequency.NoChange)
                    userAlert.AlertFrequency = binder.AlertFrequency.ToString();

                // Only the Login filter puts RUser in UserLogin. Any other filter value treats
                // RUser as an email address.
                if (binder.UserFilter == UserAlertFilter.Login)
                    userAlert.UserLogin = binder.RUser;
                else
                    userAlert.UserEmail = binder.RUser;

                ThreadExecution.Execute(() => sharePoint.UpdateUserAlert(binder.SiteURL, binder.RID, userAlert), this);

            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                args.Activity = Resources.Plugins.SharePoint.R.ActivityLabelSharePointUpdateUserAlert;
                // Only the activity label and URL are given, so title-, group- or role-based
                // messages fall back to their generic forms.
                args.Url = binder.SiteURL;

                GetException(ex, args);
            }

            Progress = 90;
        }
    }
}
