// Stand-in for the host application's scripting platform: the entry point that keeps the logger
// and the language registry and runs a script file with the language that takes its extension.
using System;
using System.IO;
using System.Linq;

using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Logging;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
    public static class RhinoCode
    {
        public static ILogger Logger { get; } = new Logger();

        public static LanguageCollection Languages { get; } = new LanguageCollection();

        public static string UserProfile { get; } = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        /// <summary>
        /// Folder for the editor's own files; made on first use.
        /// </summary>
        public static string StagingDirectory
        {
            get
            {
                var path = Path.Combine(UserProfile, ".rhinocode");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Runs the file with the first registered language whose storage filter takes its
        /// extension, after restoring the packages it refers to; the diagnostics of the restore and
        /// of the run are logged, as the caller does not wait for a result.
        /// </summary>
        public static ExecResult RunScript(string path, ExecConfigs configs)
        {
            var storage = new FileStorage(path);
            var language = Languages.Query().FirstOrDefault(l => l.StorageFilter != null && l.StorageFilter.Accepts(storage));
            if (language is null)
            {
                Logger.Error($"No registered language can run \"{path}\"");
                return ExecResult.Error;
            }

            if (language.Status.CurrentState is not LanguageReadyState)
            {
                Logger.Error($"{language.Id.PrettyName} is not ready to run \"{path}\": {language.Status.CurrentState.Message}");
                return ExecResult.Error;
            }

            var code = language.CreateCode(storage);
            code.RestorePackages();
            foreach (var diagnostic in code.Diagnostics)
                Logger.Error(diagnostic.ToString());
            var result = code.Run(configs);
            foreach (var diagnostic in code.Diagnostics)
                Logger.Error(diagnostic.ToString());
            return result;
        }
    }
}
