// Stand-in for the host application's SDK: the wrappers that pass strings and arrays to native
// code. The native pointer of a wrapper is a GCHandle pointer to the value it wraps: a
// StringBuilder for a string, a List for an array.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

using Rhino.Geometry;

namespace Rhino.Runtime.InteropWrappers
{
    public abstract class NativeValueWrapper<T> : IDisposable where T : class
    {
        GCHandle _handle;

        protected NativeValueWrapper(T value)
        {
            Value = value;
            _handle = GCHandle.Alloc(value);
        }

        ~NativeValueWrapper()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (_handle.IsAllocated)
            {
                _handle.Free();
            }
            GC.SuppressFinalize(this);
        }

        protected T Value { get; }

        protected IntPtr Pointer => GCHandle.ToIntPtr(_handle);
    }

    public class StringWrapper : NativeValueWrapper<StringBuilder>
    {
        public StringWrapper() : this(string.Empty)
        {
        }

        public StringWrapper(string s) : base(new StringBuilder(s ?? string.Empty))
        {
        }

        public IntPtr NonConstPointer => Pointer;

        public IntPtr ConstPointer => Pointer;

        public override string ToString() => Value.ToString();
    }

    public class SimpleArrayGuid : NativeValueWrapper<List<Guid>>
    {
        public SimpleArrayGuid() : base(new List<Guid>())
        {
        }

        public IntPtr NonConstPointer() => Pointer;

        public Guid[] ToArray() => Value.ToArray();
    }

    public class SimpleArrayPoint3d : NativeValueWrapper<List<Point3d>>
    {
        public SimpleArrayPoint3d() : base(new List<Point3d>())
        {
        }

        public IntPtr NonConstPointer() => Pointer;

        public Point3d[] ToArray() => Value.ToArray();
    }
}

namespace Rhino.Runtime.InteropWrappers
{
    public static class RhinoDib
    {
        /// <summary>
        /// The bitmap behind a native device-independent bitmap (a GCHandle pointer to a Bitmap);
        /// with deleteDib the native one is released.
        /// </summary>
        public static Bitmap ToBitmap(IntPtr pRhinoDib, bool deleteDib)
        {
            var handle = GCHandle.FromIntPtr(pRhinoDib);
            var bitmap = handle.Target as Bitmap;
            if (deleteDib)
            {
                handle.Free();
            }
            return bitmap;
        }
    }
}
