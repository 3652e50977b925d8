// Stand-in for the host's plug-in SDK: only the members that the SharePoint plug-in calls, each
// doing the host's real work for a task run by TaskRunner.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using BelveNex.Plugins.Types;
using Newtonsoft.Json.Linq;

namespace BelveNex.Plugins.Runtime
{
    /// <summary>Marks the class that the host loads as a plug-in's runtime.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public Type DefinedBy { get; set; }
    }

    /// <summary>Names the activity that a runtime class executes.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityRuntimeAttribute : Attribute
    {
        public Type Executes { get; set; }
    }

    /// <summary>Base of a plug-in's runtime class.</summary>
    public abstract class AmRuntime
    {
    }

    /// <summary>A step's settings as the task file gives them.</summary>
    public class AmlParam
    {
        private readonly JObject step;

        public AmlParam(JObject step)
        {
            this.step = step;
        }

        public string GetString(string name)
        {
            return step.GetValue(name, StringComparison.OrdinalIgnoreCase)?.ToString();
        }

        /// <summary>The step's child objects of type T, listed under the type's name.</summary>
        public List<T> GetObjects<T>()
        {
            var items = step[typeof(T).Name] as JArray;
            return items == null ? new List<T>() : items.ToObject<List<T>>();
        }
    }

    public class RuntimeEventArgs : EventArgs
    {
        public object Binder { get; set; }
        public AmlParam Parameters { get; set; }
    }

    public class ExecuteArgs : RuntimeEventArgs
    {
    }

    /// <summary>A step's failure with its plug-in error code.</summary>
    public class ActivityException : Exception
    {
        public Enum Code { get; private set; }

        public ActivityException(Enum code, string format, params object[] args)
            : base(args == null || args.Length == 0 ? format : string.Format(format, args))
        {
            Code = code;
        }
    }

    /// <summary>Ends a step when its task is told to abort.</summary>
    public class AmAbortException : Exception
    {
        public AmAbortException() : base("The task was aborted.")
        {
        }
    }

    /// <summary>The task that runs a step: its open sessions.</summary>
    public class TaskAction
    {
        public Dictionary<string, object> Sessions { get; } = new Dictionary<string, object>();
    }

    /// <summary>Base of every activity's runtime; the task runner sets Task before the step.</summary>
    public abstract class ActivityRuntime
    {
        internal TaskRunner Task { get; set; }

        protected internal abstract void ExecuteStep(ExecuteArgs arg);

        public int Progress { get; set; }

        public TaskAction Action
        {
            get { return Task.Action; }
        }

        public bool IsTaskAborting
        {
            get { return Task.IsAborting; }
        }

        public void PumpMessages()
        {
            Thread.Sleep(1);
        }

        protected void Log(string format, params object[] args)
        {
            Task.Write(args == null || args.Length == 0 ? format : string.Format(format, args));
        }

        /// <summary>Runs the action; an ActivityException from it becomes a warning and the step goes on.</summary>
        protected void Muffle(System.Action action)
        {
            try
            {
                action();
            }
            catch (ActivityException e)
            {
                Task.Warnings.Add(e);
                Task.Write("warning " + e.Code + ": " + e.Message);
            }
        }

        protected void CreateDataset(string name, DataSet dataset)
        {
            Task.Datasets[name] = dataset;
            Task.Write("dataset " + name + ":" + Environment.NewLine + dataset);
        }

        protected void UpdateVariable(string name, object value)
        {
            Task.Variables[name] = value;
            Task.Write("variable " + name + " = " + value);
        }

        /// <summary>Replaces each %name% with the value of that task variable.</summary>
        protected internal string Evaluate(string text)
        {
            if (text == null)
                return null;
            return Regex.Replace(text, "%([^%]+)%", m =>
            {
                object value;
                return Task.Variables.TryGetValue(m.Groups[1].Value, out value) ? Convert.ToString(value) : m.Value;
            });
        }

        /// <summary>The stand-in keeps passwords as they were typed.</summary>
        protected string Decrypt(string text)
        {
            return text;
        }
    }
}
