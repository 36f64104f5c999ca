using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using NuGet.Common;
using NuGet.Configuration;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Packaging.Signing;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;

using Rhino.Runtime.Code.Environments;

namespace RhinoRoslyn
{
    /// <summary>
    /// A NuGet package in an environment's folder, laid out as NuGet's global packages folder:
    /// id/version/ with the package's lib folders inside.
    /// </summary>
    class NugetPackage<TCode, TLangVersion> : IPackage where TCode : RoslynCode<TLangVersion>
    {
        static readonly NuGetFramework s_framework = NuGetFramework.Parse("net48");

        readonly PackageSpec _spec;
        NuGetVersion _nugetVersion;

        public string Id { get; }

        public PackageVersion Version { get; private set; }

        /// <summary>
        /// A package yet to be installed: the one of the spec's versions that InstallAsync picks.
        /// </summary>
        public NugetPackage(PackageSpec pkgSpec)
        {
            _spec = pkgSpec;
            Id = pkgSpec.Id;
            Version = pkgSpec.Version;
        }

        NugetPackage(string id, NuGetVersion version)
        {
            Id = id;
            _nugetVersion = version;
            Version = version.Version;
        }

        /// <summary>
        /// The packages in a package's folder, one per version folder whose install completed
        /// (NuGet writes the .nupkg.metadata file last).
        /// </summary>
        public static IEnumerable<NugetPackage<TCode, TLangVersion>> QueryFromPath(string folder)
        {
            var id = Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            foreach (var versionFolder in Directory.GetDirectories(folder))
            {
                if (!NuGetVersion.TryParse(Path.GetFileName(versionFolder), out var version))
                    continue;
                if (!File.Exists(Path.Combine(versionFolder, ".nupkg.metadata")))
                    continue;
                yield return new NugetPackage<TCode, TLangVersion>(id, version);
            }
        }

        /// <summary>
        /// Downloads the highest version that the spec matches (stable versions first) from the
        /// first enabled source of this machine's NuGet configuration that has one, into the
        /// environment's folder. Throws when no source has a matching version.
        /// </summary>
        public async Task<bool> InstallAsync(RoslynEnviron<TCode, TLangVersion> environ)
        {
            var logger = NullLogger.Instance;
            var token = CancellationToken.None;
            var settings = Settings.LoadDefaultSettings(root: null);
            var sources = new PackageSourceProvider(settings).LoadPackageSources().Where(s => s.IsEnabled);

            using (var cache = new SourceCacheContext())
            {
                foreach (var source in sources)
                {
                    var repository = Repository.Factory.GetCoreV3(source);
                    var finder = await repository.GetResourceAsync<FindPackageByIdResource>(token);
                    var versions = await finder.GetAllVersionsAsync(Id, cache, logger, token);
                    var version = versions
                        .Where(v => _spec.Matches(new NugetPackage<TCode, TLangVersion>(Id, v)))
                        .OrderBy(v => !v.IsPrerelease)
                        .ThenBy(v => v)
                        .LastOrDefault();
                    if (version is null)
                        continue;

                    using (var stream = new MemoryStream())
                    {
                        if (!await finder.CopyNupkgToStreamAsync(Id, version, stream, cache, logger, token))
                            continue;
                        stream.Position = 0;

                        var policy = ClientPolicyContext.GetClientPolicy(settings, logger);
                        using (var result = await GlobalPackagesFolderUtility.AddPackageAsync(source.Source, new PackageIdentity(Id, version), stream, environ.NugetPackagesPath, Guid.Empty, policy, logger, token))
                        {
                            if (result.Status != DownloadResourceResultStatus.Available)
                                continue;
                        }
                    }

                    _nugetVersion = version;
                    Version = version.Version;
                    return true;
                }
            }
            throw new InvalidOperationException($"No package source has a version of {Id} that matches \"{_spec}\"");
        }

        /// <summary>
        /// The package's DLLs for the lib folder nearest to net48; none when it has no such folder.
        /// </summary>
        public IEnumerable<string> GetLibraries(RoslynEnviron<TCode, TLangVersion> environ)
        {
            var folder = new VersionFolderPathResolver(environ.NugetPackagesPath).GetInstallPath(Id, _nugetVersion);
            using (var reader = new PackageFolderReader(folder))
            {
                var groups = reader.GetLibItems().ToList();
                var nearest = new FrameworkReducer().GetNearest(s_framework, groups.Select(g => g.TargetFramework));
                if (nearest is null)
                    return Enumerable.Empty<string>();

                return groups.Where(g => g.TargetFramework.Equals(nearest))
                    .SelectMany(g => g.Items)
                    .Where(i => i.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                    .Select(i => Path.GetFullPath(Path.Combine(folder, i)))
                    .ToList();
            }
        }
    }
}
