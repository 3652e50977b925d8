/*
 * Builds a ListConstruct from the binder's settings and columns and asks SharePoint to create the
 * list as a workflow step. Boolean options become "YES"/"NO" strings, each column's SchemaXml is
 * passed through Evaluate first, and the create call runs through ThreadExecution.Execute between
 * progress marks 30 and 90.
 */
using System;
using System.Collections.Generic;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.Types;
using R = BelveNex.Resources.Plugins.SharePoint.R;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(CreateListActivity))]
    public class CreateListRuntime : SharePointRuntime
    {
        #region Methods (2) 

        // Protected Methods (1) 

        protected override void ExecuteStep(ExecuteArgs arg)
        {
            #region Initialization

            CreateListBinder binder = arg.Binder as CreateListBinder;

            string listTitle = binder.RList;
            string templateType = binder.TemplateType.ToString();
            string launchOption = binder.LaunchOption.ToString();
            string listDescription = binder.Description;
            string enableAttachments = String.Empty;
            string enableFolderCreation = String.Empty;
            string enableVersioning = String.Empty;

            // The three flags are sent as the strings YES or NO, not as booleans; for example,
            // EnableVersioning false gives "NO".
            if (binder.EnableAttachments) enableAttachments = "YES"; else enableAttachments = "NO";

            if (binder.EnableFolderCreate) enableFolderCreation = "YES"; else enableFolderCreation = "NO";

            if (binder.EnableVersioning) enableVersioning = "YES"; else enableVersioning = "NO";

            // Only the log substitutes "GenericList" when the template text is empty; BaseTemplate
            // below still receives the empty string.
            if (!String.IsNullOrEmpty(templateType))
            {
                Log(R.ActivityRunningSharePointCreateList, listTitle, templateType);
            }
            else
            {
                Log(R.ActivityRunningSharePointCreateList, listTitle, "GenericList");
            }

            // Resolved before the try, so a server lookup failure is not reported through
            // ErrorArgs.
            ServerConstruct server = GetSharePointServer(binder);

            ListConstruct spList = new ListConstruct();
            spList.Title = listTitle;
            spList.Description = listDescription;
            spList.BaseTemplate = templateType;
            spList.QuickLaunch = launchOption;
            spList.EnableAttachments = enableAttachments;
            spList.EnableFolderCreation = enableFolderCreation;
            spList.EnableVersioning = enableVersioning;

            spList.Fields = new List<ColumnConstruct>();

            // Each column's SchemaXml is overwritten in place with the result of Evaluate, so the
            // binder's own FieldList objects change too; running the step again with the same
            // binder evaluates the already evaluated text.
            foreach (ColumnConstruct f in binder.FieldList)
            {
                f.SchemaXml = Evaluate(f.SchemaXml);
                spList.Fields.Add(f);
            }

            Progress = 30;

            #endregion

            #region SharePoint

            try
            {
                ThreadExecution.Execute(() => this.GetISharePoint(server).CreateList(spList), this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Title carries the list title so the reported error names the list that failed to
                // be created.
                ErrorArgs errorArgs = new ErrorArgs
                {
                    Title = listTitle,
                    Activity = R.ActivityLabelSharePointCreateList,
                    Url = server.SiteURL
                };

                GetException(ex, errorArgs);
            }

            Progress = 90;

            #endregion
        }

        #endregion

    }
}
