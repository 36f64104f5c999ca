// Stand-in for the host application's scripting platform: environments that a user creates, lists
// and deletes, and a package version as a registry writes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Rhino.Runtime.Code.Environments
{
    /// <summary>
    /// Lists, creates and deletes environments, with typed members behind the interface ones.
    /// PackageVersion keeps its given text for ToString but compares by up to four leading dotted
    /// numbers, so "21.8b0" compares as 21.8 and a lone "3" as 3.0.
    /// </summary>
    public interface IVirtualEnvirons : IEnvirons
    {
        IEnumerable<IEnviron> QueryEnvirons();
        IEnviron CreateEnviron(string name);
        bool DeleteEnviron(IEnviron environ);
    }

    public abstract class VirtualEnvirons<TEnviron> : Environs<TEnviron>, IVirtualEnvirons where TEnviron : IEnviron
    {
        public abstract IEnumerable<TEnviron> QueryEnvirons();
        public abstract TEnviron CreateEnviron(string name);
        public abstract bool DeleteEnviron(TEnviron environ);

        IEnumerable<IEnviron> IVirtualEnvirons.QueryEnvirons() => QueryEnvirons().Cast<IEnviron>();
        IEnviron IVirtualEnvirons.CreateEnviron(string name) => CreateEnviron(name);
        bool IVirtualEnvirons.DeleteEnviron(IEnviron environ) => DeleteEnviron((TEnviron)environ);
    }

    /// <summary>
    /// A version as written ("2.10.2", "21.8b0"); it compares by its leading release numbers.
    /// Text that starts with no number throws.
    /// </summary>
    public sealed class PackageVersion : IComparable<PackageVersion>, IComparable
    {
        static readonly Regex s_release = new Regex(@"^\d+(\.\d+){0,3}");

        public Version Release { get; }
        readonly string _text;

        public PackageVersion() : this(new Version(0, 0)) { }

        public PackageVersion(Version version)
        {
            Release = version;
            _text = version.ToString();
        }

        public PackageVersion(string version)
        {
            var match = s_release.Match(version ?? string.Empty);
            if (!match.Success)
                throw new FormatException($"Invalid package version \"{version}\"");
            Release = Version.Parse(match.Value.Contains('.') ? match.Value : match.Value + ".0");
            _text = version;
        }

        public int CompareTo(PackageVersion other) => other is null ? 1 : Release.CompareTo(other.Release);
        int IComparable.CompareTo(object obj) => CompareTo(obj as PackageVersion);

        public string ToString(int fieldCount) => Release.ToString(fieldCount);
        public override string ToString() => _text;

        public static implicit operator PackageVersion(Version version) => version is null ? null : new PackageVersion(version);
        public static implicit operator Version(PackageVersion version) => version?.Release;
    }
}
