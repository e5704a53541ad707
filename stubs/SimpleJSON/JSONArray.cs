// Stand-in for SimpleJSON's JSONArray: a JSON array; an index past the end reads as a missing node.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private List<JSONNode> mItems = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= mItems.Count)
                    return new JSONLazyCreator(this, null);
                return mItems[aIndex];
            }
        }

        public override int Count
        {
            get { return mItems.Count; }
        }

        public override void Add(JSONNode aItem)
        {
            mItems.Add(aItem ?? new JSONData(null, JSONData.Kind.Null));
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < mItems.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                mItems[i].Write(sb);
            }
            sb.Append(']');
        }
    }
}
