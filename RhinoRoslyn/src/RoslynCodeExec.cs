using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;

namespace RhinoRoslyn
{
    /// <summary>
    /// Shared compile-and-run logic for C# and Visual Basic scripts; the language is fixed by the
    /// code type and its language version type.
    /// </summary>
    abstract class RoslynCodeExec<TCode, TLangVersion> : Executor<TCode> where TCode : RoslynCode<TLangVersion>
    {
        public override TraceFunctionDelegate TraceFunction { get; set; }

        /// <summary>
        /// Loads every resolved reference into the process before building, so the compiled script
        /// can bind to them at run time; the build resolves them again and reports those it cannot
        /// resolve. On a failed build the diagnostics go onto the code and the cache is left null.
        /// </summary>
        bool CreateCache(ExecConfigs configs, TCode code, out RoslynCompileCache cache)
        {
            var debug = configs.Get("DEBUG", "FALSE") == "TRUE";
            var diagnostics = new List<Diagnostic>();
            var resolveDiagnostics = new List<Diagnostic>();

            var path = code.Storage?.Uri;

            foreach (var refPath in RoslynCodeBuilder<TCode, TLangVersion>.ResolveReferences(code, ref resolveDiagnostics))
            {
                string errorMessage;
                // A reference that fails to load is recorded as a diagnostic but does not stop the
                // build; the build itself decides whether the script can compile.
                if (!LoadAssemblyFrom(refPath, out errorMessage))
                {
                    diagnostics.Add(new AssemblyLoadError(refPath, errorMessage, path));
                }
            }

            var assembly = RoslynCodeBuilder<TCode, TLangVersion>.Build(code, ref diagnostics, debug);

            if (assembly != null)
            {
                cache = new RoslynCompileCache
                {
                    Signature = code.Text.Signature,
                    CompiledAssembly = assembly
                };
                return true;
            }

            cache = null;
            code.Diagnostics = diagnostics;
            return false;
        }

        /// <summary>
        /// Reuses the compiled assembly while the text signature is unchanged and caching is
        /// allowed, so an unedited script is not rebuilt on every run.
        /// </summary>
        public override bool Execute(ExecConfigs configs, TCode code)
        {
            RoslynCompileCache cache;

            // Get the cached program or update cache
            if (configs.AllowCaching && code.CompileCache != null && code.CompileCache.Signature == code.Text.Signature)
                cache = code.CompileCache;
            else if (CreateCache(configs, code, out cache))
            {
                code.CompileCache = cache;
            }
            else
                return false;

            // Console streams are process-wide, so the originals are kept and restored in the
            // finally block even when the script throws.
            var originOut = Console.Out;
            var originIn = Console.In;

            if (configs.StandardInput != null)
                Console.SetIn(new StreamReader(configs.StandardInput));

            if (configs.StandardOutput != null)
                Console.SetOut(new StreamWriter(configs.StandardOutput) { AutoFlush = true });

            MethodInfo method = null;
            Type type = null;
            // Only the first exported type is inspected; a Main on any later type is never found.
            foreach (var t in cache.CompiledAssembly.GetExportedTypes())
            {
                method = t.GetMethod("Main");
                type = t;
                break;
            }

            var success = true;
            var diagnostics = new List<Diagnostic>();
            var fileStorage = code.Storage as Rhino.Runtime.Code.Storage.FileStorage;
            string filePath = fileStorage != null ? fileStorage.FilePath : string.Empty;
            try
            {
                // A compiled entry point, such as top-level statements, takes precedence over a
                // public Main on the first exported type; it gets empty args only if it takes them.
                if (cache.CompiledAssembly.EntryPoint != null)
                {
                    var entryPoint = cache.CompiledAssembly.EntryPoint;
                    entryPoint.Invoke(null, entryPoint.GetParameters().Length == 0 ? new object[] { } : new object[] { new string[] { } });
                }
                else if (method != null)
                {
                    // The fallback Main is an instance method, so the type needs a public
                    // parameterless constructor.
                    var methodObj = Activator.CreateInstance(type);
                    method.Invoke(methodObj, new object[] { });
                }
                else
                {
                    diagnostics.Add(new MissingEntryPoint(filePath));
                    success = false;
                }
            }
            catch (Exception e)
            {
                // Reflection wraps the script's own exception in the inner exception, so that one
                // is reported when present.
                var error = e.InnerException ?? e;
                var perr = configs.StandardError != null ? new StreamWriter(configs.StandardError) : Console.Error;
                perr.WriteLine(error.Message + "\n" + error.StackTrace);
                perr.Flush();
                success = false;
            }
            finally
            {
                Console.SetIn(originIn);
                Console.SetOut(originOut);
            }

            // On success this replaces any earlier diagnostics with an empty list.
            code.Diagnostics = diagnostics;
            return success;
        }

        public override bool Restart() => true;

        /// <summary>
        /// Returns false with the exception text when loading throws; on success the error message
        /// stays empty.
        /// </summary>
        static bool LoadAssemblyFrom(string filePath, out string errorMessage)
        {
            RhinoCode.Logger.Info($"Loading dotnet assembly @ {filePath}");
            errorMessage = string.Empty;
            try
            {
                var assembly = Assembly.LoadFile(filePath);
                if (assembly is not null)
                    return true;
            }
            catch (Exception e)
            {
                errorMessage = e.Message + "\n" + e.StackTrace;
            }
            return false;
        }
    }

    class RoslynCodeExecCS : RoslynCodeExec<RoslynCodeCS, Microsoft.CodeAnalysis.CSharp.LanguageVersion> { }

    class RoslynCodeExecVB : RoslynCodeExec<RoslynCodeVB, Microsoft.CodeAnalysis.VisualBasic.LanguageVersion> { }
}
