// Stand-in for the LeanTween asset, which no registry serves: move puts the rect at once where
// the tween would end, at its local position.
using UnityEngine;

public static class LeanTween
{
	public static void move (RectTransform rectTransform, Vector3 to, float time) {
		rectTransform.localPosition = to;
	}
}
