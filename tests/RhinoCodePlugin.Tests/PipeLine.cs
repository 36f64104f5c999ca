using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RhinoCodePlugin.Tests
{
    static class PipeLine
    {
        /// <summary>
        /// Sends one line to the named pipe and returns the line it answers, or null when it
        /// closes without one.
        /// </summary>
        public static string Send(string pipeName, string line)
        {
            using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
            {
                pipe.Connect(5000);
                var writer = new StreamWriter(pipe);
                writer.WriteLine(line);
                writer.Flush();
                var read = Task.Run(() => new StreamReader(pipe).ReadLine());
                return read.Wait(TimeSpan.FromSeconds(10)) ? read.Result : throw new TimeoutException(line);
            }
        }

        public const string Status = "{\"$type\":\"status\",\"$meta\":{\"version\":\"1.0\"}}";

        public static string Script(string location) =>
            "{\"$type\":\"script\",\"$meta\":{\"version\":\"1.0\"},\"location\":\"" + location + "\"}";
    }
}
