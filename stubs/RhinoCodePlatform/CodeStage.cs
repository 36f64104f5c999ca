// Stand-in for the host application's scripting platform: the stage file of a code, a copy of its
// text in the temp folder that file-reading tools (linters, formatters) work on.
using System.IO;
using System.Text;

using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
    public abstract partial class Code
    {
        public FileStorage StageStorage { get; private set; }

        void WriteStage()
        {
            var extension = (Language.StorageFilter as StorageExtensionFilter)?.DefaultExtension ?? "txt";
            var folder = Path.Combine(Path.GetTempPath(), "rhinocode-stage");
            Directory.CreateDirectory(folder);
            StageStorage ??= new FileStorage(Path.Combine(folder, $"{Id:N}.{extension}"));
            File.WriteAllText(StageStorage.FilePath, Text, new UTF8Encoding(false));
        }

        /// <summary>
        /// The stage file's text, as a tool may have rewritten it.
        /// </summary>
        public string ReadStage() => File.ReadAllText(StageStorage.FilePath);
    }
}
