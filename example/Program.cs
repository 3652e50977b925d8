// The host's part for the example: runs a task file's steps through the task runner and prints
// each log line, warning, dataset and variable; a failed step ends the run with exit code 1.
using System;
using System.IO;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Runtime;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Example TASK-FILE");
                return 2;
            }
            var runner = new TaskRunner(typeof(SharePointPluginRuntime).Assembly) { Out = Console.Out };
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                runner.Abort();
            };
            try
            {
                runner.Run(File.ReadAllText(args[0]));
                return 0;
            }
            catch (ActivityException e)
            {
                Console.WriteLine("error " + e.Code + ": " + e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            return 1;
        }
    }
}
