/*
 * Represents a JSON array as a list of child nodes indexed by position. String keys are ignored,
 * so keyed writes append. The class builds compact text, indented text, JSON, and a binary form
 * that writes a tag, the count and then each child in order.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;


namespace SimpleJSON
{
    public class JSONArray : JSONNode, IEnumerable
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public JSONArray()
        {
        }

        /// <summary>
        /// Out-of-range reads return a new JSONLazyCreator bound to this array instead of throwing.
        /// Out-of-range writes, including negative indexes, append, so with two items arr[5] = x
        /// puts x at index 2.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                    return new JSONLazyCreator(this);
                return m_List[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                    m_List.Add(value);
                else
                    m_List[aIndex] = value;
            }
        }

        /// <summary>
        /// The key is ignored: reads act like an out-of-range index read, and writes append.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this); }
            set { m_List.Add(value); }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(aItem);
        }

        /// <summary>
        /// Returns null for an out-of-range index. Otherwise it removes and returns the node, and
        /// later items shift down.
        /// </summary>
        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_List.Count)
                return null;
            JSONNode tmp = m_List[aIndex];
            m_List.RemoveAt(aIndex);
            return tmp;
        }

        /// <summary>
        /// Removes the first matching node if there is one, and returns the argument either way.
        /// </summary>
        public override JSONNode Remove(JSONNode aNode)
        {
            m_List.Remove(aNode);
            return aNode;
        }

        public override IEnumerable<JSONNode> Children
        {
            get
            {
                foreach (JSONNode N in m_List)
                    yield return N;
            }
        }

        public IEnumerator GetEnumerator()
        {
            foreach (JSONNode N in m_List)
                yield return N;
        }

        public override string ToString()
        {
            string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
                // The length check adds ", " only after the leading "[ " has been extended by an
                // item, so two children print as "[ a, b ]" using each child's own ToString.
                if (tmp.Length > 2)
                    tmp += ", ";
                tmp += N.ToString();
            }
            tmp += " ]";
            return tmp;
        }

        public override string ToString(string aPrefix)
        {
            string s = "[ ";
            foreach (JSONNode N in m_List)
            {
                if (s.Length > 3)
                    s += ", ";
                s = s + "\n" + aPrefix + "   ";
                s += N.ToString(aPrefix + "   ");
            }
            s = s + "\n" + aPrefix + "]";
            return s;
        }

        public override string ToJSON(int prefix)
        {
            // Each item goes on its own line, indented by (prefix + 1) * 2 spaces, and the closing
            // bracket uses the same indent. At prefix 0 that is two spaces.
            string s = new string(' ', (prefix + 1) * 2);
            string s2 = "[ ";
            foreach (JSONNode N in m_List)
            {
                if (s2.Length > 3)
                    s2 += ", ";
                s2 = s2 + "\n" + s;
                s2 += N.ToJSON(prefix + 1);

            }
            s2 = s2 + "\n" + s + "]";
            return s2;
        }

        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            // A reader must consume these in the same order: a type tag byte, the item count as a
            // 4-byte int, then each child's own serialized form.
            aWriter.Write((byte)JSONBinaryTag.Array);
            aWriter.Write(m_List.Count);
            for (int i = 0; i < m_List.Count; i++)
            {
                m_List[i].Serialize(aWriter);
            }
        }
    }
}
        // End of JSONArray
