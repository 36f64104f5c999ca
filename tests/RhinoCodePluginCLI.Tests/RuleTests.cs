/*
 * Tests, inside the test process, the remote API's JSON requests and responses, how pipe info is
 * read from a path, how CLI arguments are parsed, and how the client finds instances. Instances
 * are faked with TestPipeServer, and the client's GetInstances is checked to keep only the servers
 * that answer with a valid status.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using RhinoCodePlugin.Remote.Api;
using RhinoCodePlugin.Remote.Api.Requests;
using RhinoCodePlugin.Remote.Api.Responses;
using RhinoCodePlugin.Remote.Client;

using Xunit;

namespace RhinoCodePluginCLI.Tests
{
    public class RuleTests
    {
        [Fact]
        public void Request_TypeChosenByTag_UnknownNull_OtherVersionThrows()
        {
            var sent = new ScriptExecRequest { Location = "/tmp/a.py", Configs = "x" };
            // The $type tag picks the class on reading, so a round trip gives back a
            // ScriptExecRequest with its location.
            var read = Assert.IsType<ScriptExecRequest>(RemoteRequest.Deserialize(sent.Serialize()));
            Assert.Equal("/tmp/a.py", read.Location);

            Assert.IsType<RhinoStatusGetRequest>(RemoteRequest.Deserialize(new RhinoStatusGetRequest().Serialize()));
            // A request with no $meta block still reads.
            var command = Assert.IsType<CommandExecRequest>(RemoteRequest.Deserialize("{\"$type\":\"command\",\"command\":\"Line\"}"));
            Assert.Equal("Line", command.Command);

            // "exec" is not a request tag, so it reads as null. A status tag with version 2.0
            // throws a plain Exception, the exact type Assert.Throws requires.
            Assert.Null(RemoteRequest.Deserialize("{\"$type\":\"exec\",\"$meta\":{\"version\":\"1.0\"}}"));
            Assert.Throws<Exception>(() => RemoteRequest.Deserialize("{\"$type\":\"status\",\"$meta\":{\"version\":\"2.0\"}}"));
        }

        [Fact]
        public void Response_TypeChosenByTag_JobIdKept_UnknownNull_OtherVersionThrows()
        {
            // The fake server's status text reads as a RhinoStatusResponse with document title
            // Doc1.
            var status = Assert.IsType<RhinoStatusResponse>(RemoteResponse.Deserialize(TestPipeServer.Status(null)));
            Assert.Equal("Doc1", status.ActiveDocument.Title);

            var sent = new ScriptExecResponse();
            var read = Assert.IsType<ScriptExecResponse>(RemoteResponse.Deserialize(sent.Serialize()));
            Assert.Equal(sent.JobId, read.JobId);

            // An error response reads back as null through RemoteResponse.
            Assert.Null(RemoteResponse.Deserialize(new ErrorResponse { Message = "m" }.Serialize()));
            Assert.Throws<Exception>(() => RemoteResponse.Deserialize("{\"$type\":\"status\",\"$meta\":{\"version\":\"0.9\"}}"));
        }

        [Fact]
        public void PipeInfo_ParsesIdFromPath_InvalidThrows()
        {
            // From the path, the number after the last underscore is the process id, Name drops
            // the leading "CoreFxPipe_", and Location keeps the full path.
            var info = new RCPPipeInfo("/tmp/CoreFxPipe_rhinocode_remotepipe_4812");
            Assert.Equal(4812, info.ProcessId);
            Assert.Equal("rhinocode_remotepipe_4812", info.Name);
            Assert.Equal("/tmp/CoreFxPipe_rhinocode_remotepipe_4812", info.Location);

            // A path without a trailing id throws.
            Assert.Throws<Exception>(() => new RCPPipeInfo("rhinocode_remotepipe"));
        }

        [Fact]
        public void Args_FlagsAndValues()
        {
            // GetArgValue returns the argument after the given flag. --rhino is last, so it has no
            // value and gives null, as does an absent -j. -V alone sets PrintVersion.
            var args = new RCRPipeCLI.Args(new[] { "-v", "script", "/tmp/a.cs", "--rhino" });
            Assert.True(args.IsVerbose);
            Assert.False(args.OutputJson);
            Assert.False(args.PrintVersion);
            Assert.Equal("/tmp/a.cs", args.GetArgValue("script"));
            Assert.Null(args.GetArgValue("--rhino"));
            Assert.Null(args.GetArgValue("-j"));
            Assert.True(new RCRPipeCLI.Args(new[] { "-V", "-j" }).PrintVersion);
        }

        [Fact]
        public async Task Client_ListsAnsweringInstance()
        {
            using (new TestPipeServer(TestPipeServer.Status, 1))
            {
                // One answering fake server gives exactly one instance, with the server's name as
                // its id and TestHost as its process name.
                var instance = (await RCRPipeClient.GetInstances()).Single();
                Assert.Equal(TestPipeServer.Name, instance.Id);
                Assert.Equal("TestHost", instance.ProcessName);
            }
        }

        [Theory]
        [InlineData("{\"$type\":\"error\",\"$meta\":{\"version\":\"1.0\"},\"message\":\"busy\"}")]
        [InlineData("not json")]
        [InlineData(null)]
        public async Task Client_LeavesOutInstanceThatFailsOrIsSilent(string reply)
        {
            // An error reply, a line that is not JSON, and no reply at all each leave the instance
            // out of the list.
            using (new TestPipeServer(line => reply, 1))
            {
                Assert.Empty(await RCRPipeClient.GetInstances());
            }
        }
    }
}
