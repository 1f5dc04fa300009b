// Stand-in for the Unity engine (UnityEngine): TextAsset, a text or binary file loaded as an asset.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] bytes) { data = bytes; }

        public byte[] bytes => data;

        // UTF-8, without a leading byte order mark
        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');

        public override string ToString() => text;
    }
}
