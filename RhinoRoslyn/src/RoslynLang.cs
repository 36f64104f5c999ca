/*
 * Language definitions for C# 9 and Visual Basic 16. Each binds an identity, a file filter and
 * starter code to an environments set, an executor and an editor server held in static fields, so
 * every instance of a language shares them. CreateCode builds a code object in the default
 * environment, stamps it with the Roslyn language version that the subclass supplies, and seeds
 * its text.
 */
using System;
using System.Collections.Generic;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

namespace RhinoRoslyn
{
    abstract class CSharp : Language<RoslynCodeCS>
    {
        /// <summary>
        /// Created once for the abstract C# type, so the package environments and the executor are
        /// shared by every C# language instance.
        /// </summary>
        static readonly IEnvirons s_roslynCSEnvirons = new RoslynEnvironsCS();
        static readonly IExecutor<RoslynCodeCS> s_roslynCSExec = new RoslynCodeExecCS();
        static readonly IEditorSupport<RoslynCodeCS> s_roslynCSServer = new RoslynServerCS();

        /// <summary>
        /// Built anew on each read. The version comes from the subclass, so CSharp_9 reports
        /// version 9.0.
        /// </summary>
        public sealed override LanguageIdentity Id => new("C#", "teltera.roslyn.csharp", LanguageVersion);

        public abstract Version LanguageVersion { get; }

        /// <summary>
        /// The Roslyn enum value copied onto each new code object, kept separate from the Version
        /// used in the identity.
        /// </summary>
        public abstract Microsoft.CodeAnalysis.CSharp.LanguageVersion CSharpVersion { get; }

        public override IEnvirons Environs => s_roslynCSEnvirons;

        public override IExecutor<RoslynCodeCS> Executor => s_roslynCSExec;

        public override IEditorSupport<RoslynCodeCS> EditorSupport => s_roslynCSServer;

        public override RoslynCodeCS CreateCode()
        {
            var code = new RoslynCodeCS(this, Environs.Default) { Title = "Untitled.cs", LanguageVersion = this.CSharpVersion };
            // The starter text documents the three reference line forms that the environment's
            // reference extraction recognises, and runs one top-level statement.
            code.Text.Update("// Note:\r\n// This project is work-in-progress and still in its infancy\r\n// - Reference to RhinoCommmod.dll is added by default\r\n// - Use // r \"<assembly name>\" to reference other assemblies\r\n//       e.g. // r \"System.Text.Json\"\r\n//       e.g. // r \"path/to/your/Library.dll\"\r\n// - Use // r nuget \"<package name>==<package version>\" to install and reference nuget packages.\r\n//   >= and > are also accepted instead of ==\r\n//       e.g. // r nuget \"RestSharp==106.12.0\"\r\n//       e.g. // r nuget \"RestSharp>=106.10.1\"\r\n// - Use #r \"nuget: <package name>, <package version>\" to install and reference nuget packages.\r\n//       e.g. #r \"nuget: RestSharp, 106.11.7\"\r\n\r\nusing System;\r\nusing Rhino;\r\n\r\nConsole.WriteLine(\"Testing CS\");\r\n\r\n");
            return code;
        }

        public override IStorageFilter StorageFilter { get; } = new StorageExtensionFilter("cs", new string[] { "cs", "csx" });

        /// <summary>
        /// Example 1 adds a twelve-vertex, six-face mesh to the active document and redraws only
        /// when the add returns a non-empty id. Example 2 calls an instance Main from top-level
        /// statements.
        /// </summary>
        public override IEnumerable<CodeTemplate> Templates { get; } = new List<CodeTemplate>()
        {
            new CodeTemplate() { Name = "Example 1", Title = "Example 1.cs", Text = "// Create a Rhino mesh\r\nusing System;\r\nusing System.Diagnostics;\r\n\r\nusing Rhino;\r\n\r\nvar doc = RhinoDoc.ActiveDoc;\r\nvar mesh = new Rhino.Geometry.Mesh();\r\n\r\nmesh.Vertices.Add(0.0, 0.0, 10.0); //0\r\nmesh.Vertices.Add(1.0, 0.0, 1.0); //1\r\nmesh.Vertices.Add(2.0, 0.0, 1.0); //2\r\nmesh.Vertices.Add(3.0, 0.0, 0.0); //3\r\nmesh.Vertices.Add(0.0, 1.0, 1.0); //4\r\nmesh.Vertices.Add(1.0, 1.0, 2.0); //5\r\nmesh.Vertices.Add(2.0, 1.0, 1.0); //6\r\nmesh.Vertices.Add(3.0, 1.0, 0.0); //7\r\nmesh.Vertices.Add(0.0, 2.0, 1.0); //8\r\nmesh.Vertices.Add(1.0, 2.0, 1.0); //9\r\nmesh.Vertices.Add(2.0, 2.0, 1.0); //10\r\nmesh.Vertices.Add(3.0, 2.0, 1.0); //11\r\n\r\nmesh.Faces.AddFace(0, 1, 5, 4);\r\nmesh.Faces.AddFace(1, 2, 6, 5);\r\nmesh.Faces.AddFace(2, 3, 7, 6);\r\nmesh.Faces.AddFace(4, 5, 9, 8);\r\nmesh.Faces.AddFace(5, 6, 10, 9);\r\nmesh.Faces.AddFace(6, 7, 11, 10);\r\nmesh.Normals.ComputeNormals();\r\nmesh.Compact();\r\n\r\nConsole.WriteLine($\"PartitionCount: {mesh.PartitionCount}\");\r\n\r\nif (doc.Objects.AddMesh(mesh) != Guid.Empty)\r\n    doc.Views.Redraw();\r\n"},
            new CodeTemplate() { Name = "Example 2", Title = "Example 2.cs", Text = "// top level statements as a C# script\r\nusing System;\r\n\r\nvar m = new MyScript();\r\nm.Main();\r\n\r\npublic class MyScript {\r\n    public void Main() {\r\n        int m = this.Value;\r\n        Console.WriteLine(m);\r\n        Console.WriteLine(\"Testing C#\");\r\n    }\r\n\r\n    public int Value => 12;\r\n}\r\n" },
        };
    }

    class CSharp_9 : CSharp
    {
        /// <summary>
        /// Paired with CSharp9 below, so the identity version and the compiler setting agree.
        /// </summary>
        public override Version LanguageVersion => new Version(9, 0);

        public override Microsoft.CodeAnalysis.CSharp.LanguageVersion CSharpVersion => Microsoft.CodeAnalysis.CSharp.LanguageVersion.CSharp9;
    }

    abstract class VisualBasic : Language<RoslynCodeVB>
    {
        /// <summary>
        /// These are separate instances from the C# ones, though both default environments point at
        /// the same user packages folder.
        /// </summary>
        static readonly IEnvirons s_roslynVBEnvirons = new RoslynEnvironsVB();
        static readonly IExecutor<RoslynCodeVB> s_roslynVBExec = new RoslynCodeExecVB();
        static readonly IEditorSupport<RoslynCodeVB> s_roslynVBServer = new RoslynServerVB();

        public sealed override LanguageIdentity Id => new("VisualBasic", "teltera.roslyn.visualbasic", LanguageVersion);

        public abstract Version LanguageVersion { get; }

        public abstract Microsoft.CodeAnalysis.VisualBasic.LanguageVersion VisualBasicVersion { get; }

        public override IEnvirons Environs => s_roslynVBEnvirons;

        public override IExecutor<RoslynCodeVB> Executor => s_roslynVBExec;

        public override IEditorSupport<RoslynCodeVB> EditorSupport => s_roslynVBServer;

        public override RoslynCodeVB CreateCode()
        {
            var code = new RoslynCodeVB(this, Environs.Default) { Title = "Untitled.vb", LanguageVersion = this.VisualBasicVersion };
            // With no top-level statements, running this starter relies on the fallback path in
            // Execute, which instantiates the first exported type and calls its public Main with
            // no arguments.
            code.Text.Update("' Note:\r\n' This project is work-in-progress and still in its infancy\r\n' Reference to RhinoCommmon.dll is added by default\r\n\r\nImports System\r\nImports Rhino\r\n\r\nPublic Class MyScript\r\n    Public Function Main()\r\n        Console.WriteLine(\"Testing VB\")\r\n    End Function\r\nEnd Class\r\n\r\n");
            return code;
        }

        public override IStorageFilter StorageFilter { get; } = new StorageExtensionFilter("vb", new string[] { "vb" });
    }

    class VisualBasic_16 : VisualBasic
    {
        /// <summary>
        /// Paired with VisualBasic16, so the identity version and the compiler setting agree.
        /// </summary>
        public override Version LanguageVersion => new Version(16, 0);

        public override Microsoft.CodeAnalysis.VisualBasic.LanguageVersion VisualBasicVersion => Microsoft.CodeAnalysis.VisualBasic.LanguageVersion.VisualBasic16;
    }
}
