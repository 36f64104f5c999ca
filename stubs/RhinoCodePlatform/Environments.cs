// Stand-in for the host application's scripting platform: environments that hold the packages
// a code refers to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Rhino.Runtime.Code.Environments
{
    public interface IPackage
    {
        string Id { get; }
        PackageVersion Version { get; }
    }

    /// <summary>
    /// "Name", or "Name" followed by ==, >= or > and a version; anything else throws.
    /// </summary>
    public class PackageSpec
    {
        static readonly Regex s_parser = new Regex(@"^\s*(?<id>[^=<>]+?)\s*((?<op>==|>=|>)\s*(?<ver>\S+))?\s*$");

        public string Id { get; }
        public string Operator { get; }
        public PackageVersion Version { get; }
        public bool HasVersion => Operator != null;

        public PackageSpec(string spec)
        {
            var match = s_parser.Match(spec ?? string.Empty);
            if (!match.Success)
                throw new FormatException($"Invalid package spec \"{spec}\"");

            Id = match.Groups["id"].Value;
            if (match.Groups["op"].Success)
            {
                Operator = match.Groups["op"].Value;
                Version = new PackageVersion(match.Groups["ver"].Value);
            }
        }

        public bool Matches(IPackage package)
        {
            if (!string.Equals(Id, package.Id, StringComparison.OrdinalIgnoreCase))
                return false;
            switch (Operator)
            {
                case "==": return Normalized(package.Version) == Normalized(Version);
                case ">=": return Normalized(package.Version) >= Normalized(Version);
                case ">": return Normalized(package.Version) > Normalized(Version);
                default: return true;
            }
        }

        /// <summary>
        /// A missing part counts as 0, so 1.2, 1.2.0 and 1.2.0.0 are the same version.
        /// </summary>
        static Version Normalized(Version v) => new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));

        public override string ToString() => Operator is null ? Id : $"{Id}{Operator}{Version}";
    }

    public class PackageSpecSet : List<PackageSpec>
    {
        public PackageSpecSet() { }
        public PackageSpecSet(IEnumerable<PackageSpec> specs) : base(specs) { }
    }

    public sealed class PackageInstalledEventArgs : EventArgs
    {
        public IPackage Package { get; }
        public PackageInstalledEventArgs(IPackage package) { Package = package; }
    }

    public sealed class PackageRemovedEventArgs : EventArgs
    {
        public IPackage Package { get; }
        public PackageRemovedEventArgs(IPackage package) { Package = package; }
    }

    public sealed class PackagesRestoredEventArgs : EventArgs { }

    public interface IEnviron
    {
        string Id { get; }
        string Name { get; }
        string Location { get; }
        IEnumerable<IPackage> QueryPackages();
        IPackage QueryPackage(PackageSpec pkgSpec);
        bool Contains(PackageSpec pkgSpec);
        bool AddPackage(PackageSpec pkgSpec);
        PackageSpecSet QueryPackageSpecs(Code code);
        bool RestorePackages(Code code, PackageSpecSet pkgSpecSet);
    }

    public abstract class Environ<TCode> : IEnviron where TCode : Code
    {
        public abstract string Id { get; }
        public abstract string Name { get; }
        public abstract string Location { get; }
        public abstract event EventHandler<PackageInstalledEventArgs> PackageInstalled;
        public abstract event EventHandler<PackageRemovedEventArgs> PackageRemoved;
        public abstract event EventHandler<PackagesRestoredEventArgs> PackagesRestored;
        public abstract IEnumerable<IPackage> QueryPackages();
        public virtual IPackage QueryPackage(PackageSpec pkgSpec) => QueryPackages().FirstOrDefault(p => pkgSpec.Matches(p));
        public abstract bool Contains(PackageSpec pkgSpec);
        /// <summary>
        /// An environment that installs packages only for a code's requirements adds none alone.
        /// </summary>
        public virtual bool AddPackage(PackageSpec pkgSpec) => false;
        public abstract PackageSpecSet QueryPackageSpecs(TCode code);
        public abstract bool RestorePackages(TCode code, PackageSpecSet pkgSpecSet);

        PackageSpecSet IEnviron.QueryPackageSpecs(Code code) => QueryPackageSpecs((TCode)code);
        bool IEnviron.RestorePackages(Code code, PackageSpecSet pkgSpecSet) => RestorePackages((TCode)code, pkgSpecSet);
    }

    public interface IEnvirons
    {
        IEnviron Default { get; }
    }

    public abstract class Environs<TEnviron> : IEnvirons where TEnviron : IEnviron
    {
        public abstract TEnviron Default { get; }
        IEnviron IEnvirons.Default => Default;
    }
}
