// Stand-in for SimpleJSON's JSONNode (old JSONClass/JSONData API), written from the game's own calls.
// A missing key or index reads as a node that == null, converts to a null string, to 0 and to false;
// assigning a value into it creates the key in its parent.
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this, null); }
        }

        public virtual string Value
        {
            get { return ""; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        // True for a missing key and for a JSON null: such a node == null.
        protected virtual bool IsNullNode
        {
            get { return false; }
        }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public virtual void Add(JSONNode aItem)
        {
        }

        // Stores a scalar in a missing node: it is created in its parent.
        internal virtual void SetText(string text, JSONData.Kind kind)
        {
        }

        public virtual int AsInt
        {
            get
            {
                int i;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    return i;
                double d;
                return TryDouble(out d) ? (int)d : 0;
            }
            set { SetText(value.ToString(CultureInfo.InvariantCulture), JSONData.Kind.Number); }
        }

        public virtual float AsFloat
        {
            get
            {
                double d;
                return TryDouble(out d) ? (float)d : 0f;
            }
        }

        public virtual double AsDouble
        {
            get
            {
                double d;
                return TryDouble(out d) ? d : 0d;
            }
        }

        // "true"/"false" (any case); a number is true when it is not 0; other text is true when not empty.
        public virtual bool AsBool
        {
            get
            {
                string v = Value;
                bool b;
                if (bool.TryParse(v, out b))
                    return b;
                double d;
                if (TryDouble(out d))
                    return d != 0;
                return !string.IsNullOrEmpty(v);
            }
        }

        private bool TryDouble(out double d)
        {
            return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal virtual void Write(StringBuilder sb)
        {
        }

        // The text as a JSON string (null as "").
        internal static string Quote(string s)
        {
            StringBuilder sb = new StringBuilder();
            WriteString(sb, s ?? "");
            return sb.ToString();
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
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
            sb.Append('"');
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s, s == null ? JSONData.Kind.Null : JSONData.Kind.String);
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null)
                return ReferenceEquals(a, null) || a.IsNullNode;
            if (ReferenceEquals(a, null))
                return b is JSONNode && ((JSONNode)b).IsNullNode;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    // A key or index that is not there: reads as null/0/false/"", writing into it adds it to the parent.
    internal class JSONLazyCreator : JSONNode
    {
        private JSONNode mParent;
        private string mKey;

        public JSONLazyCreator(JSONNode parent, string key)
        {
            mParent = parent;
            mKey = key;
        }

        protected override bool IsNullNode
        {
            get { return true; }
        }

        private void Set(JSONNode node)
        {
            if (mKey == null)
                mParent.Add(node);
            else
                mParent.Add(mKey, node);
        }

        internal override void SetText(string text, JSONData.Kind kind)
        {
            Set(new JSONData(text, kind));
        }
    }
}
