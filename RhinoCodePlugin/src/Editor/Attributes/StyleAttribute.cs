/*
 * Marks a class with a style identifier; at most one per class, and it is not inherited.
 */
using System;

namespace RhinoCodePlugin.Editor.Attributes
{
  [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
  sealed class StyleAttribute : Attribute
  {
    public StyleAttribute(string styleId)
    {
      StyleId = styleId;
    }

    public string StyleId { get; }
  }
}
