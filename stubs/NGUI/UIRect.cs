// Stand-in for NGUI's anchored rectangles, panels and widgets: the members the carousel and its pager use.
using UnityEngine;

public class UIRect : MonoBehaviour {
	// A struct here, so that an instantiated copy keeps anchors of its own, as Unity's serialized copy does.
	public struct AnchorPoint {
		public Transform target;
		public float relative;
		public int absolute;
	}

	public AnchorPoint leftAnchor;
	public AnchorPoint rightAnchor;
	public AnchorPoint bottomAnchor;
	public AnchorPoint topAnchor;
	public float width;

	// The width spans the horizontal anchors over the target's rect, or the screen where there is none.
	public void ResetAndUpdateAnchors() {
		UIRect target = this.leftAnchor.target != null ? this.leftAnchor.target.GetComponent<UIRect>() : null;
		float targetWidth = target != null ? target.width : Screen.width;
		this.width = (this.rightAnchor.relative - this.leftAnchor.relative) * targetWidth + this.rightAnchor.absolute - this.leftAnchor.absolute;
	}
}

public class UIPanel : UIRect {}

public class UIWidget : UIRect {
	public float alpha = 1f;
}

public class UITexture : UIWidget {
	public Texture mainTexture;
}
