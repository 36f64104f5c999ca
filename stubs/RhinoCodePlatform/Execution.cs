// Stand-in for the host application's scripting platform: how a code is run.
using System.Collections.Generic;
using System.IO;

namespace Rhino.Runtime.Code.Execution
{
    public enum ExecResult { Ran, Running, SaveError, Error }

    /// <summary>
    /// Streams and settings for one run; a stream left null keeps the console's.
    /// </summary>
    public class ExecConfigs
    {
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public bool AllowCaching { get; set; } = true;
        public Stream StandardInput { get; set; }
        public Stream StandardOutput { get; set; }
        public Stream StandardError { get; set; }
        /// <summary>
        /// Folders a language looks in first for what a code imports.
        /// </summary>
        public List<string> SearchPaths { get; } = new List<string>();

        public string Get(string key, string defaultValue) => _values.TryGetValue(key, out var value) ? value : defaultValue;
        public void Set(string key, string value) => _values[key] = value;
    }

    public delegate void TraceFunctionDelegate(object frame, string eventName);

    public interface IExecutor<TCode> where TCode : Code
    {
        TraceFunctionDelegate TraceFunction { get; set; }
        bool Execute(ExecConfigs configs, TCode code);
        bool Restart();
    }

    public abstract class Executor<TCode> : IExecutor<TCode> where TCode : Code
    {
        public abstract TraceFunctionDelegate TraceFunction { get; set; }
        public abstract bool Execute(ExecConfigs configs, TCode code);
        public abstract bool Restart();
    }
}
