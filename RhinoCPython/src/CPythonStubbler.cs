using System;
using System.Reflection;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using System.Security.Policy;

using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Logging;
using System.Timers;
using System.Threading.Tasks;

namespace RhinoCPython
{
    static class CPythonStubbler
    {
        /// <summary>
        /// Null until ActivateStubbler runs. The StubsRoot getter throws before then instead of
        /// handing out a null path.
        /// </summary>
        static string s_stubsRoot = null;
        public static string StubsRoot
        {
            get
            {
                if(s_stubsRoot == null)
                {
                    throw new System.Exception("Stubbler is not yet activated");
                }
                else
                {
                    return s_stubsRoot;
                }
            }
            private set
            {
                s_stubsRoot = value;
            }
        }

        static Stubbler s_stubbler;

        /// <summary>
        /// One-second quiet period. Each newly loaded assembly restarts it, and the first elapse
        /// marks stubbing as settled.
        /// </summary>
        static System.Timers.Timer s_stubsTimer = new System.Timers.Timer(1000);

        static readonly ManualResetEvent s_isInitd = new ManualResetEvent(false);

        public static void ActivateStubbler(CPythonRuntime runtime)
        {
            var version = RhinoApp.Version;
            // Stubs are keyed by Major.Minor.Build of the application, for example 8.4.24044. Each
            // application build gets its own stub folder and config entry.
            var target = $"{version.Major}.{version.Minor}.{version.Build}";

            StubsRoot = Path.Combine(runtime.RuntimeDirectory, "site-stubs", target);
            
            if (!Directory.Exists(StubsRoot))
            {
                Directory.CreateDirectory(StubsRoot);
            }

            s_stubbler = new Stubbler(
                StubsRoot,
                target,
                new Regex[]{
                    new Regex("^mscorlib"),
                    new Regex(@"^System\..+"),
                    new Regex(@"^Microsoft\..+"),
                    new Regex(@"^Rhino.+")
                    },
                new Regex[]{},
                runtime.Configs,
                RhinoCode.Logger
            );

            // the more we can compile & cache before users call __builtins__.__import__
            // the better the initial import-call timing will be

            // first stub out all builtin's, they are garunteed to exist
            RhinoCode.Logger.Info("Building stubs for system types");
            // BuildStubsAsync is async void, so these calls return at their first await. Many stub
            // builds then run concurrently on pool threads.
            s_stubbler.BuildStubsAsync(typeof(object).Assembly);

            // second, build out already loased assemblies - since plugins are loaded on
            // rhino's entry, this is technically checking ALL plugins installed and loaded
            RhinoCode.Logger.Info("Building stubs for all loaded assemblies");
            var loadedAssms = AppDomain.CurrentDomain.GetAssemblies();
            foreach(var assm in loadedAssms)
            {
                s_stubbler.BuildStubsAsync(assm);
            }

            // The timer starts only after every already-loaded assembly has been queued. It
            // measures a quiet period, not completion of the queued builds.
            s_stubsTimer.Elapsed += OnAssemblyStubbed;
            s_stubsTimer.Start();

            // lastly, prepare for any assemblies that are loaded after Rhino is entered
            // (for example, typically via ATOM, a CPython plugin typically interfaces with
            // newly created Rhino-based plugins)
            AppDomain.CurrentDomain.AssemblyLoad += AssemblyStubbler;
        }

        public static Task<bool> Yield()
        {
            // Occupies a pool thread until the event is set. The event is never reset, so later
            // callers return immediately.
            return Task.Run(() => { return s_isInitd.WaitOne(); });
        }

        static void OnAssemblyStubbed(object sender, ElapsedEventArgs e)
        {
            // Stops the timer so settling is signalled once per quiet period and the timer does
            // not fire again every second.
            s_stubsTimer.Stop();
            s_isInitd.Set(); // stubbler has settled
        }

        static void AssemblyStubbler(object sender, AssemblyLoadEventArgs args)
        {
            s_stubsTimer.Stop();
            s_stubbler.BuildStubsAsync(args.LoadedAssembly);
            s_stubsTimer.Start();
        }
    }
    class Stubbler
    {
        public string StubsRoot { get; }
        readonly Regex[] _include;
        readonly Regex[] _exclude;
        readonly CPythonConfigs _configs;
        readonly ILogger _logger;
        readonly StubTarget _stubTarget;
        /// <summary>
        /// Guards the stub records and their store, which concurrent builds share.
        /// </summary>
        readonly object _stubsLock = new object();

        public Stubbler(
            string rootPath, 
            string target, 
            Regex[] includes, 
            Regex[] excludes, 
            CPythonConfigs configs, 
            ILogger logger)
        {
            StubsRoot = rootPath;
            _include = includes;
            _exclude = excludes;
            _configs = configs;
            _logger = logger;
            
            // Reuses the stored record for this application version so earlier stub builds are
            // recognised. Otherwise a fresh target is added to the configs.
            var targStub = _configs.StubTargets.Find((StubTarget st) => { return st.Name == target ; });
            if(targStub != null)
            {
                _stubTarget = targStub;
            }
            else
            {
                _stubTarget = new StubTarget()
                {
                    Name = target
                };
                _configs.StubTargets.Add(_stubTarget);
            }
        }

        public async void BuildStubsAsync(Assembly assm)
        {
            // Dynamic and reflection-only assemblies have no loadable metadata to stub, so they
            // are skipped.
            if(assm.IsDynamic || assm.ReflectionOnly)
            {
                return;
            }

            var nameInfo = assm.GetName();
            var assmName = nameInfo.Name;
            var assmVer  = nameInfo.Version;
            
            // skip any exclusions
            if(!Array.Exists(_include, s => s.IsMatch(assmName)))
            {
                return;
            }

            // do not make any inclusions
            if(Array.Exists(_exclude, s => s.IsMatch(assmName)))
            {
                return;
            }

            lock(_stubsLock)
            {
                // check if we've already stubbed out this target / version
                var stub = _stubTarget.Stubs.Find(s => s.Name.Equals(assmName, StringComparison.OrdinalIgnoreCase)); 
                if(stub != null)
                {
                    if(stub.Version == assmVer.ToString())
                    {
                        _logger.Info($"Stubs already exist for {assmName}, Version={assmVer}");
                        return;
                    }
                    else
                    {
                        _stubTarget.Stubs.Remove(stub);
                    }
                }

                // The assembly is recorded before its build, so a second request for it (the core
                // library is queued twice) finds the record, and it stays recorded even when the
                // build throws, so a failed build is not retried for the same version.
                _stubTarget.Stubs.Add(new StubInfo(){
                    Name = assmName,
                    Version = assmVer.ToString()
                });
            }

            await Task.Run(() =>
            {
                try
                {
                    _logger.Info($"Building stubs for {assmName}, Version={assmVer}");
                    var stubTree = new StubsTree(assm);
                    stubTree.BuildStubs(StubsRoot);
                }
                catch(Exception ex)
                {
                    _logger.Error($"Error building stubs for {assmName}, Version={assmVer}" + " | " + ex.Message + ex.StackTrace);
                }
            });
            
            lock(_stubsLock)
                CPythonConfigs.StoreConfigs(_configs);
        }
    }
}
