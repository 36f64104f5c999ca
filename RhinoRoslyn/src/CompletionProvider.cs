/*
 * Suggests completions for script text by wrapping it in a throwaway Roslyn workspace. The
 * constructor builds the metadata references once, from the runtime assemblies plus each given
 * assembly that has a location. Each GetCompletion call then creates a fresh workspace holding one
 * C# project and one document with the code's text. It asks the completion service for items at a
 * character offset and returns their display texts.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Completion;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Host.Mef;
using Microsoft.CodeAnalysis.Text;

namespace RhinoRoslyn
{
  class CompletionProvider<TCode, TLangVersion>
    where TCode : RoslynCode<TLangVersion>
  {
    static readonly MefHostServices s_host = MefHostServices.Create(MefHostServices.DefaultAssemblies);

    readonly IEnumerable<Assembly> _assemblies;
    readonly IEnumerable<string> _usings;
    readonly IEnumerable<MetadataReference> _references;

    public CompletionProvider(IEnumerable<Assembly> assemblies, IEnumerable<string> usings)
    {
      _assemblies = assemblies;
      // A null list falls back to importing System alone; these become the global usings of the
      // compilation options.
      _usings = usings ?? new string[] { "System" };

      var refs = RoslynCodeCompiler.RuntimeAssemblies.Select(r => AssemblyMetadata.CreateFromFile(r).GetReference()).ToList<MetadataReference>();
      foreach (var assembly in _assemblies)
      {
        if (assembly.Location != null)
          refs.Add(AssemblyMetadata.CreateFromFile(assembly.Location).GetReference());
      }
      _references = refs;
    }

    public List<string> GetCompletion(TCode code, int position)
    {
      var workspace = new AdhocWorkspace(s_host, "Custom");
      var projectInfo = ProjectInfo.Create(ProjectId.CreateNewId(),
        VersionStamp.Create(),
        name: code.Title,
        assemblyName: $"{code.Title}.dll",
        language: "C#",
        compilationOptions: new CSharpCompilationOptions(
          outputKind: OutputKind.DynamicallyLinkedLibrary,
          usings: _usings
        )
      );
      var project = workspace.AddProject(projectInfo)
        .WithMetadataReferences(_references);
      // AddDocument adds to the workspace's current solution, so the project and its references
      // must be applied first or the document would see none of them.
      workspace.TryApplyChanges(project.Solution);

      var source = SourceText.From(code.Text);
      var document = workspace.AddDocument(DocumentInfo.Create(
          DocumentId.CreateNewId(project.Id),
          code.Title,
          sourceCodeKind: SourceCodeKind.Regular,
          loader: TextLoader.From(TextAndVersion.Create(source, VersionStamp.Create()))
        ));

      var completionService = Microsoft.CodeAnalysis.Completion.CompletionService.GetService(document);
      var resultAsync = completionService.GetCompletionsAsync(document, position);
      resultAsync.Wait();
      // position is an offset into code.Text; a null result becomes an empty list.
      return resultAsync.Result?.Items.Select(i => i.DisplayText).ToList() ?? new List<string>();
    }
  }
}
