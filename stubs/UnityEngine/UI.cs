// Stand-in for the Unity engine's UI module (UnityEngine.UI): a Text component that holds its text.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        [SerializeField] private string m_Text = "";

        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
