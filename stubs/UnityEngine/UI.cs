// Stand-in for Unity's UI, event-system, events and scene-management modules (UnityEngine.UI,
// UnityEngine.EventSystems, UnityEngine.Events, UnityEngine.SceneManagement).
using UnityEngine;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour { public Color color = Color.white; }
	public class Text : Graphic { public string text = ""; }
	public class Image : Graphic { public Sprite sprite; public float fillAmount = 1f; }
	public class Selectable : MonoBehaviour { }
	public class Button : Selectable { }
	public class Toggle : Selectable { public bool isOn; }
	public class ScrollRect : MonoBehaviour { }
	public class LayoutGroup : MonoBehaviour { public RectOffset padding = new RectOffset(); }
	public class VerticalLayoutGroup : LayoutGroup { }
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData { }
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
}

namespace UnityEngine.Events
{
	/// <summary>
	/// This stub has no members, so it has no AddListener or Invoke; Unity's UnityEvent&lt;T0&gt;
	/// has both.
	/// </summary>
	public abstract class UnityEvent<T0> { }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene { public string name { get; internal set; } }

	public static class SceneManager
	{
		/// <summary>Takes effect at the start of the next frame.</summary>
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.LoadSceneAsync(sceneName); }
		public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
	}
}
