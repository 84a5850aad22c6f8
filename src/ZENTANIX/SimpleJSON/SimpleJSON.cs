/*
 * Implements the object and string-value nodes of a small JSON tree, plus a Parse entry point.
 * JSONClass keeps named children in a dictionary and writes them as compact text, indented text,
 * formatted JSON into a shared StringBuilder, or a tagged binary stream. JSONData holds one value
 * as text and picks a binary tag by round-tripping it through the numeric and bool accessors.
 * Writing recurses through each child's own ToString, ToJSON or Serialize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;


namespace ZENTANIX.SimpleJSON
{

public class JSONClass : JSONNode, IEnumerable
{
    private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

    public override JSONNode this[string aKey]
    {
        get
        {
            // A missing key returns a JSONLazyCreator for this node and key without adding
            // anything to the dictionary.
            if (m_Dict.ContainsKey(aKey))
                return m_Dict[aKey];
            else
                return new JSONLazyCreator(this, aKey);
        }
        set
        {
            if (m_Dict.ContainsKey(aKey))
                m_Dict[aKey] = value;
            else
                m_Dict.Add(aKey, value);
        }
    }

    public override JSONNode this[int aIndex]
    {
        get
        {
            // Positional access walks the dictionary in enumeration order; out-of-range indices
            // read null, and writes to them are ignored.
            if (aIndex < 0 || aIndex >= m_Dict.Count)
                return null;
            return m_Dict.ElementAt(aIndex).Value;
        }
        set
        {
            if (aIndex < 0 || aIndex >= m_Dict.Count)
                return;
            string key = m_Dict.ElementAt(aIndex).Key;
            m_Dict[key] = value;
        }
    }

    public override int Count
    {
        get { return m_Dict.Count; }
    }

    public override void Add(string aKey, JSONNode aItem)
    {
        // A null or empty key stores the item under a new GUID string, so unnamed items are kept
        // rather than overwriting each other.
        if (!string.IsNullOrEmpty(aKey))
        {
            if (m_Dict.ContainsKey(aKey))
                m_Dict[aKey] = aItem;
            else
                m_Dict.Add(aKey, aItem);
        }
        else
            m_Dict.Add(System.Guid.NewGuid().ToString(), aItem);
    }

    public override JSONNode Remove(string aKey)
    {
        if (!m_Dict.ContainsKey(aKey))
            return null;
        JSONNode tmp = m_Dict[aKey];
        m_Dict.Remove(aKey);
        return tmp;
    }

    public override JSONNode Remove(int aIndex)
    {

        if (aIndex < 0 || aIndex >= m_Dict.Count)
            return null;
        var item = m_Dict.ElementAt(aIndex);
        m_Dict.Remove(item.Key);
        return item.Value;
    }

    public override JSONNode Remove(JSONNode aNode)
    {
        try
        {
            // First throws when no entry matches, and the catch turns that into a null result.
            var item = m_Dict.Where(k => k.Value == aNode).First();
            m_Dict.Remove(item.Key);
            return aNode;
        }
        catch
        {
            return null;
        }
    }

    public override IEnumerable<JSONNode> Children
    {
        get
        {
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
                yield return N.Value;
        }
    }

    public IEnumerator GetEnumerator()
    {
        foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            yield return N;
    }
    public override string ToString()
    {
        string result = "{";
        foreach (KeyValuePair<string, JSONNode> N in m_Dict)
        {
            // The opening brace alone has length 1, so the separator is only added once an entry
            // has been written.
            if (result.Length > 2)
                result += ", ";
            result += "\"" + Escape(N.Key) + "\":" + N.Value.ToString();
        }
        result += "}";
        return result;
    }
    public override string ToString(string aPrefix)
    {
        string result = "{ ";
        foreach (KeyValuePair<string, JSONNode> N in m_Dict)
        {
            // Same check against the two-character "{ " opener.
            if (result.Length > 3)
                result += ", ";
            result += "\n" + aPrefix + "   ";
            result += "\"" + Escape(N.Key) + "\" : " + N.Value.ToString(aPrefix + "   ");
        }
        result += "\n" + aPrefix + "}";
        return result;
    }
    public override StringBuilder ToJSON(int prefix, StringBuilder builder = null)
    {
        if (builder == null)
            builder = new StringBuilder(4096);
        // The indent is two spaces per level below prefix: prefix 0 gives 2 spaces and prefix 1
        // gives 4, and the closing brace uses the same indent.
        string indent = new string(' ', (prefix + 1) * 2);
        builder.Append("{ ");
        int cnt = 0;
        foreach (KeyValuePair<string, JSONNode> N in m_Dict)
        {
            if (cnt > 0)
                builder.Append(", ");
            cnt++;

            builder.Append("\n" + indent);
            builder.AppendFormat("\"{0}\": ", Escape(N.Key));
            // Children write into the same builder with prefix + 1, so nesting deepens the indent.
            N.Value.ToJSON(prefix + 1, builder);
        }
        builder.Append("\n" + indent + "}");
        return builder;
    }
    public override void Serialize(System.IO.BinaryWriter aWriter)
    {
        // The layout is the Class tag byte, the entry count, then each key followed by its child's
        // own serialization.
        aWriter.Write((byte)JSONBinaryTag.Class);
        aWriter.Write(m_Dict.Count);
        foreach (string key in m_Dict.Keys)
        {
            aWriter.Write(key);
            m_Dict[key].Serialize(aWriter);
        }
    }
}
// End of JSONClass

public class JSONData : JSONNode
{
    private string m_Data;

    public JSONData(string aData)
    {
        m_Data = aData;
        Tag = JSONBinaryTag.Value;
    }
    public JSONData(float aData)
    {
        // Numeric and bool constructors store their value through the base class accessors.
        AsFloat = aData;
    }
    public JSONData(double aData)
    {
        AsDouble = aData;
    }
    public JSONData(bool aData)
    {
        AsBool = aData;
    }
    public JSONData(int aData)
    {
        AsInt = aData;
    }

    public override string Value
    {
        get { return m_Data; }
        set
        {
            m_Data = value;
            Tag = JSONBinaryTag.Value;
        }
    }

    public override string ToString()
    {
        return "\"" + Escape(m_Data) + "\"";
    }
    public override string ToString(string aPrefix)
    {
        return "\"" + Escape(m_Data) + "\"";
    }
    public override StringBuilder ToJSON(int prefix, StringBuilder builder = null)
    {
        if (builder == null)
            builder = new StringBuilder(4096);

        // Numeric tags are written unquoted and plain strings are quoted and escaped; any other
        // tag throws.
        switch (Tag)
        {
            case JSONBinaryTag.IntValue:
            case JSONBinaryTag.DoubleValue:
            case JSONBinaryTag.FloatValue:
                builder.Append(m_Data);
                break;
            case JSONBinaryTag.Value:
                builder.AppendFormat("\"{0}\"", Escape(m_Data));
                break;
            default:
                throw new System.NotSupportedException("This shouldn't be here: " + Tag.ToString());
        } // switch (Tag)
        return builder;
    }

    public override void Serialize(System.IO.BinaryWriter aWriter)
    {
        // Each accessor's setter rewrites the temp's text, and the first type whose text matches
        // this value exactly is chosen, trying int, float, double, bool and finally plain string.
        var tmp = new JSONData("");

        tmp.AsInt = AsInt;
        // If AsInt reads "42" as 42, the temp text is "42" again and the value is stored as an
        // int.
        if (tmp.m_Data == this.m_Data)
        {
            aWriter.Write((byte)JSONBinaryTag.IntValue);
            aWriter.Write(AsInt);
            return;
        }
        tmp.AsFloat = AsFloat;
        if (tmp.m_Data == this.m_Data)
        {
            aWriter.Write((byte)JSONBinaryTag.FloatValue);
            aWriter.Write(AsFloat);
            return;
        }
        tmp.AsDouble = AsDouble;
        if (tmp.m_Data == this.m_Data)
        {
            aWriter.Write((byte)JSONBinaryTag.DoubleValue);
            aWriter.Write(AsDouble);
            return;
        }

        tmp.AsBool = AsBool;
        if (tmp.m_Data == this.m_Data)
        {
            aWriter.Write((byte)JSONBinaryTag.BoolValue);
            aWriter.Write(AsBool);
            return;
        }
        aWriter.Write((byte)JSONBinaryTag.Value);
        aWriter.Write(m_Data);
    }
}
// End of JSONData

public static class JSON
{
    /// <summary>
    /// Delegates to JSONNode.Parse.
    /// </summary>
    public static JSONNode Parse(string aJSON)
    {
        return JSONNode.Parse(aJSON);
    }
}

}
