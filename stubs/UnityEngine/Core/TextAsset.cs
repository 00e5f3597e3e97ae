// Stand-in for UnityEngine.TextAsset (Unity engine): the text of a resource file (e.g. the localization CSV).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset(string text)
        {
            _text = text ?? string.Empty;
        }

        public string text => _text;
    }
}
