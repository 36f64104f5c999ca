/*
 * Gives CPython scripts diagnostics, completion and formatting by starting a Python
 * language-server script in an interpreter on a background task and talking to it over a named
 * pipe with a small HTTP-like text protocol. BeginServerAsync first waits for the stubbler to
 * settle, then launches the script and routes its stdout and stderr to the Rhino logger through
 * ServerLogger. Diagnose, Complete and Format each stage the script and POST a JSON payload
 * holding the staged file's path, then block on the reply and deserialize it. Request errors are
 * logged, and the caller gets an empty or unchanged result instead. EndServerAsync sends a DELETE
 * only once the shared started flag is set.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.IO.Pipes;
using System.Collections.Generic;
using System.Linq;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Diagnostics;



namespace RhinoCPython
{

    /// <summary>
    /// The CPython pipe server
    /// <para>Manages and defines communication with a python server instance</para>
    /// <para>Serves as the LSP client that lints, autocompletes, and formats your Python scripts.</para>
    /// </summary>
    class CPythonPipeServer<TCode> : EditorSupport<TCode> where TCode : CPythonCode
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed TCode type. This flag is set by
        /// BeginServerAsync and checked by EndServerAsync.
        /// </summary>
        private static bool s_serverInitd = false;
        private readonly CPythonRuntime _runtime;

        /// <summary>
        /// The pipe name carries the current process id, so process 4242 uses
        /// rhinocode_pyminilsp_4242.
        /// </summary>
        private static readonly NamedPipeClient s_client = new NamedPipeClient()
        {
            PipeName = $"rhinocode_pyminilsp_{System.Diagnostics.Process.GetCurrentProcess().Id}",
        };

        /// <summary>
        /// A relative path, resolved against the runtime by GetFile.
        /// </summary>
        private static readonly string s_pyminilspScript = Path.Combine("scripts", "pyminilsp_server.py");

        public CPythonPipeServer(CPythonRuntime runtime)
        {
            _runtime = runtime;
        }

        /// <summary>
        /// Start the LSP server
        /// </summary>
        /// <returns>True if LSP server has started.</returns>
        public async Task<bool> BeginServerAsync()
        {
            // Yield blocks on a background task until the stubbler has gone one second without
            // stubbing another assembly. Only then is the server started.
            await CPythonStubbler.Yield();

            // If the script is not found, no interpreter is started, but the flag is still set and
            // true is returned.
            var pyMiniLSPScript = _runtime.GetFile(s_pyminilspScript);
            if(pyMiniLSPScript != null)
            {
                // This task is not awaited. The server keeps running inside it while this method
                // returns at once.
                Task.Run(() => 
                {
                    using (dynamic scope = _runtime.Engine.NewInterpreter())
                    {
                        // ServerLogger objects are passed as the script's stdout and stderr, so
                        // its print output reaches the logger.
                        scope.RunScope("__pyminilsp__", pyMiniLSPScript,
                            stdout: new ServerLogger(msg => 
                        {
                            const string DEBUG = "/DEBUG ";
                            // A message such as "/DEBUG ready" is logged at Debug level as
                            // "ready". Replace removes every occurrence of the marker, not just
                            // the leading one.
                            if(msg.StartsWith(DEBUG))
                            {
                                msg = msg.Replace(DEBUG, "");
                                RhinoCode.Logger.Debug(msg);
                            }
                            else
                            {
                                RhinoCode.Logger.Info(msg);
                            }

                        })
                        , stderr: new ServerLogger(msg => 
                        {
                            // Everything the server writes to stderr is logged at Debug level.
                            RhinoCode.Logger.Debug(msg);
                        }));
                    }

                });
            }
            // The assignment both sets the shared flag and returns true.
            return s_serverInitd = true;
        }

        /// <summary>
        /// End the LSP server
        /// </summary>
        public async Task<bool> EndServerAsync()
        {
            // If no server was started, this returns false without opening the pipe.
            if(!s_serverInitd)
                return false;

            return await Task.Run(() => 
            {
                try
                {
                    // The DELETE has an empty URI and payload. Any failure, including a connect
                    // timeout, is logged and turns into false.
                    var result = s_client.DeleteAsync(string.Empty, string.Empty);
                    result.GetAwaiter().GetResult();
                    return true;
                }
                catch (Exception ex)
                {
                    RhinoCode.Logger.Error("Error shutting down python language server | " + ex.Message + "\n" + ex.StackTrace);
                    return false;
                }
            });
        }

        #region Json definitions for python computed diagnostics

        /// <summary>
        /// Each element of the JSON array returned by /diagnose; the attributes map the reply's
        /// snake_case keys.
        /// </summary>
        public class PyDiag
        {
            [System.Text.Json.Serialization.JsonPropertyName("filename")]
            public string FileName {set; get;}

            [System.Text.Json.Serialization.JsonPropertyName("lineno")]
            public int Line {set; get;}

            [System.Text.Json.Serialization.JsonPropertyName("column")]
            public int Column {set; get;}

            [System.Text.Json.Serialization.JsonPropertyName("code")]
            public string Code {set; get;}

            [System.Text.Json.Serialization.JsonPropertyName("message")]
            public string Message {set; get;}
        }

        /// <summary>
        /// Each element of the /autocomplete reply array; Complete keeps only Name.
        /// </summary>
        public class PyComplete
        {
            [System.Text.Json.Serialization.JsonPropertyName("name")]
            public string Name {set; get;}

            [System.Text.Json.Serialization.JsonPropertyName("full_name")]
            public string FullName {set; get;}

            [System.Text.Json.Serialization.JsonPropertyName("module_name")]
            public string ModuleName {set; get;}

            [System.Text.Json.Serialization.JsonPropertyName("complete")]
            public string Complete {set; get;}

            [System.Text.Json.Serialization.JsonPropertyName("description")]
            public string Description {set; get;}

            [System.Text.Json.Serialization.JsonPropertyName("docstring")]
            public string DocString {set; get;}

            [System.Text.Json.Serialization.JsonPropertyName("type")]
            public string Type {set; get;}
        }

        /// <summary>
        /// The reply shape of /format.
        /// </summary>
        public class PyFormat
        {
            [System.Text.Json.Serialization.JsonPropertyName("changed")]
            public bool Changed {set; get;}
        }

        #endregion

        public override IEnumerable<Diagnostic> Diagnose(TCode code, EditorDiagnoseOptions options, CancellationToken token)
        {
            // The payload carries only the staged file's path, so staging must happen first or the
            // server sees stale text.
            code.Stage(); // ensure staged

            var diagnostics = new List<Diagnostic>();
            // The StubsRoot getter throws if the stubbler was never activated. This line is
            // outside the try, so that exception reaches the caller.
            var paths = new List<string>() { CPythonStubbler.StubsRoot };
            paths.AddRange(_runtime.ScriptPaths); // append
            var payload_doc = new Dictionary<string, dynamic>()
            {
                ["script"] = code.StageStorage.FilePath,
                ["paths"] = paths
            };

            // This produces, for example, {"script":"<staged path>","paths":["<stubs root>",
            // ...]}.
            var payload = JsonSerializer.Serialize(payload_doc);
            try
            {
                var result = s_client.PostAsync("/diagnose", payload);
                
                // Blocks until the reply arrives. An empty reply makes Deserialize throw, and a
                // "null" reply makes the loop throw; both are caught below.
                foreach (PyDiag diag in JsonSerializer.Deserialize<List<PyDiag>>(result.GetAwaiter().GetResult()))
                {
                    diagnostics.Add(new LintDiagnostic(diag.FileName, diag.Line, diag.Column, diag.Code, diag.Message));
                }
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error("Error parsing python diags | " + ex.Message + "\n" + ex.StackTrace);
            }
            // If parsing fails partway, the diagnostics added before the failure are still
            // returned.
            return diagnostics;
        }
        
        public override IEnumerable<string> Complete(TCode code, int position)
        {
            code.Stage(); // ensure staged

            List<string> completions = new List<string>();
            var paths = new List<string>() { CPythonStubbler.StubsRoot };
            paths.AddRange(_runtime.ScriptPaths); // append
            var payload_doc = new Dictionary<string, dynamic>()
            {
                ["script"] = code.StageStorage.FilePath,
                ["position"] = position,
                ["paths"] = paths
            };

            var payload = JsonSerializer.Serialize(payload_doc);
            try
            {
                var task = s_client.PostAsync($"/autocomplete", payload);
                var result = task.GetAwaiter().GetResult();

                // A null or empty reply leaves the list empty rather than attempting to parse.
                if(result != null && !string.IsNullOrEmpty(result))
                {
                    // Only the bare name of each completion reaches the editor.
                    completions = JsonSerializer.Deserialize<List<PyComplete>>(result)
                    .Select(x => {
                        return x.Name;
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error("Error parsing python autocompletes | " + ex.Message + "\n");
            }

            return completions;
        }

        /// <summary>
        /// These flags advertise the three features this class overrides.
        /// </summary>
        public override EditorSupportCapabilities Capabilities { get; } = new EditorSupportCapabilities()
        {
            Diagnostics = true,
            Completion = true,
            Formatting = true,
        };

        public override string Format(TCode code, EditorFormatOptions opts, CancellationToken token)
        {
            // note - there isn't a way to "cancel" the formating request, 
            // so we have to hope that Black will be fast enough


            code.Stage(); // ensure staged

            // Format sends only the script path, with no paths list.
            var payload_doc = new Dictionary<string, dynamic>()
            {
                ["script"] = code.StageStorage.FilePath
            };

            var payload = JsonSerializer.Serialize(payload_doc);
            try
            {
                var result = s_client.PostAsync($"/format", payload);
                var formatted = JsonSerializer.Deserialize<PyFormat>(result.GetAwaiter().GetResult());
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error("Error formatting script | " + ex.Message + "\n" + ex.StackTrace);
            }

            // The result is re-read from the stage, so formatting appears only if the staged file
            // itself has changed after the request.
            return code.ReadStage();
        }

        #region mini named pipe client communication

        /// <summary>
        /// A write-only Stream that Python can use as a file. Each write is decoded to a string and
        /// handed to the action.
        /// </summary>
        public class ServerLogger : Stream, IDisposable
        {
            private readonly Action<string> _writer;

            public Encoding OutputEncoding {get; set;} = System.Text.Encoding.UTF8;

            public ServerLogger(Action<string> writeAction)
            {
                _writer = writeAction;
            }

            #region Stream overriding (necessary for "file-like" write() and flush())

            public override bool CanRead => false;
            public override bool CanWrite => true;
            public override bool CanSeek => false;
            /// <summary>
            /// Seeking, length and reading are unsupported and throw.
            /// </summary>
            public override long Length => throw new NotImplementedException();
            public override long Position { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotImplementedException();
            public override void SetLength(long value) => throw new NotImplementedException();
            /// <summary>
            /// Nothing is buffered, so Flush has nothing to do.
            /// </summary>
            public override void Flush() => _ = string.Empty;
            public override int Read(byte[] buffer, int offset, int count) => throw new NotImplementedException();

            #endregion

            #region Required for IPython.Stream

            /// <summary>
            /// The lowercase isatty, flush and write give the object the methods Python expects of
            /// a file.
            /// </summary>
            public bool isatty() => false;
            public void flush() => Flush();

            public void write(string content)
            {
                // Text is encoded with OutputEncoding, but Write always decodes as UTF-8. With the
                // default UTF-8 encoding, the string comes back unchanged.
                var bytes = this.OutputEncoding.GetBytes(content);
                Write(bytes, 0, bytes.Length);
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                _writer(System.Text.Encoding.UTF8.GetString(buffer, offset, count));
            }
            #endregion
        }

        // just something to "work" as a simple http server
        private class NamedPipeClient
        {
            public string PipeName { get; set; }

            public Task<string> GetAsync(string requestUri, string payload)
            {
                return RequestAsync("GET", requestUri, payload);
            }

            public Task<string> PostAsync(string requestUri, string payload)
            {
                return RequestAsync("POST", requestUri, payload);
            }

            public Task<string> PutAsync(string requestUri, string payload)
            {
                return RequestAsync("PUT", requestUri, payload);
            }

            public Task<string> DeleteAsync(string requestUri, string payload)
            {
                return RequestAsync("DELETE", requestUri, payload);

            }

            /// <summary>
            /// Each request uses a fresh connection, sends one request and reads one reply, then
            /// disposes the pipe.
            /// </summary>
            public Task<string> RequestAsync(string verb, string requestUri, string payload)
            {
                // A new connection is opened and disposed per request. Connect gives up when the
                // server's pipe does not exist within ten seconds.
                using var clientStream = new NamedPipeClientStream(
                    ".", 
                    this.PipeName, 
                    PipeDirection.InOut
                );

                // Throws TimeoutException if no server pipe accepts within 10000 ms.
                clientStream.Connect(10000);
                
                using StreamWriter writer = new StreamWriter(clientStream) 
                { 
                    AutoFlush = true 
                };

                // The frame is the verb and URI on one line, then the payload, then a blank line,
                // e.g. "POST /diagnose\n{...}\n\n".
                var data = $"{verb} {requestUri}\n{payload}\n\n";
                writer.Write(data);

                var buffer = new byte[65536];
                var document = new StringBuilder();
                // Message mode lets IsMessageComplete mark the end of one reply. Replies larger
                // than the 64 KiB buffer are read in several chunks.
                // Elsewhere pipes are sockets without messages: the server ends a reply by closing.
                var messageMode = Rhino.Runtime.HostUtils.RunningOnWindows;
                if (messageMode)
                    clientStream.ReadMode = PipeTransmissionMode.Message;
                int bytesRead;
                // Read returns 0 once the server closes its end, which ends the loop.
                while ((bytesRead = clientStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Each chunk is decoded as ASCII, so any byte above 127 becomes '?'.
                    document.Append(Encoding.ASCII.GetString(buffer, 0, bytesRead));
                    if (messageMode && clientStream.IsMessageComplete)
                    {
                        break;
                    }
                }
                // All work has already run synchronously, so the returned task is already
                // complete.
                return Task.FromResult<string>(document.ToString());
            }
        }
        #endregion
    }
}
