// Stand-in for Unity's UI module (UnityEngine.UI), which cannot be had here: the parts that the
// game's scripts and the start use, each saying on the screen what it shows.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color32 color = new Color32(255, 255, 255, 255);
		internal override string Shows () { return "[" + (sprite == null ? "no sprite" : sprite.name) + "]"; }
	}

	public class Text : Behaviour
	{
		public string text = string.Empty;
		internal override string Shows () { return "\"" + text + "\""; }
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
		public UnityEvent onClick = new UnityEvent();
		internal override string Shows () { return interactable ? "<enabled>" : "<disabled>"; }
	}
}
