// Stand-in for Unity's UnityEngine.UI package: the input field that holds the typed nickname.
namespace UnityEngine.UI
{
    public class InputField : Component
    {
        public string text = "";
    }
}
