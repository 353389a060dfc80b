// Stand-in for UnityEngine's Sprite and TextAsset: plain named assets (a sprite carries no image;
// a text asset holds the text of a Resources .txt file).
namespace UnityEngine
{
    // Unity creates sprites through the importer or Sprite.Create; here Resources makes them.
    public sealed class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        private readonly string _text;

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
