// Stand-in for TMPro.TextMeshProUGUI (TextMeshPro): a text on a UI canvas; holds what it shows.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
