/*
 * Rewrites an XML tree in place. NormalizeElements visits every descendant element and renames
 * those whose lower-cased local names match StringLookup values. It then expands a
 * semicolon-separated property attribute into separate attributes, recurses into the children, and
 * finally may add a class-style attribute named by a caller function. The single-value Add helpers
 * do nothing when their target attribute already exists. AddSpanDecoration instead merges new
 * decorations into the existing attribute. Every name and accepted value comes from StringLookup
 * by numeric key.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;

#pragma warning disable 1591

internal sealed class XmlStyleNormalizer
{
    /// <summary>
    /// Lookup keys for the non-numeric values AddSpanAlignment accepts. They are checked in order,
    /// and the first match wins.
    /// </summary>
    private static readonly int[] AlignmentValueKeys = new int[]
    {
        1975050512, 1975050501, 1975054068, 1975054055,
        1975050556, 1975054043, 1975054025, 1975054012,
        1975053997, 1975050412, 1975053986, 1975053970,
        1975053954, 1975053942, 1975053930, 1975053909
    };

    /// <summary>
    /// Processes each element in this order: rename, property expansion, recursion, then func. func
    /// therefore sees the renamed element with children already normalized. Renaming keeps the
    /// original namespace. Matching uses the lower-cased local name.
    /// </summary>
    internal static void NormalizeElements(XContainer data, Func<XElement, string> func)
    {
        foreach (XElement xel in data.Elements())
        {
            XName name = xel.Name;
            string newName = null;
            string localName = name.LocalName.ToLower();
            if (localName == StringLookup.GetString(1975050483))
            {
                newName = StringLookup.GetString(1975050332);
            }
            else if (localName == StringLookup.GetString(1975050469))
            {
                newName = StringLookup.GetString(1975050326);
                // This branch both renames the element and adds a decoration taken from a
                // looked-up value.
                AddSpanDecoration(xel, StringLookup.GetString(1975050315));
            }
            else if (localName == StringLookup.GetString(1975050456) || localName == StringLookup.GetString(1975050451))
            {
                newName = StringLookup.GetString(1975050295);
            }
            else if (localName == StringLookup.GetString(1975050435))
            {
                newName = StringLookup.GetString(1975050326);
            }
            else if (localName == StringLookup.GetString(1975050420) || localName == StringLookup.GetString(1975050412))
            {
                newName = StringLookup.GetString(1975050279);
            }
            else if (localName == StringLookup.GetString(1975050401) || localName == StringLookup.GetString(1975050393))
            {
                newName = StringLookup.GetString(1975050264);
            }
            else if (localName == StringLookup.GetString(1975050380) || localName == StringLookup.GetString(1975050372))
            {
                // The attribute is moved before the rename. RenameAttribute looks only at
                // attribute names, so the order has no effect on which attribute is found.
                RenameAttribute(xel);
                newName = StringLookup.GetString(1975056783);
            }
            else if (localName == StringLookup.GetString(1975050356) || localName == StringLookup.GetString(1975050348))
            {
                newName = StringLookup.GetString(1975050255);
            }
            // Elements with no match keep their name but still get property expansion and
            // recursion.
            if (!string.IsNullOrEmpty(newName))
            {
                xel.Name = XName.Get(newName, name.NamespaceName);
            }
            AddStyleProperties(xel);
            NormalizeElements(xel, func);
            // With a null func, or a null or empty result, no class attribute is added.
            if (func != null)
            {
                string className = func(xel);
                if (!string.IsNullOrEmpty(className))
                {
                    AddStyleAttribute(xel, className);
                }
            }
        }
    }

    /// <summary>
    /// Finds the first attribute whose local name matches case-insensitively, removes it, and
    /// re-adds its value under a namespace-less name. If an attribute with the target name already
    /// exists, the removed value is dropped and the existing one kept.
    /// </summary>
    private static void RenameAttribute(XElement xe)
    {
        XAttribute xa = null;
        foreach (XAttribute att in xe.Attributes())
        {
            if (string.Compare(att.Name.LocalName, StringLookup.GetString(1975050751), true) == 0)
            {
                xa = att;
                break;
            }
        }
        if (xa == null)
            return;

        xa.Remove();

        XName xname = XName.Get(StringLookup.GetString(1975050736));
        if (xe.Attribute(xname) != null)
            return;
        xe.Add(new XAttribute(xname, xa.Value));
    }
    /// <summary>
    /// Unlike the other lookups, this comparison is case-sensitive. If a matching attribute already
    /// exists, the element keeps it untouched. Otherwise a new attribute is created from a
    /// looked-up format string with propName as its argument.
    /// </summary>
    private static void AddStyleAttribute(XElement xe, string propName)
    {
        XAttribute xa = null;
        foreach (XAttribute att in xe.Attributes())
        {
            if (string.Compare(att.Name.LocalName, StringLookup.GetString(1975050722)) == 0)
            {
                xa = att;
                break;
            }
        }
        if (xa != null)
            return;

        xe.Add(new XAttribute(XName.Get(StringLookup.GetString(1975050722)), string.Format(StringLookup.GetString(1975050710), propName)));
    }
    /// <summary>
    /// Finds the property attribute case-insensitively. Empty values, and values starting with a
    /// looked-up prefix, are left in place. Otherwise the attribute is removed and each ';' segment
    /// is parsed as name:value. A segment that does not split into exactly two parts on ':' is
    /// dropped, as is an unrecognized name. For example, "n:v;x" handles only "n:v", and a trailing
    /// ';' yields an empty segment that is ignored.
    /// </summary>
    private static void AddStyleProperties(XElement xe)
    {
        XAttribute xa = null;
        foreach (XAttribute att in xe.Attributes())
        {
            if (string.Compare(att.Name.LocalName, StringLookup.GetString(1975050676), true) == 0)
            {
                xa = att;
                break;
            }
        }
        if (xa == null)
            return;

        string propstr = xa.Value;
        if (propstr == null)
            return;
        propstr = propstr.Trim();
        if (propstr == string.Empty || propstr.StartsWith(StringLookup.GetString(1975051554)))
            return;

        xa.Remove();

        string[] props = propstr.Split(new char[] { ';' });
        foreach (string prop in props)
        {
            string[] vals = prop.Split(new char[] { ':' });
            if (vals.Length == 2)
            {
                string name = vals[0].Trim().ToLower(), value = vals[1].Trim();

                if (name == StringLookup.GetString(1975050664))
                    AddSpanForeground(xe, value);
                else if (name == StringLookup.GetString(1975050650))
                    AddSpanStyle(xe, value);
                else if (name == StringLookup.GetString(1975050629))
                    AddSpanAlignment(xe, value);
                else if (name == StringLookup.GetString(1975050615))
                    AddSpanDecoration(xe, value);
            }
        }
    }

    /// <summary>
    /// The value is copied as given, with no validation.
    /// </summary>
    private static void AddSpanForeground(XElement xe, string value)
    {
        XName xname = XName.Get(StringLookup.GetString(1975050589));
        if (xe.Attribute(xname) != null)
            return;
        xe.Add(new XAttribute(xname, value));
    }
    /// <summary>
    /// Lower-cases the value and keeps it only if it equals one of three looked-up values. Any
    /// other value adds nothing.
    /// </summary>
    private static void AddSpanStyle(XElement xe, string value)
    {
        XName xname = XName.Get(StringLookup.GetString(1975050572));
        if (xe.Attribute(xname) != null)
            return;
        string str = null;
        value = value.Trim().ToLower();
        if (value == StringLookup.GetString(1975050556) || value == StringLookup.GetString(1975050393) || value == StringLookup.GetString(1975050547))
        {
            str = value;
        }
        if (str == null)
            return;
        xe.Add(new XAttribute(xname, str));
    }
    /// <summary>
    /// An integer string such as "12" is accepted as-is. Any other value is lower-cased and kept
    /// only if it equals a value from AlignmentValueKeys.
    /// </summary>
    private static void AddSpanAlignment(XElement xe, string value)
    {
        XName xname = XName.Get(StringLookup.GetString(1975050529));
        if (xe.Attribute(xname) != null)
            return;
        value = value.Trim();
        string str = null;
        int size;
        if (int.TryParse(value, out size))
        {
            str = value;
        }
        else
        {
            value = value.ToLower();
            foreach (int key in AlignmentValueKeys)
            {
                if (value == StringLookup.GetString(key))
                {
                    str = value;
                    break;
                }
            }
        }
        if (str == null)
            return;
        xe.Add(new XAttribute(xname, str));
    }
    /// <summary>
    /// Combines the decorations already on the attribute with those in value. Output is rebuilt by
    /// Contains checks in a fixed order (Underline, OverLine, Strikethrough, Baseline), so
    /// duplicates collapse to one entry and input order is not kept. When nothing is recognized,
    /// the element is left unchanged.
    /// </summary>
    private static void AddSpanDecoration(XElement xe, string value)
    {
        List<TextDecorationLocation> lstDecorations = new List<TextDecorationLocation>();
        XName xname = XName.Get(StringLookup.GetString(1975053892));

        XAttribute xa = xe.Attribute(xname);
        if (xa != null)
            lstDecorations.AddRange(GetDecorations(xa.Value));

        lstDecorations.AddRange(GetDecorations(value.Trim().ToLower()));

        List<string> lstDecorationStrings = new List<string>();
        if (lstDecorations.Contains(TextDecorationLocation.Underline))
            lstDecorationStrings.Add(StringLookup.GetString(1975050255));
        if (lstDecorations.Contains(TextDecorationLocation.OverLine))
            lstDecorationStrings.Add(StringLookup.GetString(1975053874));
        if (lstDecorations.Contains(TextDecorationLocation.Strikethrough))
            lstDecorationStrings.Add(StringLookup.GetString(1975053859));
        if (lstDecorations.Contains(TextDecorationLocation.Baseline))
            lstDecorationStrings.Add(StringLookup.GetString(1975053839));

        if (lstDecorationStrings.Count > 0)
        {
            string str = string.Join(StringLookup.GetString(1975057670), lstDecorationStrings);
            if (xa != null)
            {
                xa.Value = str;
            }
            else
            {
                xe.Add(new XAttribute(xname, str));
            }
        }
    }
    /// <summary>
    /// Splits on commas and lower-cases each part without trimming it, so a part with surrounding
    /// spaces matches nothing. Null or empty input gives an empty list.
    /// </summary>
    private static IEnumerable<TextDecorationLocation> GetDecorations(string value)
    {
        List<TextDecorationLocation> d = new List<TextDecorationLocation>();
        if (string.IsNullOrEmpty(value))
            return d;
        foreach (string str in value.Split(new char[] { ',' }))
        {
            string s = str.ToLower();
            if (s == StringLookup.GetString(1975050348))
                d.Add(TextDecorationLocation.Underline);
            else if (s == StringLookup.GetString(1975054332))
                d.Add(TextDecorationLocation.OverLine);
            else if (s == StringLookup.GetString(1975050315))
                d.Add(TextDecorationLocation.Strikethrough);
            else if (s == StringLookup.GetString(1975054317))
                d.Add(TextDecorationLocation.Baseline);
        }
        return d;
    }
}
