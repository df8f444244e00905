// The host's part: builds the scene Unity would load for the carousel and drives it frame by frame.
using System;
using System.Linq;
using UnityEngine;
using Parse;
using CrossPromotion;
using UIRectExtensions;

/// <summary>
/// Builds the object tree the carousel controller is given in its fields and steps it through the
/// stub Engine; the query methods read state back from the active main panel.
/// </summary>
public class CarouselScene {
	/// <summary>
	/// Wait and Drag turn seconds into frames with this, so 0.5 s is 30 frames.
	/// </summary>
	public const float frameTime = 1f / 60;
	public CarouselPromotionsViewController carousel;

	public CarouselScene(string dataFile, int width, int height){
		// Engine's lists are static, so this stops an earlier scene's behaviours from running on.
		Engine.Clear();
		Screen.width = width;
		Screen.height = height;
		Application.bundleIdentifier = "com.example.carousel";
		ParseClient.Initialize(new ParseClient.Configuration { Server = dataFile });

		GameObject root = new GameObject("CrossPromotions");
		// Its Start, on the first Frame, loads the first row under this class name.
		root.AddComponent<CrossPromotionsController>().promotionsClassName = "CrossPromotions";
		this.carousel = root.AddComponent<CarouselPromotionsViewController>();
		this.carousel.showButton = Child("ShowButton", root.transform);
		this.carousel.mainPanelPortrait = MainPanel("MainPanelPortrait", root.transform);
		this.carousel.mainPanelPortraitSmall = MainPanel("MainPanelPortraitSmall", root.transform);
		this.carousel.mainPanelLandscape = MainPanel("MainPanelLandscape", root.transform);

		this.carousel.mainPanelShowTime = 0.5f;
		this.carousel.mainPanelShowCurve = AnimationCurve.Linear(0, 0, 1, 1);
		this.carousel.mainPanelHideTime = 0.5f;
		this.carousel.mainPanelHideCurve = AnimationCurve.Linear(0, 0, 1, 1);
		this.carousel.minDragableScreenHeight = 0.2f;
		this.carousel.minMoveToDrag = 5;
		this.carousel.minMoveToDragFlag = 5;
		this.carousel.maxTimeToSwipe = 0.3f;
		this.carousel.minSpeedToSwipe = 300;
		this.carousel.panningSpeedMultiplier = 10;
		this.carousel.animateCarouselCurve = AnimationCurve.Linear(0, 0, 1, 1);
		this.carousel.timeToAnimate = 5;
		this.carousel.animationTimeStep = 0.5f;
		this.carousel.timeBetweenAnimations = 3;
	}

	static GameObject Child(string name, Transform parent){
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		return child;
	}

	// A main panel over the whole screen, its promotion panel, 40 px wider, and its pager.
	static UIPanel MainPanel(string name, Transform parent){
		UIPanel mainPanel = Child(name, parent).AddComponent<UIPanel>();
		mainPanel.rightAnchor.relative = 1;
		mainPanel.topAnchor.relative = 1;

		UIPanel panel = Child("Panel", Child("CarouselPromotionsPanels", mainPanel.transform).transform).AddComponent<UIPanel>();
		// Targeting the main panel makes ResetAndUpdateAnchors size this panel from the main
		// panel's width, so a main panel 1280 wide gives 1320.
		panel.leftAnchor.target = mainPanel.transform;
		panel.rightAnchor.relative = 1;
		panel.rightAnchor.absolute = 40;
		CarouselPanelView view = panel.gameObject.AddComponent<CarouselPanelView>();
		view.icon = Child("Icon", panel.transform).AddComponent<UITexture>();
		view.image = Child("Image", panel.transform).AddComponent<UITexture>();

		CarouselPagerController pager = Child("Pager", mainPanel.transform).AddComponent<CarouselPagerController>();
		// Initialize clones this mark for the other pages, so the pager's child count is the page
		// count.
		pager.pageMark = Child("Page", pager.transform).AddComponent<UIWidget>();
		pager.pageSpacing = 30;
		pager.unselectedAlpha = 0.5f;

		// MainPanel() reports the active one, so until one is activated it gives null.
		mainPanel.gameObject.SetActive(false);
		return mainPanel;
	}

	// One frame with the mouse button held or not, mid-height at x.
	public void Frame(bool pressed, float x){
		// Engine.Frame keeps the previous button state, so a press and a release each show as an
		// edge for one frame.
		Engine.Frame(frameTime, new Vector3(x, Screen.height / 2, 0), pressed);
	}

	public void Wait(float seconds){
		// At this frame time 0.25 s rounds to 15 frames, and anything under half a frame runs
		// none; the mouse stays up at screen centre.
		for(int i = 0; i < Mathf.RoundToInt(seconds / frameTime); i++)
			this.Frame(false, Screen.width / 2);
	}

	// Presses mid-screen and moves dx over the time; NGUI sends OnClick to the pressed panel before the release.
	public void Drag(float dx, float seconds){
		float x = Screen.width / 2;
		// Chosen before moving, because the drag shifts anchors: the panel whose left offset is
		// nearest 0 is the centred one.
		UIPanel pressed = this.Panels().OrderBy(panel => Mathf.Abs(panel.GetAnchorPosition().x)).First();
		// So a tap, Drag(0, 0), still makes a press, a held frame and a release.
		int frames = Math.Max(1, Mathf.RoundToInt(seconds / frameTime));
		// Each later frame moves dx / frames further: -100 px over 0.1 s is 6 steps of about -16.7
		// px.
		this.Frame(true, x);
		for(int i = 1; i <= frames; i++)
			this.Frame(true, x + dx * i / frames);
		pressed.gameObject.SendMessage("OnClick");
		this.Frame(false, x + dx);
	}

	public UIPanel MainPanel(){
		return new UIPanel[] { this.carousel.mainPanelLandscape, this.carousel.mainPanelPortrait, this.carousel.mainPanelPortraitSmall }.FirstOrDefault(panel => panel.gameObject.activeSelf);
	}

	// The promotion panels left to right.
	public UIPanel[] Panels(){
		Transform panels = this.MainPanel().transform.FindChild("CarouselPromotionsPanels");
		// Moving the panels keeps their child order, so sorting by left offset gives their order
		// on screen.
		return Enumerable.Range(0, panels.childCount).Select(i => panels.GetChild(i).GetComponent<UIPanel>()).OrderBy(panel => panel.GetAnchorPosition().x).ToArray();
	}

	public string[] Titles(){
		return this.Panels().Select(panel => panel.GetComponent<CarouselPanelView>().title).ToArray();
	}

	// The selected page, -1 with the pager hidden.
	public int Page(){
		CarouselPagerController pager = this.MainPanel().GetComponentInChildren<CarouselPagerController>();
		// GetComponentInChildren skips inactive objects, so a hidden pager gives null.
		if(pager == null)
			return -1;
		return Enumerable.Range(0, pager.transform.childCount).First(i => pager.transform.GetChild(i).GetComponent<UIWidget>().alpha == 1);
	}

	public string Shown(){
		UIPanel mainPanel = this.MainPanel();
		// The comparison is exact: with a width of 1280, 1280 is hidden, 0 is shown and 640 is
		// moving.
		if(mainPanel == null || mainPanel.GetAnchorPosition().x == mainPanel.width)
			return "hidden";
		return mainPanel.GetAnchorPosition().x == 0 ? "shown" : "moving";
	}

	public string State(){
		// Titles and Page need an active main panel, so without one only the show states are
		// given.
		if(!this.carousel.showButton.activeSelf || this.MainPanel() == null)
			return "carousel: " + this.Shown() + ", show button " + (this.carousel.showButton.activeSelf ? "shown" : "hidden");
		int page = this.Page();
		return "carousel: " + this.Shown() + ", panels: " + string.Join(" | ", this.Titles()) + (page < 0 ? ", pager hidden" : ", page: " + (page + 1));
	}
}
