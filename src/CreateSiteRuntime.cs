/*
 * Creates a SharePoint site from binder settings, filling in defaults for an empty template or
 * language. The template label is cut down to its code part before a SiteConstruct is built and
 * passed to CreateSite. When a dataset name is given, the returned construct is stored as a
 * one-row dataset.
 */
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.Types;
using BelveNex.Resources.Plugins.SharePoint;
using System;


namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntimeAttribute(Executes = typeof(CreateSiteActivity))]
    public class CreateSiteRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            CreateSiteBinder binder = arg.Binder as CreateSiteBinder;

            String title = binder.RTitle;
            string description = binder.Description;
            string template = binder.TemplateType;
            string url = binder.RURL;
            string language = binder.Language;

            if (String.IsNullOrEmpty(template))
            {
                // The default uses the same "label : code" form that the split below expects.
                template = "Blank Site : STS#1";
            }
            
            if (String.IsNullOrEmpty(language)) language = "1033";

            bool usePermission = binder.UsePermission;
            string name = binder.Dataset;

            // The log shows the full template label, because it runs before the split.
            Log(R.ActivityRunningSharePointCreateSite, title, template);

            // For example, "Blank Site : STS#1" splits into "Blank Site " and " STS#1"; the second
            // part is kept and trimmed to "STS#1" further down. A value without a colon is kept
            // whole, and with several colons only the text between the first two is kept.
            string[] templateTitle = template.Split(':');
            template = templateTitle.Length > 1 ? templateTitle[1] : templateTitle[0];

            var server = GetSharePointServer(binder);

            //Create construct.
            var spSite = new SiteConstruct();
            spSite.Title = title;
            spSite.Description = description;
            spSite.WebTemplate = template.Trim();
            spSite.Url =  url;
            spSite.Language = language;
            spSite.UseSamePermissionsAsParentSite = usePermission;

            Progress = 30;

            // newSite starts as an empty construct, so if execution continues past a failure, the
            // dataset row holds its default values.
            var newSite = new SiteConstruct();
            try
            {
                ThreadExecution.Execute(
                    () => newSite =  GetISharePoint(server).CreateSite(spSite), this);
           
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var args = new ErrorArgs();
                args.Activity = R.ActivityLabelSharePointCreateSite;
                args.Url = server.SiteURL;

                GetException(ex, args);
            }

            // The dataset is written only when a name was given; otherwise the created site is not
            // recorded.
            if (!String.IsNullOrEmpty(name))
            {
                DataSet resultDataset
                = new DataSet("Id", "Title", "Description", "Url", "Language", "Created");

                resultDataset.Rows.Add(
                    resultDataset.CreateRow(
                        newSite.Id,
                        newSite.Title,
                        newSite.Description,
                        newSite.Url,
                        newSite.Language,
                        newSite.Created));

                Progress = 70;
                CreateDataset(name, resultDataset);
            }

            Progress = 90;
        }
    }
}
