// Stand-in for UnityEngine's Sprite and TextAsset: plain named assets (a sprite carries no image;
// a text asset holds the text of a Resources .txt file).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        // Stand-in: Unity creates sprites through the importer or Sprite.Create.
        public Sprite()
        {
        }
    }

    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            _text = text ?? string.Empty;
        }

        public string text
        {
            get { return _text; }
        }
    }
}
