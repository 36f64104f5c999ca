/*
 * Registers an embedded CPython 3 language with the Rhino code framework. An abstract base fixes
 * the language identity and the accepted file extensions, and a concrete subclass uses attributes
 * to declare its shipped runtime, script archives and PyPI wheels. Constructing the subclass
 * starts an asynchronous initialization. That initialization builds a CPythonRuntime, asks the
 * user first when no configuration exists yet, and then fills the static fields behind Environs,
 * Executor and EditorSupport. Those properties read null until initialization reaches each
 * assignment.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using RhinoCPython.Packages;

namespace RhinoCPython
{
    abstract class CPython : Language<CPythonCode>
    {
        public abstract Version CPythonVersion { get; }

        /// <summary>
        /// Sealed, so a subclass can change only the reported version, not the name or identifier;
        /// a new identity is built on each read.
        /// </summary>
        public sealed override LanguageIdentity Id => new LanguageIdentity("Python3", "teltera.pythonnet.python", CPythonVersion);

        public override IStorageFilter StorageFilter { get; } = new StorageExtensionFilter("py", new[] { "py", "py3" });

        protected CPython()
        {
        }
    }

    // Declares what ships with this version: the runtime version and archive, the engine assembly,
    // and three script archives, two of them added to sys.path. Each PyPI requirement lists the
    // wheel files that satisfy it.
    [ShippedRuntimeVersion(CPythonVersions.RuntimeMajorVersion, CPythonVersions.RuntimeMinorVersion)]
    [ShippedRuntime("python-3.9.10-embed-amd64.zip")]
    [ShippedEngineAssembly("TelteRa.Python39.Runtime")]
    [ShippedScripts("site-rhinopython", "site-rhinopython.zip", addToSysPath:true)]
    [ShippedScripts("site-interop", "site-interop.zip", addToSysPath:true)]
    [ShippedScripts("scripts", "scripts.zip")]
    [ModulePyPI("pylint==2.10.2", new[] {
      "pylint-2.10.2-py3-none-any.whl",
      "toml-0.10.2-py2.py3-none-any.whl",
      "platformdirs-2.3.0-py3-none-any.whl",
      "isort-5.9.3-py3-none-any.whl",
      "mccabe-0.6.1-py2.py3-none-any.whl",
      "astroid-2.7.3-py3-none-any.whl",
      "wrapt-1.12.1-py3-none-any.whl",
      "lazy_object_proxy-1.6.0-cp39-cp39-win_amd64.whl",
      "colorama-0.4.4-py2.py3-none-any.whl"
    }, archOverride:CPythonPackageArch.Any, prerelease:true)]
    [ModulePyPI("pyflakes==2.4.0", new[] {
      "pyflakes-2.4.0-py2.py3-none-any.whl"
    })]
    [ModulePyPI("pycodestyle==2.8.0", new[] {
      "pycodestyle-2.8.0-py2.py3-none-any.whl"
    })]
    [ModulePyPI("jedi==0.18.0", new[] {
      "jedi-0.18.0-py2.py3-none-any.whl",
      "parso-0.8.2-py2.py3-none-any.whl"
    })]
    [ModulePyPI("black==21.8b0", new[] {
      "black-21.8b0-py3-none-any.whl",
      "pathspec-0.9.0-py2.py3-none-any.whl",
      "click-8.0.1-py3-none-any.whl",
      "tomli-1.2.1-py3-none-any.whl",
      "regex-2021.8.28-cp39-cp39-win_amd64.whl",
      "colorama-0.4.4-py2.py3-none-any.whl",
      "mypy_extensions-0.4.3-py2.py3-none-any.whl",
      "typing_extensions-3.10.0.2-py3-none-any.whl",
      "platformdirs-2.3.0-py3-none-any.whl"
    }, CPythonPackageArch.X64)]
    [ModulePyPI("pywin32==302", "pywin32_system32", new[] { "pywin32-302-cp39-cp39-win_amd64.whl" })]
    class CPython39 : CPython
    {
        // Static, so every CPython39 instance shares them, and the latest initialization to reach
        // each assignment decides what all instances return.
        private static IEnvirons s_pythonnetCPyEnvirons;
        private static IExecutor<CPythonCode> s_pythonnetCPyExec;
        private static IEditorSupport<CPythonCode> s_pythonnetCPyServer;

        public override Version CPythonVersion => new Version(CPythonVersions.PythonMajorVersion, CPythonVersions.PythonMinorVersion, CPythonVersions.PythonPatchVersion);
        public override IEnvirons Environs => s_pythonnetCPyEnvirons;
        public override IExecutor<CPythonCode> Executor => s_pythonnetCPyExec;
        public override IEditorSupport<CPythonCode> EditorSupport => s_pythonnetCPyServer;

        // Assigned in the part of InitAsync that runs synchronously inside the constructor, so it
        // is set once construction returns unless building the runtime threw.
        public CPythonRuntime Runtime { get; private set; }

        // The prompt shown before a first runtime setup; Wait blocks the calling thread until an
        // answer arrives through Clear.
        public class UserAcceptCPythonInit : LanguageWaitQuestionState
        {
            private bool _result = false;
            /// <summary>
            /// The event belongs to each prompt, like _result, so a new prompt waits for its own
            /// answer.
            /// </summary>
            private readonly ManualResetEvent _isPassed = new ManualResetEvent(false);

            public UserAcceptCPythonInit()
              : base(0F, "Initialize Python Runtime?\n(Uses internet if available)")
            {
            }
            /// <summary>
            /// Clearing without an explicit answer counts as acceptance.
            /// </summary>
            public override void Clear()
            {
                Clear(true);
            }

            /// <summary>
            /// The result is stored before the event is set, so a thread released from Wait reads
            /// this answer. The event is manual-reset and never reset, so after the first answer
            /// every later Wait returns at once with the latest result.
            /// </summary>
            public override void Clear(bool result)
            {
                _result = result;
                _isPassed.Set();
            }

            public override bool Wait()
            {
                _isPassed.WaitOne();
                return _result;
            }
        }

        public override IEnumerable<CodeTemplate> Templates { get; } = new List<CodeTemplate>
        {
            new CodeTemplate()
            {
                Name = "Example 1",
                Title = "Example 1.py",
                Text = "import rhinoscriptsyntax as rs\r\n\r\nrs.MessageBox(\"Hello World\")\r\n\r\ncenterpoint = [1.0, 2.0, 4.0]\r\nrs.AddCircle(centerpoint, 5.0)\r\n\r\nstartPoint = [1.0, 2.0, 0.0]\r\nendPoint = [4.0, 5.0, 0.0]\r\nline1 = [startPoint, endPoint]\r\n\r\nline1ID = rs.AddLine(line1[0], line1[1])\r\n\r\nstartPoint2 = [1.0, 4.0, 0.0]\r\nendPoint2 = [4.0, 2.0, 0.0]\r\nline2 = [startPoint2, endPoint2]\r\n\r\nline2ID = rs.AddLine(line2[0], line2[1])\r\n\r\nllinter = rs.LineLineIntersection(line1ID, line2ID)\r\n\r\nprint(llinter)\r\n"
            },
            new CodeTemplate()
            {
                Name = "Example 2",
                Title = "Example 2.py",
                Text = "import rhinoscriptsyntax as rs\r\nimport math\r\n\r\n\r\ndef DrawParametricCurve(parametric_equation):\r\n    \"Create a interpolated curve based on a parametric equation.\"\r\n    t0 = rs.GetReal(\"Minimum t value\", 0.0)\r\n    if t0 is None:\r\n        return\r\n\r\n    t1 = rs.GetReal(\"Maximum t value\", 1.0)\r\n    if t1 is None:\r\n        return\r\n\r\n    count = rs.GetInteger(\"Number of points\", 50, 2)\r\n    if count < 1:\r\n        return\r\n\r\n    arrPoints = list()\r\n    point = parametric_equation(t0)\r\n    arrPoints.append(point)\r\n\r\n    for x in range(1, count - 2):\r\n        t = (1.0 - (x / count)) * t0 + (x / count) * t1\r\n        point = parametric_equation(t)\r\n        arrPoints.append(point)\r\n\r\n    point = parametric_equation(t1)\r\n    arrPoints.append(point)\r\n\r\n    rs.AddInterpCurve(arrPoints)\r\n\r\n\r\ndef __CalculatePoint(t):\r\n    x = (4 * (1 - t) + 1 * t) * math.sin(3 * 6.2832 * t)\r\n    y = (4 * (1 - t) + 1 * t) * math.cos(3 * 6.2832 * t)\r\n    z = 5 * t\r\n    return x, y, z\r\n\r\n\r\nif __name__ == \"__main__\":\r\n    DrawParametricCurve(__CalculatePoint)\r\n"
            }
        };

        public CPython39()
        {
            // InitAsync is async void, so only its code before the first await runs here. Its own
            // catch handles failures, because there is no task for a caller to observe.
            InitAsync();
        }

        private async void InitAsync()
        {
            try
            {
                Status.BeginInit($"Initializing Python {Id.Version}");

                Runtime = new CPythonRuntime(this);

                // True means configuration already exists; then no prompt is shown and the runtime
                // loads directly.
                bool preCfgd = Runtime.InitConfigs();
                
                bool loadRuntime = preCfgd;

                if (!loadRuntime)
                {
                    // The prompt's Wait blocks on an event, so it runs on a thread-pool thread,
                    // and this method only awaits the answer.
                    loadRuntime = await Task.Run(() =>
                    {
                        return Status.BeginWait<bool>(new UserAcceptCPythonInit());
                    });
                }

                if (loadRuntime)
                {
                    // Passes true only when no prior configuration was found.
                    await Runtime.InitRuntimeAsync(!preCfgd);

                    s_pythonnetCPyEnvirons = Runtime.Environs;

                    Status.BeginStep("Preparing Python Executor", 0.83333333F);
                    s_pythonnetCPyExec = new CPythonExec<CPythonCode>(Runtime);

                    Status.BeginStep("Preparing Python Language Server", 0.91666667F);
                    s_pythonnetCPyServer = new CPythonPipeServer<CPythonCode>(Runtime);
                    // The cast reaches BeginServerAsync on the concrete server created just above.
                    // EndInit is reported only after that server has started.
                    await ((CPythonPipeServer<CPythonCode>)s_pythonnetCPyServer).BeginServerAsync();

                    Status.EndInit();
                }
                else
                {
                    // A declined prompt ends initialization with a cancellation error and assigns
                    // no services.
                    Status.EndInit("Cancelled Initializing Python", new RuntimeInitCancelledError());
                }
            }
            catch (Exception ex)
            {
                // Failures from the prompt, the runtime setup or the services are logged with
                // their stack trace. Services assigned before the failure stay assigned.
                RhinoCode.Logger.Error("Error Initializing Python | " + ex.Message + "\n" + ex.StackTrace);
                Status.EndInit("Error Initializing Python", new RuntimeInitError());
            }
        }

        // Needs Runtime to be set. Binds the new script to the default environment and pre-fills a
        // note on the "# r:" and "# requirements:" package lines, plus a sample that prints the
        // active document.
        public override CPythonCode CreateCode()
        {
            CPythonCode code = new CPythonCode(this, Runtime.Environs.Default)
            {
                Title = "Untitled.py",
            };

            code.Text.Update("\"\"\"\r\nNote:\r\nThis project is work-in-progress and still in its infancy\r\n\r\n- Reference to RhinoCommmon.dll is added by default\r\n\r\n- You can specify your script requirements like:\r\n\r\n    # r: <package-specifier> [, <package-specifier>]\r\n    # requirements: <package-specifier> [, <package-specifier>]\r\n\r\n    For example this line will ask the runtime to install\r\n    the listed packages before running the script:\r\n\r\n    # requirements: pytoml, keras\r\n\r\n    You can install specific versions of a package\r\n    using pip-like package specifiers:\r\n\r\n    # r: pytoml==0.10.2, keras>=2.6.0\r\n\"\"\"\r\n#! python3\r\n\r\nimport rhinoscriptsyntax as rs\r\n\r\nimport System\r\nimport System.Collections.Generic\r\nimport Rhino\r\n\r\nprint(__rhinodoc__)\r\nprint(Rhino.RhinoDoc.ActiveDoc)\r\n\r\n");
            return code;
        }
    }
}
