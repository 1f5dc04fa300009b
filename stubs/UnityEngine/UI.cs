// Stand-in for the Unity engine's UI module (UnityEngine.UI): the Text component type (the code names it for its assembly).
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
    }
}
