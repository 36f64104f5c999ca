/*
 * Diagnostic types for reference, package, load, entry-point and execution failures, each fixing
 * its own id, an Error severity and a message built from its arguments. CompileError instead fills
 * its id, severity, message and position from the named groups of a regex match.
 */
using System;
using System.Text.RegularExpressions;

using Rhino.Runtime.Code.Diagnostics;

namespace RhinoRoslyn
{
    class MissingAssemblyError : Diagnostic
    {
        public MissingAssemblyError(string assemblyId, string script, int lineNo) :
            base("RSLYN001",
                 DiagnosticSeverity.Error,
                 $"Error referencing assembly {assemblyId}. Assembly not loaded and location or provider is not specified",
                 new DiagnosticTarget(script, lineNo, 0))
        { }
    }

    class AssemblyLoadError : Diagnostic
    {
        public AssemblyLoadError(string assemblyPath, string errorMessage, string script) :
            base("RSLYN002",
                 DiagnosticSeverity.Error,
                 $"Error loading assembly at {assemblyPath} | {errorMessage}",
                 new DiagnosticTarget(script, 0, 0))
        { }
    }

    class PackageReferenceError : Diagnostic
    {
        public PackageReferenceError(Exception exception, string script, int lineNo) :
            base("NUGET001",
                 DiagnosticSeverity.Error,
                 $"Error parsing nuget package spec | {exception.Message}",
                 new DiagnosticTarget(script, lineNo, 0))
        { }
    }

    class NuGetPackageNotInstalledError : Diagnostic
    {
        public NuGetPackageNotInstalledError(NuGetReference nugetRef, string script, int line) :
            base("NUGET002",
                 DiagnosticSeverity.Error,
                 $"Error referencing {nugetRef}. Package not yet installed.",
                 new DiagnosticTarget(script, line, 0))
        { }
    }

    class NuGetPackageInstallError : Diagnostic
    {
        public NuGetPackageInstallError(NuGetReference nugetRef, Exception exception, string script, int line) :
            base("NUGET003",
                 DiagnosticSeverity.Error,
                 $"Error installing nuget package {nugetRef} | {exception.Message}",
                 new DiagnosticTarget(script, line, 0))
        { }
    }

    class MissingEntryPoint : Diagnostic
    {
        public MissingEntryPoint(string script) :
            base("RSLYN003",
                 DiagnosticSeverity.Error,
                 $"Can not find entry point for the script",
                 new DiagnosticTarget(script, 0, 0))
        { }
    }

    class ExecutionError : Diagnostic
    {
        public ExecutionError(Exception exception, string script) :
            base("RSLYN004",
                 DiagnosticSeverity.Error,
                 $"Error occured during execution | {exception.Message}",
                 new DiagnosticTarget(script, 0, 0))
        { }
    }

    // Compile Time Errors
    class CompileError : Diagnostic
    {
        /// <summary>
        /// Starts from an empty Error diagnostic with no target, then overwrites each part from the
        /// match groups named code, message, kind, path, line and column.
        /// </summary>
        public CompileError(Match m, string script) :
            base(string.Empty,
                 DiagnosticSeverity.Error,
                 string.Empty,
                 default(DiagnosticTarget?))
        {
            Id = m.Groups["code"].Value;
            Message = m.Groups["message"].Value;

            // A kind other than error, warning or info keeps the Error severity given to the base
            // constructor.
            switch (m.Groups["kind"].Value)
            {
                case "error":
                    Severity = DiagnosticSeverity.Error;
                    break;
                case "warning":
                    Severity = DiagnosticSeverity.Warning;
                    break;
                case "info":
                    Severity = DiagnosticSeverity.Info;
                    break;
            }

            var path = m.Groups["path"].Value ?? script;
            try
            {
                var lineNum = int.Parse(m.Groups["line"].Value);
                var columnNum = int.Parse(m.Groups["column"].Value);
                Target = new DiagnosticTarget(path, lineNum, columnNum);
            }
            catch
            {
                Target = new DiagnosticTarget(path, 0, 0);
            }
        }
    }
}
