// Stand-in for UnityEngine.AudioListener (Unity engine): the ears of the scene; hears nothing here.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
