/*
 * Converts between Rhino code-editor types and Eto types: a language identity is resolved through
 * RhinoCode.Languages, and fonts carry only family and size in both directions.
 */
using Eto.Drawing;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlugin.Extensions;

static class RhinoCodeExtensions
{
    public static ILanguage ToLanguage(this LanguageIdentity langId)
    {
        return RhinoCode.Languages.OfIdentity(langId);
    }

    public static Font ToEtoFont(this EditorFont font)
    {
        return new Font(font.Family, font.Size);
    }

    public static EditorFont ToEditorFont(this Font font)
    {
        return new EditorFont(font.FamilyName, font.Size);
    }
}
