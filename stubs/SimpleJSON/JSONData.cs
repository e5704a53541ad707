// Stand-in for SimpleJSON's JSONData, the value node: holds a string, number, bool or null as text.
// Numbers keep the text they were written with; only strings are quoted when written out.
using System.Text;

namespace SimpleJSON
{
    public class JSONData : JSONNode
    {
        internal enum Kind { String, Number, Bool, Null }

        private string mText;
        private Kind mKind;

        internal JSONData(string text, Kind kind)
        {
            mText = text;
            mKind = kind;
        }

        public override string Value
        {
            get { return mKind == Kind.Null ? "" : mText; }
        }

        protected override bool IsNullNode
        {
            get { return mKind == Kind.Null; }
        }

        internal override void Write(StringBuilder sb)
        {
            if (mKind == Kind.String)
                WriteString(sb, mText);
            else
                sb.Append(mKind == Kind.Null ? "null" : mText);
        }
    }
}
