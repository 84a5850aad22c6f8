// Stand-in for the base of the SimpleJSON library that src/ZENTANIX/SimpleJSON/SimpleJSON.cs
// (JSONClass, JSONData, JSON) derives from and calls: JSONNode, JSONArray, JSONLazyCreator,
// JSONBinaryTag and a small recursive-descent parser. Written from those callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ZENTANIX.SimpleJSON
{

/// <summary>
/// Kind of a node in the binary form (Serialize writes it as the first byte). For a JSONData it
/// also tells ToJSON whether the text is written as a bare number or as a quoted string.
/// </summary>
public enum JSONBinaryTag
{
    Array = 1,
    Class = 2,
    Value = 3,
    IntValue = 4,
    DoubleValue = 5,
    BoolValue = 6,
    FloatValue = 7,
}

/// <summary>
/// Base node. Containers override the indexers, Count, Add, Remove and Children; JSONData
/// overrides Value. The As* accessors read and write Value as invariant-culture text.
/// </summary>
public abstract class JSONNode
{
    public JSONBinaryTag Tag { get; set; }

    public virtual JSONNode this[string aKey]
    {
        get { return null; }
        set { }
    }

    public virtual JSONNode this[int aIndex]
    {
        get { return null; }
        set { }
    }

    public virtual int Count
    {
        get { return 0; }
    }

    public virtual void Add(string aKey, JSONNode aItem)
    {
    }

    public void Add(JSONNode aItem)
    {
        Add("", aItem);
    }

    public virtual JSONNode Remove(string aKey)
    {
        return null;
    }

    public virtual JSONNode Remove(int aIndex)
    {
        return null;
    }

    public virtual JSONNode Remove(JSONNode aNode)
    {
        return null;
    }

    public virtual IEnumerable<JSONNode> Children
    {
        get { yield break; }
    }

    public virtual string Value
    {
        get { return ""; }
        set { }
    }

    public virtual int AsInt
    {
        get
        {
            int v;
            int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
            return v;
        }
        set
        {
            Value = value.ToString(CultureInfo.InvariantCulture);
            Tag = JSONBinaryTag.IntValue;
        }
    }

    public virtual float AsFloat
    {
        get
        {
            float v;
            float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
            return v;
        }
        set
        {
            Value = value.ToString(CultureInfo.InvariantCulture);
            Tag = JSONBinaryTag.FloatValue;
        }
    }

    public virtual double AsDouble
    {
        get
        {
            double v;
            double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
            return v;
        }
        set
        {
            Value = value.ToString(CultureInfo.InvariantCulture);
            Tag = JSONBinaryTag.DoubleValue;
        }
    }

    // "true" / "false" 텍스트. 쓰면 문자열 값(Tag Value)으로 남는다.
    public virtual bool AsBool
    {
        get
        {
            bool v;
            bool.TryParse(Value, out v);
            return v;
        }
        set
        {
            Value = value ? "true" : "false";
        }
    }

    public virtual string ToString(string aPrefix)
    {
        return ToString();
    }

    public abstract StringBuilder ToJSON(int prefix, StringBuilder builder = null);

    public abstract void Serialize(BinaryWriter aWriter);

    /// <summary>Escapes quotes, backslashes and control characters for a JSON string.</summary>
    public static string Escape(string aText)
    {
        if (aText == null)
            return "";
        var sb = new StringBuilder(aText.Length + 8);
        foreach (char c in aText)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                default:
                    if (c < ' ')
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else
                        sb.Append(c);
                    break;
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Parses JSON text: objects become JSONClass, arrays JSONArray, everything else JSONData.
    /// Strings keep Tag Value; bare numbers get IntValue or DoubleValue so that ToJSON writes them
    /// bare again; true, false and null are kept as their text. Throws FormatException on bad
    /// input.
    /// </summary>
    public static JSONNode Parse(string aJSON)
    {
        var parser = new JSONParser(aJSON);
        JSONNode node = parser.ParseValue();
        parser.SkipSpace();
        if (!parser.AtEnd)
            throw parser.Error("text after the end of the value");
        return node;
    }
}

/// <summary>Array node: a list read and written by index.</summary>
public class JSONArray : JSONNode
{
    private List<JSONNode> m_List = new List<JSONNode>();

    public JSONArray()
    {
        Tag = JSONBinaryTag.Array;
    }

    public override JSONNode this[int aIndex]
    {
        get
        {
            if (aIndex < 0 || aIndex >= m_List.Count)
                return null;
            return m_List[aIndex];
        }
        set
        {
            if (aIndex < 0 || aIndex >= m_List.Count)
                return;
            m_List[aIndex] = value;
        }
    }

    public override int Count
    {
        get { return m_List.Count; }
    }

    // 배열에는 키가 없으므로 aKey 는 무시하고 끝에 붙인다.
    public override void Add(string aKey, JSONNode aItem)
    {
        m_List.Add(aItem);
    }

    public override JSONNode Remove(int aIndex)
    {
        if (aIndex < 0 || aIndex >= m_List.Count)
            return null;
        JSONNode tmp = m_List[aIndex];
        m_List.RemoveAt(aIndex);
        return tmp;
    }

    public override JSONNode Remove(JSONNode aNode)
    {
        return m_List.Remove(aNode) ? aNode : null;
    }

    public override IEnumerable<JSONNode> Children
    {
        get { return m_List; }
    }

    public override string ToString()
    {
        var sb = new StringBuilder("[");
        for (int i = 0; i < m_List.Count; i++)
        {
            if (i > 0)
                sb.Append(", ");
            sb.Append(m_List[i].ToString());
        }
        sb.Append("]");
        return sb.ToString();
    }

    public override string ToString(string aPrefix)
    {
        var sb = new StringBuilder("[ ");
        for (int i = 0; i < m_List.Count; i++)
        {
            if (i > 0)
                sb.Append(", ");
            sb.Append("\n").Append(aPrefix).Append("   ");
            sb.Append(m_List[i].ToString(aPrefix + "   "));
        }
        sb.Append("\n").Append(aPrefix).Append("]");
        return sb.ToString();
    }

    // JSONClass.ToJSON 과 같은 들여쓰기
    public override StringBuilder ToJSON(int prefix, StringBuilder builder = null)
    {
        if (builder == null)
            builder = new StringBuilder(4096);
        string tmp = new string(' ', (prefix + 1) * 2);
        builder.Append("[ ");
        for (int i = 0; i < m_List.Count; i++)
        {
            if (i > 0)
                builder.Append(", ");
            builder.Append("\n" + tmp);
            m_List[i].ToJSON(prefix + 1, builder);
        }
        builder.Append("\n" + tmp + "]");
        return builder;
    }

    // Tag byte, int count, then each child.
    public override void Serialize(BinaryWriter aWriter)
    {
        aWriter.Write((byte)JSONBinaryTag.Array);
        aWriter.Write(m_List.Count);
        foreach (JSONNode node in m_List)
            node.Serialize(aWriter);
    }
}

/// <summary>
/// What a missing key (or index) of a container returns. It holds nothing; the first write to it
/// makes the real node (JSONData for a value, JSONClass for a key, JSONArray for an index or a
/// keyless Add) and puts that into its parent under its key, so chains such as
/// root["a"]["b"].Value = "x" build the missing levels.
/// </summary>
public class JSONLazyCreator : JSONNode
{
    private JSONNode m_Parent;
    private string m_Key;

    public JSONLazyCreator(JSONNode aParent, string aKey = null)
    {
        m_Parent = aParent;
        m_Key = aKey;
    }

    private void Set(JSONNode aNode)
    {
        if (m_Key == null)
            m_Parent.Add(aNode);
        else
            m_Parent.Add(m_Key, aNode);
    }

    public override JSONNode this[string aKey]
    {
        get { return new JSONLazyCreator(this, aKey); }
        set { Add(aKey, value); }
    }

    public override JSONNode this[int aIndex]
    {
        get { return new JSONLazyCreator(this); }
        set { Add(value); }
    }

    public override void Add(string aKey, JSONNode aItem)
    {
        JSONNode node;
        if (string.IsNullOrEmpty(aKey))
            node = new JSONArray();
        else
            node = new JSONClass();
        node.Add(aKey, aItem);
        Set(node);
    }

    public override string Value
    {
        get { return ""; }
        set { Set(new JSONData(value)); }
    }

    public override int AsInt
    {
        set { Set(new JSONData(value)); }
    }

    public override float AsFloat
    {
        set { Set(new JSONData(value)); }
    }

    public override double AsDouble
    {
        set { Set(new JSONData(value)); }
    }

    public override bool AsBool
    {
        set { Set(new JSONData(value)); }
    }

    public override string ToString()
    {
        return "";
    }

    public override StringBuilder ToJSON(int prefix, StringBuilder builder = null)
    {
        if (builder == null)
            builder = new StringBuilder();
        builder.Append("null");
        return builder;
    }

    // 아직 아무것도 없으므로 쓰지 않는다.
    public override void Serialize(BinaryWriter aWriter)
    {
    }
}

/// <summary>Recursive-descent reader over the JSON text.</summary>
internal class JSONParser
{
    private readonly string m_Text;
    private int m_Pos;

    public JSONParser(string aText)
    {
        m_Text = aText ?? "";
    }

    public bool AtEnd
    {
        get { return m_Pos >= m_Text.Length; }
    }

    public FormatException Error(string what)
    {
        return new FormatException(string.Format("JSON: {0} at {1}", what, m_Pos));
    }

    public void SkipSpace()
    {
        while (!AtEnd && char.IsWhiteSpace(m_Text[m_Pos]))
            m_Pos++;
    }

    private void Expect(char c)
    {
        SkipSpace();
        if (AtEnd || m_Text[m_Pos] != c)
            throw Error("'" + c + "' expected");
        m_Pos++;
    }

    private bool Take(char c)
    {
        SkipSpace();
        if (!AtEnd && m_Text[m_Pos] == c)
        {
            m_Pos++;
            return true;
        }
        return false;
    }

    public JSONNode ParseValue()
    {
        SkipSpace();
        if (AtEnd)
            throw Error("value expected");
        char c = m_Text[m_Pos];
        if (c == '{')
            return ParseObject();
        if (c == '[')
            return ParseArray();
        if (c == '"')
            return new JSONData(ParseString());
        return ParseBare();
    }

    private JSONNode ParseObject()
    {
        var node = new JSONClass();
        Expect('{');
        if (Take('}'))
            return node;
        do
        {
            SkipSpace();
            if (AtEnd || m_Text[m_Pos] != '"')
                throw Error("key expected");
            string key = ParseString();
            Expect(':');
            node[key] = ParseValue();
        } while (Take(','));
        Expect('}');
        return node;
    }

    private JSONNode ParseArray()
    {
        var node = new JSONArray();
        Expect('[');
        if (Take(']'))
            return node;
        do
        {
            node.Add(ParseValue());
        } while (Take(','));
        Expect(']');
        return node;
    }

    private string ParseString()
    {
        m_Pos++; // opening quote
        var sb = new StringBuilder();
        while (true)
        {
            if (AtEnd)
                throw Error("unterminated string");
            char c = m_Text[m_Pos++];
            if (c == '"')
                return sb.ToString();
            if (c != '\\')
            {
                sb.Append(c);
                continue;
            }
            if (AtEnd)
                throw Error("unterminated string");
            char e = m_Text[m_Pos++];
            switch (e)
            {
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'u':
                    if (m_Pos + 4 > m_Text.Length)
                        throw Error("bad \\u escape");
                    sb.Append((char)int.Parse(m_Text.Substring(m_Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                    m_Pos += 4;
                    break;
                default: sb.Append(e); break; // \" \\ \/
            }
        }
    }

    // 숫자, true, false, null
    private JSONNode ParseBare()
    {
        int start = m_Pos;
        while (!AtEnd && ",:]} \t\r\n".IndexOf(m_Text[m_Pos]) < 0)
            m_Pos++;
        string token = m_Text.Substring(start, m_Pos - start);
        if (token == "true" || token == "false" || token == "null")
            return new JSONData(token);

        int i;
        double d;
        var node = new JSONData(token);
        if (int.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
            node.Tag = JSONBinaryTag.IntValue;
        else if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            node.Tag = JSONBinaryTag.DoubleValue;
        else
            throw Error("bad value '" + token + "'");
        return node;
    }
}

}
