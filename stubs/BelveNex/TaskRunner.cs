// Stand-in for the part of the host that runs a task's steps: it finds each step's runtime and
// binder in the plug-in's assembly, resolves the binder's R-properties and keeps the task's
// variables, datasets and sessions across its steps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BelveNex.Plugins.Types;
using Newtonsoft.Json.Linq;

namespace BelveNex.Plugins.Runtime
{
    public class TaskRunner
    {
        private readonly Assembly plugin;

        public TaskAction Action { get; } = new TaskAction();
        public Dictionary<string, object> Variables { get; } = new Dictionary<string, object>();
        public Dictionary<string, DataSet> Datasets { get; } = new Dictionary<string, DataSet>();
        public List<ActivityException> Warnings { get; } = new List<ActivityException>();
        public bool IsAborting { get; private set; }

        /// <summary>Where each log line, warning, dataset and variable is printed; none when null.</summary>
        public TextWriter Out { get; set; }

        public TaskRunner(Assembly plugin)
        {
            this.plugin = plugin;
        }

        public void Abort()
        {
            IsAborting = true;
        }

        internal void Write(string line)
        {
            Out?.WriteLine(line);
        }

        /// <summary>Runs the steps of a task file's JSON array in order.</summary>
        public void Run(string taskJson)
        {
            foreach (JObject step in JArray.Parse(taskJson))
                RunStep(step);
        }

        public void RunStep(JObject step)
        {
            var activity = (string)step["Activity"];
            var runtimeType = plugin.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<ActivityRuntimeAttribute>()
                .Any(a => a.Executes.Name == activity + "Activity"));
            var binderType = plugin.GetTypes().FirstOrDefault(t => t.Name == activity + "Binder");
            if (runtimeType == null || binderType == null)
                throw new InvalidOperationException("Unknown activity: " + activity);

            var runtime = (ActivityRuntime)Activator.CreateInstance(runtimeType);
            runtime.Task = this;
            var binder = step.ToObject(binderType);
            foreach (var resolved in binderType.GetProperties().Where(p => p.Name.Length > 1 && p.Name[0] == 'R' && p.CanWrite))
            {
                var raw = binderType.GetProperty(resolved.Name.Substring(1));
                if (raw == null || raw.GetValue(binder) == null)
                    continue;
                var text = runtime.Evaluate(Convert.ToString(raw.GetValue(binder)));
                var type = resolved.PropertyType;
                resolved.SetValue(binder, type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type));
            }
            Write("step " + activity);
            runtime.ExecuteStep(new ExecuteArgs { Binder = binder, Parameters = new AmlParam(step) });
        }
    }
}
