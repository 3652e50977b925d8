/*
 * ProbeRuntime subclasses SharePointRuntime with an empty ExecuteStep, so tests can call its
 * protected GetException and GetSharePointServer. RuntimeTests feeds raw server messages, with
 * chosen ErrorArgs context, through GetException and checks the SharePointError code and message
 * it throws. It also checks that ThreadExecution passes on the worker's own exception and ends
 * once the task is aborted, and that GetInt falls back to its default.
 */
using System;
using System.Threading;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Runtime;
using BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint;
using Xunit;
using R = BelveNex.Resources.Plugins.SharePoint.R;

namespace Tests
{
    /// <summary>Opens SharePointRuntime's protected rules to the tests.</summary>
    public class ProbeRuntime : SharePointRuntime
    {
        public ProbeRuntime()
        {
            // Gives the runtime a task, which ThreadExecution consults through probe.Task, and
            // which the abort test aborts.
            Task = new TaskRunner(typeof(SharePointPluginRuntime).Assembly);
        }

        protected internal override void ExecuteStep(ExecuteArgs arg)
        {
        }

        public static void Map(string message, ErrorArgs args)
        {
            // Wraps the text in a plain Exception. GetException throws the mapped
            // ActivityException, which the tests catch.
            GetException(new Exception(message), args);
        }

        public ServerConstruct Server(SessionControlBinder binder)
        {
            return GetSharePointServer(binder);
        }
    }

    public class RuntimeTests
    {
        /// <summary>
        /// Each row gives the raw message, which context field to fill, the expected code and a
        /// fragment of the expected message. The same "already in use" text maps to a list, group
        /// or role code depending on which field is set, and to the generic error when none is. A
        /// list error without a title falls back to the raw text, and a newline becomes a space.
        /// </summary>
        [Theory]
        [InlineData("The remote server returned an error: (401) Unauthorized.", "", SharePointError.ErrorUnAuthorized, "not authorized")]
        [InlineData("The remote server returned an error: (404) Not Found.", "", SharePointError.ErrorWrongUrl, "URL is wrong")]
        [InlineData("List 'Tasks' does not exist at site with URL 'http://x/'.", "Title", SharePointError.ErrorWrongTitle, "list 'T' does not exist at site 'U'")]
        [InlineData("List 'Tasks' does not exist at site with URL 'http://x/'.", "", SharePointError.ErrorWrongTitle, "list 'tasks' does not exist at site with url 'http://x/'.")]
        [InlineData("The specified view is invalid.", "View", SharePointError.ErrorViewNotExist, "view 'V' does not exist in list 'T'")]
        [InlineData("Workflow does not exist.", "Workflow", SharePointError.ErrorWorkflowNotExist, "'W'")]
        [InlineData("Unknown Error", "ID", SharePointError.ErrorInvalidWorkflowID, "workflow ID 'I'")]
        [InlineData("Invalid instanceId.", "ID", SharePointError.ErrorInvalidWorkflowInstanceID, "instance ID 'I'")]
        [InlineData("Unable to connect to the remote server", "", SharePointError.ErrorConnectionFailed, "connection")]
        [InlineData("Item does not exist. It may have been deleted by another user.", "", SharePointError.ErrorItemNotExist, "item does not exist")]
        [InlineData("Group cannot be found.", "Group", SharePointError.ErrorGroupNotFound, "'G'")]
        [InlineData("Permission level cannot be found.", "Role", SharePointError.ErrorRoleNotFound, "'O'")]
        [InlineData("The specified name is already in use.", "Title", SharePointError.ErrorListAlreadyExist, "'T'")]
        [InlineData("The specified name is already in use.", "Group", SharePointError.ErrorGroupAlreadyExist, "'G'")]
        [InlineData("The specified name is already in use.", "Role", SharePointError.ErrorRoleAlreadyExist, "'O'")]
        [InlineData("The specified name is already in use.", "", SharePointError.ErrorSPError, "The specified name is already in use.")]
        [InlineData("The method or operation is not implemented.", "Attachment", SharePointError.ErrorActivityNotSupported, "attachments need the object model")]
        [InlineData("The method or operation is not implemented.", "", SharePointError.ErrorActivityNotSupported, "'SharePoint Get Lists' is not supported by this server version.")]
        [InlineData("Something broke\nbadly", "", SharePointError.ErrorSPError, "Something broke badly")]
        public void GetExceptionMapsServerTexts(string message, string given, SharePointError code, string text)
        {
            // Only the "Attachment" case uses the add-attachment label. The rest use the Get Lists
            // label, which appears in the not-supported message as 'SharePoint Get Lists'.
            var args = new ErrorArgs { Activity = given == "Attachment" ? R.ActivityLabelSharePointAddAttachment : R.ActivityLabelSharePointGetLists, Url = "U" };
            // The view case also sets Title, because its message names both the view and its list.
            if (given == "Title" || given == "View") args.Title = "T";
            if (given == "View") args.View = "V";
            if (given == "Workflow") args.Workflow = "W";
            if (given == "ID") args.ID = "I";
            if (given == "Group") args.Group = "G";
            if (given == "Role") args.Role = "O";
            var e = Assert.Throws<ActivityException>(() => ProbeRuntime.Map(message, args));
            Assert.Equal(code, e.Code);
            // The message is compared ignoring case, so the lowered fallback text still matches.
            Assert.Contains(text, e.Message, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void ThreadExecutionHandsOnTheWorkersExceptionAndEndsOnAbort()
        {
            var probe = new ProbeRuntime();
            var failure = new InvalidOperationException("worker");
            // Assert.Same requires the very exception object thrown in the worker, not a wrapper.
            Assert.Same(failure, Assert.Throws<InvalidOperationException>(() => ThreadExecution.Execute(() => { throw failure; }, probe)));
            probe.Task.Abort();
            // After Abort, running a 30-second sleep must end with AmAbortException.
            Assert.Throws<AmAbortException>(() => ThreadExecution.Execute(() => Thread.Sleep(30000), probe));
        }

        [Theory]
        [InlineData("12", 12)]
        [InlineData("abc", 0)]
        [InlineData("  ", 0)]
        public void GetIntFallsBackForTextThatIsNoNumber(string text, int expected)
        {
            // With default 0, "12" gives 12, while "abc" and blank text give the default.
            Assert.Equal(expected, new AddToRoleRuntime().GetInt(text, 0));
        }
    }
}
