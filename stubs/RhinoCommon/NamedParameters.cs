// Stand-in for the host application's SDK: named callbacks. A plug-in registers a callback under
// a name; the host's native side runs it by name with named parameters, and reads back what the
// callback set.
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;

namespace Rhino.Runtime
{
    public class NamedParametersEventArgs : EventArgs
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Set<T>(string name, T value) => _values[name] = value;

        bool TryGet<T>(string name, out T value)
        {
            var found = _values.TryGetValue(name, out var item) && item is T;
            value = found ? (T)item : default(T);
            return found;
        }

        public bool TryGetBool(string name, out bool value) => TryGet(name, out value);
        public bool TryGetInt(string name, out int value) => TryGet(name, out value);
        public bool TryGetUnsignedInt(string name, out uint value) => TryGet(name, out value);
        public bool TryGetDouble(string name, out double value) => TryGet(name, out value);
        public bool TryGetString(string name, out string value) => TryGet(name, out value);
        public bool TryGetGuid(string name, out Guid value) => TryGet(name, out value);
        public bool TryGetGuids(string name, out Guid[] value) => TryGet(name, out value);
        public bool TryGetPoint(string name, out Point3d value) => TryGet(name, out value);
        public bool TryGetPoints(string name, out Point3d[] value) => TryGet(name, out value);
        public bool TryGetVector(string name, out Vector3d value) => TryGet(name, out value);
        public bool TryGetLine(string name, out Line value) => TryGet(name, out value);
        public bool TryGetArc(string name, out Arc value) => TryGet(name, out value);
        public bool TryGetPlane(string name, out Plane value) => TryGet(name, out value);

        /// <summary>
        /// One geometry object or several, given as an array.
        /// </summary>
        public bool TryGetGeometry(string name, out GeometryBase[] value)
        {
            if (TryGet(name, out GeometryBase one))
            {
                value = new[] { one };
                return true;
            }
            return TryGet(name, out value);
        }
    }

    public static partial class HostUtils
    {
        static readonly Dictionary<string, EventHandler<NamedParametersEventArgs>> s_namedCallbacks = new Dictionary<string, EventHandler<NamedParametersEventArgs>>();

        public static void RegisterNamedCallback(string name, EventHandler<NamedParametersEventArgs> callback)
        {
            s_namedCallbacks[name] = callback;
        }

        /// <summary>
        /// Runs the callback registered under name with args; false when none is.
        /// </summary>
        public static bool ExecuteNamedCallback(string name, NamedParametersEventArgs args)
        {
            if (!s_namedCallbacks.TryGetValue(name, out var callback))
            {
                return false;
            }
            callback(null, args);
            return true;
        }
    }
}
