/*
 * Holds one default environment, with id global, rooted at the user's .nuget/packages folder. On
 * construction it creates that folder and its .nuget parent if they are missing.
 */
using System.IO;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Environments;

namespace RhinoRoslyn
{
    class RoslynEnvirons<TCode, TLangVersion> : Environs<RoslynEnviron<TCode, TLangVersion>> where TCode : RoslynCode<TLangVersion>
    {
        public string NugetGlobalPath = Path.Combine(RhinoCode.UserProfile, ".nuget");
        public string NugetGlobalPackagesPath = Path.Combine(RhinoCode.UserProfile, $".nuget/packages");

        public override RoslynEnviron<TCode, TLangVersion> Default { get; }

        /// <summary>
        /// Field initializers have set both paths before this runs. The packages folder must exist
        /// before Default is used, because listing packages reads its subdirectories.
        /// </summary>
        internal RoslynEnvirons()
        {
            if (!Directory.Exists(NugetGlobalPath))
                Directory.CreateDirectory(NugetGlobalPath);
            if (!Directory.Exists(NugetGlobalPackagesPath))
                Directory.CreateDirectory(NugetGlobalPackagesPath);

            Default = new RoslynEnviron<TCode, TLangVersion>(NugetGlobalPackagesPath, "global", "Default");
        }
    }

    class RoslynEnvironsCS : RoslynEnvirons<RoslynCodeCS, Microsoft.CodeAnalysis.CSharp.LanguageVersion> { }

    class RoslynEnvironsVB : RoslynEnvirons<RoslynCodeVB, Microsoft.CodeAnalysis.VisualBasic.LanguageVersion> { }
}
