// Stand-in for the host application's SDK: plug-ins. The host hands each plug-in assembly to
// LoadPlugIns, which creates its PlugIn classes and its commands, and calls ShutdownPlugIns at
// exit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Rhino.Commands;

namespace Rhino.PlugIns
{
    public enum PlugInLoadTime
    {
        WhenNeeded,
        AtStartup
    }

    public enum LoadReturnCode
    {
        Success,
        ErrorShowDialog,
        ErrorNoDialog
    }

    public abstract class PlugIn
    {
        static readonly List<PlugIn> s_plugIns = new List<PlugIn>();

        bool _loaded;
        bool _failed;

        /// <summary>
        /// A plug-in loaded when needed is loaded before its first command runs.
        /// </summary>
        public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

        protected virtual LoadReturnCode OnLoad(ref string errorMessage)
        {
            return LoadReturnCode.Success;
        }

        protected virtual void OnShutdown()
        {
        }

        /// <summary>
        /// Host entry point: creates every PlugIn class of assembly and, once each, the commands
        /// of the assembly (owned by its first plug-in), then loads the plug-ins that load at
        /// startup. Returns the plug-ins created: none for an assembly that is not a plug-in.
        /// </summary>
        public static IList<PlugIn> LoadPlugIns(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException xcp)
            {
                types = xcp.Types.Where(t => t != null).ToArray();
            }

            var created = CreateAll<PlugIn>(types, "plug-in");
            if (created.Count == 0)
            {
                return created;
            }

            foreach (var command in CreateAll<Command>(types, "command"))
            {
                Command.Register(command, created[0]);
            }

            s_plugIns.AddRange(created);
            foreach (var plugIn in created.Where(p => p.LoadTime == PlugInLoadTime.AtStartup))
            {
                plugIn.EnsureLoaded();
            }
            return created;
        }

        /// <summary>
        /// An instance of each concrete type of types that is a T; one that fails is reported and
        /// left out.
        /// </summary>
        static List<T> CreateAll<T>(Type[] types, string kind)
        {
            var created = new List<T>();
            foreach (var type in types.Where(t => !t.IsAbstract && typeof(T).IsAssignableFrom(t)))
            {
                try
                {
                    created.Add((T)Activator.CreateInstance(type, true));
                }
                catch (Exception xcp)
                {
                    RhinoApp.WriteLine($"Unable to create {kind} {type.FullName}: {xcp}");
                }
            }
            return created;
        }

        public Command[] GetCommands() => Command.Of(this).ToArray();

        /// <summary>
        /// Host entry point: shuts every loaded plug-in down.
        /// </summary>
        public static void ShutdownPlugIns()
        {
            foreach (var plugIn in s_plugIns.Where(p => p._loaded))
            {
                try
                {
                    plugIn.OnShutdown();
                }
                catch (Exception xcp)
                {
                    RhinoApp.WriteLine($"Plug-in {plugIn.GetType().FullName} failed to shut down: {xcp}");
                }
            }
        }

        /// <summary>
        /// Loads the plug-in on first call; false when it failed to load, now or before.
        /// </summary>
        internal bool EnsureLoaded()
        {
            if (_loaded || _failed)
            {
                return _loaded;
            }

            var errorMessage = string.Empty;
            try
            {
                _loaded = OnLoad(ref errorMessage) == LoadReturnCode.Success;
            }
            catch (Exception xcp)
            {
                errorMessage = xcp.ToString();
            }
            _failed = !_loaded;
            if (_failed)
            {
                RhinoApp.WriteLine($"Unable to load plug-in {GetType().FullName}: {errorMessage}");
            }
            return _loaded;
        }
    }
}
