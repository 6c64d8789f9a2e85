// A stand-in for Unity's UI (not Unity itself): the fields that are set and read. Nothing is drawn.
namespace UnityEngine.UI {
	public class Image : Behaviour {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Text : Behaviour {
		/// <summary>
		/// Starts null here; Unity's Text starts with an empty string.
		/// </summary>
		public string text;
	}

	public class RectTransform : Transform {
	}
}
