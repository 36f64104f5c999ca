/*
 * Runs an RCRPipeServer inside the test process on a document opened with
 * RhinoDoc.OpenDocument(null) and sends it requests through PipeLine.Send. Replies come back at
 * once, but queued work runs only when a test raises RhinoApp's Idle event through reflection, and
 * its effects are checked in the RhinoCode.Logger text. The server is started once, in a static
 * field, and all the tests share it.
 */
using System;
using System.IO.Pipes;
using System.Text.Json;

using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Logging;

using RhinoCodePlugin.Remote.Server;

using Xunit;

namespace RhinoCodePlugin.Tests
{
    public class ServerRuleTests
    {
        /// <summary>
        /// A static initializer runs once for the class, so every test talks to the same server and
        /// pipe.
        /// </summary>
        static readonly RCRPipeServer s_server = StartServer();

        static RCRPipeServer StartServer()
        {
            // Opens a document so that status replies have an active document, whose title
            // "Untitled" is checked later.
            RhinoDoc.OpenDocument(null);
            var server = new RCRPipeServer();
            server.Start();
            return server;
        }

        static void RaiseIdle()
        {
            // Reads the private static delegate behind RhinoApp.Idle and calls it; the field is
            // null when nothing is subscribed, hence the null-conditional call.
            var idle = (EventHandler)typeof(RhinoApp).GetField("Idle", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            idle?.Invoke(null, EventArgs.Empty);
        }

        static string Send(string line) => PipeLine.Send(s_server.PipeInfo.Name, line);

        [Fact]
        public void Dispatch_StatusScriptCommandAndNotARequest()
        {
            var status = JsonDocument.Parse(Send(PipeLine.Status)).RootElement;
            Assert.Equal(s_server.PipeInfo.ProcessId, status.GetProperty("processId").GetInt32());

            var command = JsonDocument.Parse(Send("{\"$type\":\"command\",\"command\":\"Line\"}")).RootElement;
            // A command request is answered at once with an "exec" reply, while the command itself
            // waits for Idle.
            Assert.Equal("exec", command.GetProperty("$type").GetString());

            // a line that is no request gets no answer, and the server goes on
            Assert.Null(Send("{\"$type\":\"bogus\"}"));
            // A status reply after the bogus line shows that the server still serves.
            Assert.Equal("status", JsonDocument.Parse(Send(PipeLine.Status)).RootElement.GetProperty("$type").GetString());

            RaiseIdle();
            // After Idle, the log names the request class that was processed.
            Assert.Contains("RhinoCode server processing request: RhinoCodePlugin.Remote.Api.Requests.CommandExecRequest", RhinoCode.Logger.Read());
        }

        [Fact]
        public void Serve_GoesOnAfterAClientLeavesOrNoDocumentIsActive()
        {
            // a client that leaves before sending a line
            using (var pipe = new NamedPipeClientStream(".", s_server.PipeInfo.Name, PipeDirection.InOut))
                pipe.Connect(5000);

            // a status request while no document is active
            var activeDoc = typeof(RhinoDoc).GetProperty(nameof(RhinoDoc.ActiveDoc));
            var doc = activeDoc.GetValue(null);
            // ActiveDoc is cleared through reflection and restored in the finally block, so later
            // tests get their document back.
            activeDoc.SetValue(null, null);
            try
            {
                var status = JsonDocument.Parse(Send(PipeLine.Status)).RootElement;
                // With no active document, the activeDoc object carries no title.
                Assert.False(status.GetProperty("activeDoc").TryGetProperty("title", out _));
            }
            finally
            {
                activeDoc.SetValue(null, doc);
            }
            Assert.Equal("Untitled", JsonDocument.Parse(Send(PipeLine.Status)).RootElement.GetProperty("activeDoc").GetProperty("title").GetString());
        }

        [Fact]
        public void Queue_OneJobPerIdle()
        {
            Assert.Equal("script", JsonDocument.Parse(Send(PipeLine.Script("/tmp/first.none"))).RootElement.GetProperty("$type").GetString());
            Send(PipeLine.Script("/tmp/second.none"));

            RaiseIdle();
            // Two queued scripts: the first Idle runs only the first, and the next Idle runs the
            // second.
            Assert.Contains("running script at /tmp/first.none", RhinoCode.Logger.Read());
            Assert.DoesNotContain("running script at /tmp/second.none", RhinoCode.Logger.Read());
            RaiseIdle();
            Assert.Contains("running script at /tmp/second.none", RhinoCode.Logger.Read());
        }

        [Fact]
        public void Logger_KeepsWhatIsAtOrAboveItsLevel()
        {
            var logger = RhinoCode.Logger;
            var level = logger.Level;
            string raised = null;
            EventHandler<LoggerWriteEventArgs> onLogged = (s, e) => raised = e.Message;
            logger.MessageLogged += onLogged;
            try
            {
                // At Warn, an Info message is neither raised nor recorded, while a Warn message is
                // both.
                logger.Level = LogLevel.Warn;
                logger.Info("below the level");
                Assert.Null(raised);
                logger.Warn("at the level");
                Assert.Equal("at the level", raised);
                Assert.DoesNotContain("below the level", logger.Read());
                Assert.Contains("at the level", logger.Read());
            }
            finally
            {
                // The logger is shared, so its level and the handler are restored for the other
                // tests.
                logger.Level = level;
                logger.MessageLogged -= onLogged;
            }
        }
    }
}
