/*
 * Plain data holders for the SharePoint records the plug-in reports: lists, list views,
 * attachments, workflows and workflow instances. None holds logic; each is only a set of
 * read-write properties that other code fills and reads.
 */
using System;

namespace BelveNex.Plugins.SharePoint.Datasets
{
    public class ListDataset
    {
        /// <summary>
        /// Spelled Id here but ID in ViewDataset, WorkflowDataset and WorkflowInstanceDataset, so
        /// code that matches these properties by name has to follow each class's own spelling.
        /// </summary>
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// DateTime is a value type, so a record built without a date holds DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public int ItemCount { get; set; }
        public string Parent { get; set; }
        public string BaseTemplate { get; set; }
        public string BaseType { get; set; }
    }

    public class ViewDataset
    {
        public string ID { get; set; }
        public bool IsDefaultView { get; set; }
        public int RowLimit { get; set; }
        public string Scope { get; set; }
        public string Title { get; set; }
        public string ViewFields { get; set; }
        public string ViewQuery { get; set; }
        public string ViewType { get; set; }
    }

    public class AttachmentDataset
    {
        public string Name { get; set; }
        public string ServerRelativeUrl { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
    }

    public class WorkflowDataset
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string WorkflowType { get; set; }
        public string ID { get; set; }
        public string PlatformType { get; set; }
    }

    public class WorkflowInstanceDataset
    {
        public string WorkflowName { get; set; }
        public string Status { get; set; }
        public DateTime InstanceCreated { get; set; }
        public string ID { get; set; }
        public DateTime LastUpdated { get; set; }
    }
}
