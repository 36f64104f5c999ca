/*
 * A package environment rooted at a NuGet packages folder: it lists installed packages by scanning
 * that folder's subdirectories, installs missing ones, and turns a script's reference comment
 * lines into a spec set stored on the code. QueryPackageSpecs extracts the references and replaces
 * the code's diagnostics with any spec errors. RestorePackages then installs each NuGet reference
 * that no installed package matches, adding a diagnostic for each one that throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;

namespace RhinoRoslyn
{
    class RoslynEnviron<TCode, TLangVersion> : Environ<TCode> where TCode : RoslynCode<TLangVersion>
    {
        // parse code to identify references to other assemblies or nuget packages
        // Local Assemblies e.g. // r "Library.dll" or ... // r "path/to/Library.dll"
        static readonly Regex s_localRefParser = new("^(//|#)\\s*r \"(?!nuget:)(?<ref>.+)\"$");
        // NuGet references e.g. // r nuget "RestSharp==106.12.0"
        static readonly Regex s_nugetRefParser = new("^(//|#)\\s*r nuget \"(?<ref>.+)\"$");
        // NuGet references (script format) e.g. #r "nuget: RestSharp, 106.11.7"
        static readonly Regex s_nugetScriptRefParser = new("^#\\s*r \"nuget: (?<pkg>.+),\\s*(?<ver>.+)\"$");

        // Temporary fix as RhinoCommon reference is always needed, ideally this should be RhinoCommon.dll
        static readonly string[] s_defaultReferences = new string[] { "RhinoCommon" };

        public override string Id { get; }

        public override string Name { get; }

        public override string Location => NugetPackagesPath;

        public string NugetPackagesPath { get; }

        public override event EventHandler<PackageInstalledEventArgs> PackageInstalled;
        public override event EventHandler<PackageRemovedEventArgs> PackageRemoved;
        public override event EventHandler<PackagesRestoredEventArgs> PackagesRestored;

        /// <summary>
        /// Rescans the disk on each call, so QueryPackage and Contains see packages installed since
        /// the last call. Directory.GetDirectories throws if the folder does not exist.
        /// </summary>
        public override IEnumerable<IPackage> QueryPackages()
        {
            var result = new List<IPackage>();

            foreach (var subpath in Directory.GetDirectories(NugetPackagesPath))
            {
                foreach (var package in NugetPackage<TCode, TLangVersion>.QueryFromPath(subpath))
                {
                    result.Add(package);
                }
            }

            return result;
        }

        /// <summary>
        /// Picks the highest Version among the matching packages, or null when none match.
        /// </summary>
        public override IPackage QueryPackage(PackageSpec pkgSpec) =>
            QueryPackages().Where(p => pkgSpec.Matches(p)).OrderByDescending(p => p.Version).FirstOrDefault();

        public override bool Contains(PackageSpec pkgSpec) => QueryPackages().Where(p => pkgSpec.Matches(p)).Any();

        /// <summary>
        /// Blocks the calling thread until the asynchronous install finishes, and raises
        /// PackageInstalled only when the install reports success.
        /// </summary>
        public override bool AddPackage(PackageSpec pkgSpec)
        {
            var package = new NugetPackage<TCode, TLangVersion>(pkgSpec);
            if (package.InstallAsync(this).GetAwaiter().GetResult())
            {
                PackageInstalled?.Invoke(this, new(package));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Re-extracts on every call and replaces the code's ReferenceCache, so the stored set
        /// follows the current text.
        /// </summary>
        public override PackageSpecSet QueryPackageSpecs(TCode code)
        {
            code.ReferenceCache = new(ExtractReferences(code));
            return code.ReferenceCache;
        }

        /// <summary>
        /// Assembly references in the set are ignored. A NuGet reference already matched by an
        /// installed package is skipped, and an exception from querying or installing one reference
        /// is recorded against its script line without stopping the rest.
        /// </summary>
        public override bool RestorePackages(TCode code, PackageSpecSet pkgSpecSet)
        {
            var failed = false;

            foreach (var nugetRef in pkgSpecSet.OfType<NuGetReference>())
            {
                try
                {
                    if (QueryPackage(nugetRef) is null)
                        AddPackage(nugetRef);
                }
                catch (Exception exception)
                {
                    failed = true;
                    code.Diagnostics.Add(new NuGetPackageInstallError(nugetRef, exception, code.Storage?.Uri, nugetRef.LineNumber));
                }
            }
            // Only a thrown exception counts as failure here; a false result from AddPackage
            // leaves the return value unchanged.
            return !failed;
        }

        internal RoslynEnviron(string nugetPath, string id, string name)
        {
            NugetPackagesPath = nugetPath;
            Id = id;
            Name = name;
        }

        /// <summary>
        /// ".dll" is stripped whatever its case, so "Library.DLL" and "Library" both give "Library";
        /// the case is kept, as file names are case-sensitive on some systems. The spec parse errors
        /// become the code's diagnostics.
        /// </summary>
        List<Reference> ExtractReferences(TCode code)
        {
            var references = new List<Reference>();

            foreach(var reference in s_defaultReferences)
            {
                references.Add(new AssemblyReference(reference) { LineNumber = 1});
            }

            var diagnostics = new List<Diagnostic>();
            int lineNo = 0;
            var path = code.Storage?.Uri;
            foreach(var line in code.Text.Lines)
            {
                lineNo++;
                // The local pattern rejects a quoted value starting with nuget:, and the first
                // NuGet form has no quote right after r. So no line yields both an assembly and a
                // NuGet reference.
                var match = s_localRefParser.Match(line);
                if (match.Success)
                {
                    // For example "path/to/Library.dll" becomes "path/to/Library", while
                    // "Library.dll.txt" is left whole because the pattern is anchored at the end.
                    var assembly = Regex.Replace(match.Groups["ref"].Value, "\\.dll$", "", RegexOptions.IgnoreCase);
                    references.Add(new AssemblyReference(assembly) { LineNumber = lineNo });
                }

                string nugetPackageId = null;

                var matchNugetRef = s_nugetRefParser.Match(line);
                nugetPackageId = matchNugetRef.Success ? matchNugetRef.Groups["ref"].Value : null;

                if (nugetPackageId is null)
                {
                    var matchScriptedRef = s_nugetScriptRefParser.Match(line);
                    // Rewrites the script form into the first form's spec text, so #r "nuget: Foo,
                    // 1.2" gives Foo==1.2. The greedy pkg group runs up to the last comma, so "A,
                    // B, 1" gives A, B==1.
                    nugetPackageId = matchScriptedRef.Success ? $"{matchScriptedRef.Groups["pkg"].Value}=={matchScriptedRef.Groups["ver"].Value}" : null;
                }

                if (nugetPackageId is not null)
                {
                    // An exception while building the spec becomes a diagnostic at this line, and
                    // scanning continues with the next line.
                    try
                    {
                        references.Add(new NuGetReference(nugetPackageId)
                        {
                            LineNumber = lineNo
                        });
                    }
                    catch (Exception exception)
                    {
                        diagnostics.Add(new PackageReferenceError(exception, path, lineNo));
                    }
                }
            }

            // Assigned even when the list is empty, so any diagnostics the code held before
            // extraction are replaced.
            code.Diagnostics = diagnostics;
            return references;
        }
    }

    class RoslynEnvironCS : RoslynEnviron<RoslynCodeCS, Microsoft.CodeAnalysis.CSharp.LanguageVersion>
    {
        internal RoslynEnvironCS(string nugetPath, string id, string name) : base(nugetPath, id, name) { }
    }

    class RoslynEnvironVB : RoslynEnviron<RoslynCodeVB, Microsoft.CodeAnalysis.VisualBasic.LanguageVersion>
    {
        internal RoslynEnvironVB(string nugetPath, string id, string name) : base(nugetPath, id, name) { }
    }
}
