/*
 * Ends a session by removing its entry, by name, from Action.Sessions, the store that
 * CreateSession fills. No SharePoint call is made. Progress is set to 30 and then 60.
 */
using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(EndSessionActivity))]
    public class EndSessionRuntime : ActivityRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            BelveNex.Plugins.SharePoint.Binders.SharePoint.EndSessionBinder binder = args.Binder as BelveNex.Plugins.SharePoint.Binders.SharePoint.EndSessionBinder;

            String sessionName = binder.SessionName;

            Progress = 30;

            Log(Resources.Plugins.SharePoint.R.ActivityRunningSharePointEndSession, sessionName);

            Action.Sessions.Remove(sessionName);

            Progress = 60;
        }
    }
}
