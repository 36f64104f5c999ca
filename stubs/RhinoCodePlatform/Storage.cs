// Stand-in for the host application's scripting platform: where codes are kept (files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Rhino.Runtime.Code.Storage
{
    /// <summary>
    /// FileStorage reads the file again on each Data call and writes the bytes on Store, also
    /// remembering them. It starts one file watcher when the first StorageStateChanged handler is
    /// added. StorageExtensionFilter takes a storage when its Uri's extension, with the dot
    /// removed, matches an entry.
    /// </summary>
    public sealed class StorageData
    {
        public byte[] Bytes { get; }
        public StorageData(byte[] bytes) { Bytes = bytes; }
    }

    public interface IStorageTemplate
    {
        string Uri { get; }
    }

    public interface IStorage : IStorageTemplate
    {
        string Title { get; }
        bool Exists { get; }
        StorageData Data { get; }
        bool Store(StorageData data);

        event EventHandler<StorageEventArgs> StorageStateChanged;
        event EventHandler<StorageEventArgs> StorageLoaded;
        event EventHandler<StorageEventArgs> StorageStored;
        event EventHandler<StorageEventArgs> StorageRenamed;
        event EventHandler<StorageEventArgs> StorageDeleted;
    }

    public class StorageEventArgs : EventArgs { }
    public sealed class StorageLoadedEventArgs : StorageEventArgs { }
    public sealed class StorageStoredEventArgs : StorageEventArgs { }
    public sealed class StorageRenamedEventArgs : StorageEventArgs { }
    public sealed class StorageDeletedEventArgs : StorageEventArgs { }
    public sealed class StorageStateChangedEventArgs : StorageEventArgs { }

    /// <summary>
    /// A file; a change made to it from outside raises StorageStateChanged.
    /// </summary>
    public sealed class FileStorage : IStorage
    {
        FileSystemWatcher _watcher;
        EventHandler<StorageEventArgs> _stateChanged;
        byte[] _stored;

        public FileStorage(string filePath)
        {
            FilePath = Path.GetFullPath(filePath);
        }

        public string FilePath { get; }
        public string Uri => FilePath;
        public string Title => Path.GetFileName(FilePath);
        public bool Exists => File.Exists(FilePath);
        /// <summary>
        /// Read on every call without raising StorageLoaded: a code's stored status compares its
        /// text with this, and the editor reads that status from its StorageLoaded handler.
        /// </summary>
        public StorageData Data => new StorageData(File.ReadAllBytes(FilePath));

        public bool Store(StorageData data)
        {
            _stored = data.Bytes;
            File.WriteAllBytes(FilePath, data.Bytes);
            StorageStored?.Invoke(this, new StorageStoredEventArgs());
            return true;
        }

        public event EventHandler<StorageEventArgs> StorageStateChanged
        {
            add
            {
                if (_watcher is null)
                {
                    _watcher = new FileSystemWatcher(Path.GetDirectoryName(FilePath), Path.GetFileName(FilePath));
                    // a change is from outside when the file no longer holds what was stored here
                    _watcher.Changed += (s, e) => { if (_stored is null || !File.ReadAllBytes(FilePath).SequenceEqual(_stored)) _stateChanged?.Invoke(this, new StorageStateChangedEventArgs()); };
                    _watcher.Deleted += (s, e) => StorageDeleted?.Invoke(this, new StorageDeletedEventArgs());
                    _watcher.Renamed += (s, e) => StorageRenamed?.Invoke(this, new StorageRenamedEventArgs());
                    _watcher.EnableRaisingEvents = true;
                }
                _stateChanged += value;
            }
            remove { _stateChanged -= value; }
        }
        public event EventHandler<StorageEventArgs> StorageLoaded;
        public event EventHandler<StorageEventArgs> StorageStored;
        public event EventHandler<StorageEventArgs> StorageRenamed;
        public event EventHandler<StorageEventArgs> StorageDeleted;
    }

    public interface IStorageFilter
    {
        bool Accepts(IStorage storage);
    }

    /// <summary>
    /// Takes files by extension, compared without case.
    /// </summary>
    public sealed class StorageExtensionFilter : IStorageFilter
    {
        public string DefaultExtension { get; }
        public IEnumerable<string> Extensions { get; }

        public StorageExtensionFilter(string defaultExtension, IEnumerable<string> extensions)
        {
            DefaultExtension = defaultExtension;
            Extensions = extensions;
        }

        public bool Accepts(IStorage storage) =>
            Extensions.Any(e => string.Equals(Path.GetExtension(storage.Uri).TrimStart('.'), e, StringComparison.OrdinalIgnoreCase));
    }
}
