// Stand-in for the UI Extensions HorizontalScrollSnap (a paged horizontal scroll view): it keeps
// the screen it is on and the panel it holds, and prints the screen it goes to; nothing scrolls on
// screen.
namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public GameObject EasyFlowPanel;
        public int CurrentScreen;

        public void GoToScreen(int screenIndex)
        {
            CurrentScreen = screenIndex;
            Debug.Log("Scroll snap: screen " + screenIndex);
        }
    }
}
