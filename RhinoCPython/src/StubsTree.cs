/*
 * Turns the exported types of one assembly into Python stub text for editor completion. Types are
 * grouped by namespace, each namespace gets a chain of package folders under a root with an
 * __init__.pyi at every level, and each type becomes a class listing its fields, properties and
 * methods with type hints mapped from .NET types. Python keywords used as names get a trailing
 * underscore. All writes go through one static lock, because instances built for different
 * assemblies append into the same namespace files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace RhinoCPython
{
    /// <summary>
    /// The public namespaces and types of one assembly as Python stubs: a package folder per
    /// namespace (A.B goes to A/B/__init__.pyi) holding a class per type, for completion.
    /// </summary>
    class StubsTree
    {
        /// <summary>
        /// Types missing here fall through to TypeHint's other branches: decimal, for one, is
        /// written as the quoted "System.Decimal".
        /// </summary>
        static readonly Dictionary<Type, string> s_pythonTypes = new Dictionary<Type, string>
        {
            [typeof(void)] = "None",
            [typeof(string)] = "str",
            [typeof(char)] = "str",
            [typeof(bool)] = "bool",
            [typeof(int)] = "int",
            [typeof(long)] = "int",
            [typeof(short)] = "int",
            [typeof(byte)] = "int",
            [typeof(uint)] = "int",
            [typeof(ulong)] = "int",
            [typeof(float)] = "float",
            [typeof(double)] = "float",
            [typeof(object)] = "object",
        };

        /// <summary>
        /// Python's keywords, which a .NET name may be (an enum's None, a parameter named from).
        /// </summary>
        static readonly HashSet<string> s_keywords = new HashSet<string>(("False None True and as assert async await break class continue def del elif else " +
            "except finally for from global if import in is lambda nonlocal not or pass raise return try while with yield").Split(' '));

        readonly Assembly _assembly;

        public StubsTree(Assembly assembly)
        {
            _assembly = assembly;
        }

        /// <summary>
        /// Writes one __init__.pyi per namespace under root, with a class for each public type;
        /// a stub already written for the namespace by another assembly is added to.
        /// </summary>
        public void BuildStubs(string root)
        {
            // When some types cannot load, GetExportedTypes throws, and the exception's Types
            // holds the loaded ones with nulls for the failures; keeping the public ones lets a
            // partly loadable assembly still get stubs.
            Type[] types;
            try { types = _assembly.GetExportedTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null && t.IsPublic).ToArray(); }

            // Nested types and types in the global namespace get no stub.
            foreach (var group in types.Where(t => !t.IsNested && !string.IsNullOrEmpty(t.Namespace)).GroupBy(t => t.Namespace))
            {
                var parts = group.Key.Split('.');
                var stub = new StringBuilder();
                // Ordinal name order keeps the class order within a namespace the same from run to
                // run.
                foreach (var type in group.OrderBy(t => t.Name, StringComparer.Ordinal))
                    WriteClass(stub, type);

                // assemblies are stubbed side by side, and share namespaces
                lock (s_writeLock)
                {
                    // every enclosing namespace is a package too
                    var folder = root;
                    // For namespace A.B this creates root/A and root/A/B, with an empty
                    // __init__.pyi in each where none exists, so A is a package; the classes then
                    // go into root/A/B/__init__.pyi.
                    foreach (var part in parts)
                    {
                        folder = Path.Combine(folder, part);
                        Directory.CreateDirectory(folder);
                        var init = Path.Combine(folder, "__init__.pyi");
                        if (!File.Exists(init))
                            File.WriteAllText(init, string.Empty);
                    }
                    // Appending rather than overwriting lets classes from several assemblies share
                    // one namespace file.
                    File.AppendAllText(Path.Combine(folder, "__init__.pyi"), stub.ToString());
                }
            }
        }

        static readonly object s_writeLock = new object();

        static void WriteClass(StringBuilder stub, Type type)
        {
            stub.Append($"class {PythonName(type)}:\n");
            var members = 0;
            // DeclaredOnly keeps inherited members out, so each class lists only what its own type
            // declares.
            const BindingFlags Public = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

            if (type.IsEnum)
            {
                foreach (var name in Enum.GetNames(type))
                {
                    // Each enum value is annotated with the enum's class: Red in enum Color
                    // becomes "    Red: Color".
                    stub.Append($"    {Safe(name)}: {PythonName(type)}\n");
                    members++;
                }
            }
            else
            {
                foreach (var field in type.GetFields(Public).Where(f => !f.IsSpecialName))
                {
                    stub.Append($"    {Safe(field.Name)}: {TypeHint(field.FieldType)}\n");
                    members++;
                }
                // Indexers have index parameters and no attribute form, so they are left out.
                foreach (var property in type.GetProperties(Public).Where(p => p.GetIndexParameters().Length == 0))
                {
                    stub.Append($"    {Safe(property.Name)}: {TypeHint(property.PropertyType)}\n");
                    members++;
                }
                // Special names drop accessors, operators and event methods; overloads collapse to
                // the first method of each name that GetMethods returns.
                foreach (var method in type.GetMethods(Public).Where(m => !m.IsSpecialName).GroupBy(m => m.Name).Select(g => g.First()))
                {
                    var self = method.IsStatic ? new List<string>() : new List<string> { "self" };
                    // A parameter without a name is named by position: an unnamed second parameter
                    // becomes arg1.
                    var parameters = self.Concat(method.GetParameters().Select(p => $"{Safe(p.Name ?? $"arg{p.Position}")}: {TypeHint(p.ParameterType)}"));
                    if (method.IsStatic)
                        stub.Append("    @staticmethod\n");
                    stub.Append($"    def {Safe(method.Name)}({string.Join(", ", parameters)}) -> {TypeHint(method.ReturnType)}: ...\n");
                    members++;
                }
            }

            // A class with no members gets "..." so its body is still valid Python.
            if (members == 0)
                stub.Append("    ...\n");
            stub.Append("\n");
        }

        /// <summary>
        /// A generic type's name drops its arity: List`1 is List.
        /// </summary>
        static string PythonName(Type type)
        {
            var tick = type.Name.IndexOf('`');
            return tick < 0 ? type.Name : type.Name.Substring(0, tick);
        }

        /// <summary>
        /// A keyword such as from becomes from_.
        /// </summary>
        static string Safe(string name) => s_keywords.Contains(name) ? name + "_" : name;

        static string TypeHint(Type type)
        {
            // Arrays, pointers and by-ref types are unwrapped to their element: int[] and ref int
            // both give int, and int[][] gives int too.
            while (type.HasElementType)
                type = type.GetElementType();
            if (s_pythonTypes.TryGetValue(type, out var name))
                return name;
            // Other types become quoted forward references with their namespace: List<int> is Name
            // List`1 in System.Collections.Generic, so it gives "System.Collections.Generic.List";
            // generic parameters become object.
            return type.IsGenericParameter || type.Namespace is null ? "object" : $"\"{type.Namespace}.{PythonName(type)}\"";
        }
    }
}
