// Stand-in for the host application's SDK: command-line getters. They take the next typed word
// from RhinoApp's command-line input; an empty line (or "_Enter" in a script) gives nothing. A
// leading "_" (English name) is ignored, and "Name=Value" sets a list option in one word. Objects
// are picked by typing their ids, points as "x,y,z".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input
{
    public enum GetResult
    {
        Cancel,
        Nothing,
        Option,
        Number,
        Point,
        String,
        Object
    }

    public static class RhinoGet
    {
        public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
        {
            var go = new Custom.GetObject { GeometryFilter = filter };
            go.SetCommandPrompt(prompt);
            go.AcceptNothing(acceptNothing);
            var result = go.Get();
            rhObject = result == GetResult.Object ? go.Object(0) : null;
            return result == GetResult.Object ? Result.Success : result == GetResult.Nothing ? Result.Nothing : Result.Cancel;
        }

        /// <summary>
        /// Takes object ids until an empty line; with acceptNothing, no object at all is a success
        /// and rhObjects is null.
        /// </summary>
        public static Result GetMultipleObjects(string prompt, bool acceptNothing, ObjectType filter, out ObjRef[] rhObjects)
        {
            rhObjects = null;
            var picked = new List<ObjRef>();
            var go = new Custom.GetObject { GeometryFilter = filter };
            go.SetCommandPrompt(prompt);
            go.AcceptNothing(true);
            GetResult result;
            while ((result = go.Get()) == GetResult.Object)
            {
                picked.Add(go.Object(0));
            }
            if (result == GetResult.Cancel || (picked.Count == 0 && !acceptNothing))
            {
                return Result.Cancel;
            }
            rhObjects = picked.Count > 0 ? picked.ToArray() : null;
            return Result.Success;
        }

        public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber) => GetNumber(prompt, acceptNothing, ref outputNumber, double.MinValue, double.MaxValue);

        /// <summary>
        /// Takes a number within lowerLimit and upperLimit; one outside them is reported and asked
        /// for again. Nothing keeps outputNumber, when acceptNothing allows it.
        /// </summary>
        public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber, double lowerLimit, double upperLimit)
        {
            while (true)
            {
                var word = Custom.GetBase.Prompt($"{prompt} <{outputNumber.ToString(CultureInfo.InvariantCulture)}>");
                if (string.IsNullOrEmpty(word))
                {
                    return word != null && acceptNothing ? Result.Success : Result.Cancel;
                }
                if (!double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                {
                    RhinoApp.WriteLine($"Invalid number: {word}");
                    continue;
                }
                if (number < lowerLimit || number > upperLimit)
                {
                    RhinoApp.WriteLine($"The number must be between {lowerLimit} and {upperLimit}");
                    continue;
                }
                outputNumber = number;
                return Result.Success;
            }
        }

        /// <summary>
        /// Takes the line's two end points.
        /// </summary>
        public static Result GetLine(out Line line)
        {
            line = Line.Unset;
            var gp = new Custom.GetPoint();
            gp.SetCommandPrompt("Start of line");
            if (gp.Get() != GetResult.Point)
            {
                return Result.Cancel;
            }
            var from = gp.Point();
            gp.SetCommandPrompt("End of line");
            if (gp.Get() != GetResult.Point)
            {
                return Result.Cancel;
            }
            line = new Line(from, gp.Point());
            return Result.Success;
        }
    }
}

namespace Rhino.Input.Custom
{
    public class CommandLineOption
    {
        internal CommandLineOption(string name, int index, string[] listValues, int listIndex)
        {
            LocalName = name;
            Index = index;
            ListValues = listValues;
            CurrentListOptionIndex = listIndex;
        }

        public string LocalName { get; }

        public int Index { get; }

        public int CurrentListOptionIndex { get; internal set; }

        internal string[] ListValues { get; }
    }

    /// <summary>
    /// What every getter shares: the prompt, whether nothing is accepted, and the typed options.
    /// </summary>
    public abstract class GetBase
    {
        readonly List<CommandLineOption> _options = new List<CommandLineOption>();
        string _prompt = string.Empty;
        bool _acceptNothing;
        CommandLineOption _option;

        public void SetCommandPrompt(string prompt)
        {
            _prompt = prompt;
        }

        public void AcceptNothing(bool enable)
        {
            _acceptNothing = enable;
        }

        public int AddOption(string englishOption)
        {
            _options.Add(new CommandLineOption(englishOption, _options.Count + 1, null, -1));
            return _options.Count;
        }

        public int AddOptionList(string englishOptionName, IEnumerable<string> listValues, int listCurrentIndex)
        {
            _options.Add(new CommandLineOption(englishOptionName, _options.Count + 1, listValues.ToArray(), listCurrentIndex));
            return _options.Count;
        }

        public CommandLineOption Option()
        {
            return _option;
        }

        /// <summary>
        /// Prints the prompt and returns the next typed word without its leading "_"; "" for
        /// nothing, null at the end of input.
        /// </summary>
        internal static string Prompt(string prompt)
        {
            RhinoApp.Write(prompt + ": ");
            var word = RhinoApp.ReadCommandLineWord();
            return word == null ? null : word == "_Enter" ? "" : word.TrimStart('_');
        }

        /// <summary>
        /// Asks until a word is an option or is taken by accept: Option, Nothing for an empty line
        /// when nothing is accepted, else Cancel; a word that neither takes is reported invalid.
        /// </summary>
        protected GetResult Get(Func<string, GetResult?> accept)
        {
            _option = null;
            while (true)
            {
                var word = Prompt(_options.Count > 0
                    ? $"{_prompt} ( {string.Join("  ", _options.Select(o => o.ListValues == null ? o.LocalName : $"{o.LocalName}={o.ListValues[o.CurrentListOptionIndex]}"))} )"
                    : _prompt);
                if (string.IsNullOrEmpty(word))
                {
                    return word != null && _acceptNothing ? GetResult.Nothing : GetResult.Cancel;
                }

                var parts = word.Split(new[] { '=' }, 2);
                _option = _options.FirstOrDefault(o => string.Equals(o.LocalName, parts[0], StringComparison.OrdinalIgnoreCase));
                if (_option != null)
                {
                    if (_option.ListValues == null || ReadListValue(_option, parts.Length > 1 ? parts[1].TrimStart('_') : null))
                    {
                        return GetResult.Option;
                    }
                    continue;
                }

                var result = accept(word);
                if (result.HasValue)
                {
                    return result.Value;
                }
                RhinoApp.WriteLine($"Invalid input: {word}");
            }
        }

        static bool ReadListValue(CommandLineOption option, string value)
        {
            value = value ?? Prompt($"{option.LocalName} ( {string.Join("  ", option.ListValues)} )");
            var index = Array.FindIndex(option.ListValues, v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                RhinoApp.WriteLine($"Invalid {option.LocalName}: {value}");
                return false;
            }
            option.CurrentListOptionIndex = index;
            return true;
        }
    }

    public class GetOption : GetBase
    {
        public GetResult Get() => Get(word => null);
    }

    public class GetString : GetBase
    {
        string _result;

        public GetResult Get() => Get(word =>
        {
            _result = word;
            return GetResult.String;
        });

        public string StringResult() => _result;
    }

    /// <summary>
    /// Picks a document object by its typed id.
    /// </summary>
    public class GetObject : GetBase
    {
        ObjRef _picked;

        public ObjectType GeometryFilter { get; set; } = ObjectType.AnyObject;

        public bool SubObjectSelect { get; set; }

        public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects)
        {
        }

        public void EnableHighlight(bool enable)
        {
        }

        public GetResult Get() => Get(word =>
        {
            var doc = RhinoDoc.ActiveDoc;
            var obj = Guid.TryParse(word, out var id) ? doc?.Objects.Find(id) : null;
            if (obj == null || (obj.ObjectType & GeometryFilter) == 0)
            {
                RhinoApp.WriteLine($"No {GeometryFilter.ToString().ToLowerInvariant()} object has the id {word}");
                return null;
            }
            _picked = new ObjRef(doc, id);
            return GetResult.Object;
        });

        public ObjRef Object(int index) => index == 0 ? _picked : null;
    }

    public class GetPointDrawEventArgs : EventArgs
    {
        internal GetPointDrawEventArgs(Point3d currentPoint)
        {
            CurrentPoint = currentPoint;
        }

        public Point3d CurrentPoint { get; }

        public Display.DisplayPipeline Display { get; } = new Display.DisplayPipeline();
    }

    /// <summary>
    /// Takes a point typed as "x,y,z"; the dynamic drawing is shown for it before it is taken.
    /// </summary>
    public class GetPoint : GetBase
    {
        Point3d _point;

        protected virtual void OnDynamicDraw(GetPointDrawEventArgs e)
        {
        }

        public GetResult Get() => Get(word =>
        {
            var xyz = word.Split(',');
            var values = new double[3];
            if (xyz.Length != 3 || !xyz.Select((s, i) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])).All(ok => ok))
            {
                return null;
            }
            _point = new Point3d(values[0], values[1], values[2]);
            OnDynamicDraw(new GetPointDrawEventArgs(_point));
            return GetResult.Point;
        });

        public Point3d Point() => _point;
    }
}
