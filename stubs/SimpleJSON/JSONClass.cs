// Stand-in for SimpleJSON's JSONClass: a JSON object keeping its keys in insertion order.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONClass : JSONNode
    {
        private List<string> mKeys = new List<string>();
        private Dictionary<string, JSONNode> mItems = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (aKey != null && mItems.TryGetValue(aKey, out node))
                    return node;
                return new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= mKeys.Count)
                    return new JSONLazyCreator(this, null);
                return mItems[mKeys[aIndex]];
            }
        }

        public override int Count
        {
            get { return mKeys.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            // A null key is stored under the empty key here, and a second add with it replaces
            // that entry; SimpleJSON's JSONClass gives a null or empty key a freshly generated
            // unique key, so each such add is kept.
            if (aKey == null)
                aKey = "";
            if (!mItems.ContainsKey(aKey))
                mKeys.Add(aKey);
            mItems[aKey] = aItem ?? new JSONData(null, JSONData.Kind.Null);
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < mKeys.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                WriteString(sb, mKeys[i]);
                sb.Append(':');
                mItems[mKeys[i]].Write(sb);
            }
            sb.Append('}');
        }
    }
}
