using UnityEngine;

namespace UIRectExtensions {
	public static class UIRectExtensions {
		// The rect's offset from its anchors: x from the left anchor, y from the bottom one.
		public static Vector2 GetAnchorPosition(this UIRect rect){
			return new Vector2(rect.leftAnchor.absolute, rect.bottomAnchor.absolute);
		}

		// Shifts both horizontal and both vertical anchors alike, so the size stays.
		public static void SetAnchorPosition(this UIRect rect, Vector2 position){
			int deltaX = Mathf.RoundToInt(position.x) - rect.leftAnchor.absolute;
			int deltaY = Mathf.RoundToInt(position.y) - rect.bottomAnchor.absolute;
			rect.leftAnchor.absolute += deltaX;
			rect.rightAnchor.absolute += deltaX;
			rect.bottomAnchor.absolute += deltaY;
			rect.topAnchor.absolute += deltaY;
		}
	}
}
