// Stand-in for the host application's scripting platform: languages, their registry and status.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Languages
{
    public interface ILanguage
    {
        LanguageIdentity Id { get; }
        LanguageStatus Status { get; }
        IEnvirons Environs { get; }
        IEditorSupport EditorSupport { get; }
        IStorageFilter StorageFilter { get; }
        IEnumerable<CodeTemplate> Templates { get; }
        Code CreateCode();
        Code CreateCode(IStorage storage);
        Code CreateCode(ICodeTemplate template);
        bool Execute(ExecConfigs configs, Code code);
    }

    /// <summary>
    /// A language whose codes are of type TCode; the executor runs them.
    /// </summary>
    public abstract class Language<TCode> : ILanguage where TCode : Code
    {
        public abstract LanguageIdentity Id { get; }
        public LanguageStatus Status { get; } = new LanguageStatus();
        public abstract IEnvirons Environs { get; }
        public abstract IExecutor<TCode> Executor { get; }
        public virtual IEditorSupport<TCode> EditorSupport => null;
        IEditorSupport ILanguage.EditorSupport => EditorSupport;
        public abstract IStorageFilter StorageFilter { get; }
        public virtual IEnumerable<CodeTemplate> Templates { get; } = new List<CodeTemplate>();

        public abstract TCode CreateCode();

        public TCode CreateCode(IStorage storage)
        {
            var code = CreateCode();
            code.Title = storage.Title;
            code.Text.Update(storage.Data);
            code.Storage = storage;
            return code;
        }

        public TCode CreateCode(ICodeTemplate template)
        {
            var code = CreateCode();
            code.Title = template.Title;
            code.Text.Update(template.Text);
            return code;
        }

        Code ILanguage.CreateCode() => CreateCode();
        Code ILanguage.CreateCode(IStorage storage) => CreateCode(storage);
        Code ILanguage.CreateCode(ICodeTemplate template) => CreateCode(template);

        bool ILanguage.Execute(ExecConfigs configs, Code code) => Executor.Execute(configs, (TCode)code);

        public override string ToString() => Id.ToString();
    }

    /// <summary>
    /// The registered languages: every non-abstract language class in the loaded assemblies,
    /// found when first asked and again after an assembly that may hold one loads.
    /// </summary>
    public sealed class LanguageCollection : IEnumerable<ILanguage>, INotifyCollectionChanged
    {
        List<ILanguage> _languages;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        internal LanguageCollection()
        {
            AppDomain.CurrentDomain.AssemblyLoad += (s, e) =>
            {
                if (!MayHoldLanguages(e.LoadedAssembly))
                    return;
                _languages = null;
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            };
        }

        public IEnumerable<ILanguage> Query() => _languages ??= Discover();

        public ILanguage OfIdentity(LanguageIdentity id) => Query().FirstOrDefault(l => l.Id.Equals(id));

        // A language is made once: one that initializes a runtime keeps it for the process.
        readonly ConcurrentDictionary<Type, ILanguage> _made = new ConcurrentDictionary<Type, ILanguage>();

        List<ILanguage> Discover()
        {
            var languages = new List<ILanguage>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(MayHoldLanguages))
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }

                foreach (var type in types.Where(t => typeof(ILanguage).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null))
                    languages.Add(_made.GetOrAdd(type, t => (ILanguage)Activator.CreateInstance(t)));
            }
            return languages;
        }

        // Only this assembly and those that reference it can hold a language class; the types of
        // others are not looked at, as some fail to load here.
        static bool MayHoldLanguages(System.Reflection.Assembly assembly)
        {
            var platform = typeof(ILanguage).Assembly;
            return !assembly.IsDynamic && (assembly == platform || assembly.GetReferencedAssemblies().Any(r => r.Name == platform.GetName().Name));
        }

        public IEnumerator<ILanguage> GetEnumerator() => Query().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed partial class LanguageStatus
    {
        public LanguageState CurrentState { get; private set; } = new LanguageReadyState();

        public event EventHandler<LanguageStatusChangedEventArgs> StatusChanged;
    }

    public sealed class LanguageStatusChangedEventArgs : EventArgs
    {
        public LanguageState State { get; }
        public LanguageStatusChangedEventArgs(LanguageState state) { State = state; }
    }

    public abstract class LanguageState
    {
        public float Progress { get; protected set; }
        public string Message { get; protected set; }
    }

    public sealed class LanguageReadyState : LanguageState
    {
        public LanguageReadyState() { Progress = 1f; Message = "Ready"; }
    }

    public interface ILanguageWaitState { }

    public interface ILanguageWaitState<T> : ILanguageWaitState
    {
        T Wait();
    }

    /// <summary>
    /// A language waiting on a yes/no answer before it can go on: Wait blocks until Clear gives
    /// the answer; Clear with no answer declines.
    /// </summary>
    public class LanguageWaitQuestionState : LanguageState, ILanguageWaitState<bool>
    {
        readonly System.Threading.ManualResetEventSlim _answered = new System.Threading.ManualResetEventSlim(false);
        bool _answer;

        public LanguageWaitQuestionState(float progress, string message) { Progress = progress; Message = message; }

        public virtual void Clear() => Clear(false);

        public virtual void Clear(bool answer)
        {
            _answer = answer;
            _answered.Set();
        }

        public virtual bool Wait()
        {
            _answered.Wait();
            return _answer;
        }
    }

    public sealed class LanguageTaxon
    {
        public string Id { get; }
        public string Family { get; }
        public LanguageTaxon(string id, string family) { Id = id; Family = family; }
    }

    /// <summary>
    /// Name, taxon id and version of a language; two identities are equal when all three are.
    /// </summary>
    public sealed class LanguageIdentity : IEquatable<LanguageIdentity>
    {
        public string Name { get; }
        public Version Version { get; }
        public LanguageTaxon Taxon { get; }
        public string PrettyName => $"{Name} {Version}";
        public string Text => $"{Taxon.Id}@{Version}";

        public LanguageIdentity(string name, string id, Version version)
        {
            Name = name;
            Version = version;
            Taxon = new LanguageTaxon(id, id.Split('.').Last());
        }

        [System.Text.Json.Serialization.JsonConstructor]
        LanguageIdentity(string name, Version version, LanguageTaxon taxon) { Name = name; Version = version; Taxon = taxon; }

        public bool Equals(LanguageIdentity other) => other is object && Name == other.Name && Taxon.Id == other.Taxon.Id && Version == other.Version;
        public override bool Equals(object obj) => Equals(obj as LanguageIdentity);
        public override int GetHashCode() => (Name, Taxon.Id, Version).GetHashCode();
        public static bool operator ==(LanguageIdentity l, LanguageIdentity r) => l is null ? r is null : l.Equals(r);
        public static bool operator !=(LanguageIdentity l, LanguageIdentity r) => !(l == r);
        public override string ToString() => PrettyName;
    }
}
