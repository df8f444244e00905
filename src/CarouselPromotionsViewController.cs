/*
 * Drives a three-panel cross-promotion carousel. It picks a layout by screen shape, clones one
 * template panel into left, centre and right copies, and slides the view in and out with a
 * coroutine. Loaded promotions are shuffled, ordered and mapped onto the panels from panelIndex.
 * While the view is shown with more than one promotion, Update reads pointer input and moves the
 * panels by dragging, by easing back to their slots, or by timed automatic steps. A panel that
 * passes a side limit wraps to the far end and shifts panelIndex, after which the panel contents
 * and the pager are refreshed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UIRectExtensions;

public class CarouselPromotionsViewController : CrossPromotion.CrossPromotionsViewController {
	//----- EXPOSED VAR -----	
	public static bool mustShowOnStart = false;
	public static int timesInitialized = 0;

	/// <summary>
	/// parameters
	/// </summary>
	[Header("Generic vars")]
	[Space(2)]
	public GameObject showButton;
	public UIPanel mainPanelPortrait;
	public UIPanel mainPanelPortraitSmall;
	public UIPanel mainPanelLandscape;

	[Header("Main panel vars")]
	[Space(2)]
	public float mainPanelShowTime;
	public AnimationCurve mainPanelShowCurve;
	public float mainPanelHideTime;
	public AnimationCurve mainPanelHideCurve;

	[Header("Input vars")]
	[Space(2)]
	public float minDragableScreenHeight; //min screen height to start dragging
	public float minMoveToDrag; //min movement on input to start dragging
	public float minMoveToDragFlag;
	public float maxTimeToSwipe; //max drag time to detect a "left-right" swipe
	public float minSpeedToSwipe; //min drag speed to detect a "left-right" swipe
	/// <summary>
	/// Time.deltaTime times this value is the per-frame Lerp fraction while easing; e.g. 10 at
	/// 0.016 s per frame closes 16% of the remaining gap.
	/// </summary>
	public float panningSpeedMultiplier;

	[Header("Animation vars")]
	[Space(2)]
	public AnimationCurve animateCarouselCurve;
	public float timeToAnimate;
	public float animationTimeStep;
	public float timeBetweenAnimations;

	/// <summary>
	/// common vars
	/// </summary>
	private UIPanel mainPanel;
	private CarouselPagerController pagerController;
	private UIPanel initPromotionalPanel;
	private List<CrossPromotion.CarouselPromotion> promotions;

	//main panel vars
	private bool hasBeenShowed = false;		
	/// <summary>
	/// Set when ShowIfMustShowOnStart runs before the option has loaded, so NotifyLoadedPromotions
	/// can trigger the show itself.
	/// </summary>
	private bool showOnLoadIfMustShowOnStart = false;
	private Vector2 hidePosition;
	private Vector2 showPosition;
	public delegate void NotifyEndMovementCallback();
	/// <summary>
	/// Starts true so ShowView, HideView and Update do nothing until NotifyInitialized finishes;
	/// later it is true only while a slide runs.
	/// </summary>
	private bool inMainPanelTransition = true;

	//input vars
	private bool touching;
	private bool initDragging;
	private bool dragging;
	public bool isDragging{
		get { return dragging && Mathf.Abs(lastDeltaInputPosition.x) > minMoveToDragFlag; }
	}
	private Vector2 auxDeltaInput;
	private Vector2 initInputPosition;
	/// <summary>
	/// Offset from the press point, updated only while its x exceeds minMoveToDrag, so smaller
	/// moves keep the previous value.
	/// </summary>
	private Vector2 lastDeltaInputPosition;
	private float draggingTime;
	/// <summary>
	/// Set on the release frame of a fast swipe and consumed in that same frame; the next idle
	/// frame clears them.
	/// </summary>
	private bool swappingLeft = false;
	private bool swappingRight = false;

	//animation vars
	private bool animationPause;
	private float initAnimationTimer;
	private float moveAnimationTimer;
	private float betweenAnimationStepsTimer;
	private Dictionary<UIPanel, Vector2> afterAnimationMovePanelPositions;

	//panel vars
	private float maxPanelPosition;
	private float minPanelPosition;
	private float panelsDistance;
	private float panelOffset;
	/// <summary>
	/// panelIndex is the promotion on the leftmost panel, with the centre showing panelIndex + 1
	/// modulo the count; lastPanelIndex is what the panels were last filled for, so Update can spot
	/// a wrap.
	/// </summary>
	private int lastPanelIndex;
	private int panelIndex;
	/// <summary>
	/// Always three panels; re-sorted by x in several places, so an index means a slot from left to
	/// right.
	/// </summary>
	private List<UIPanel> panelsList;
	private List<Vector2> panelsInitPositions;
	/// <summary>
	/// Per panel: the drag base, the easing target, or the start of an automatic step, depending on
	/// the active movement.
	/// </summary>
	private Dictionary<UIPanel, Vector2> beforeMovePanelPositions;
	/// <summary>
	/// False until rest targets are set once after a drag or reset, so later frames keep targets
	/// that wraps adjust.
	/// </summary>
	private bool initPanning;

	//---------------------------------------------------------------------------------------
	//implementations
	//---------------------------------------------------------------------------------------
	protected override void NotifyInitialized(){
		//SELECT PANEL BASED ON ORIENTATION		
		if(Screen.width > Screen.height) {
			this.mainPanel = this.mainPanelLandscape;
		} else if(Screen.width >= 750) {
			this.mainPanel = this.mainPanelPortrait;
		} else {
			this.mainPanel = this.mainPanelPortraitSmall;
		}

		//INIT PANELS
		this.mainPanel.gameObject.SetActive(true);
		initPromotionalPanel = this.mainPanel.transform.FindChild("CarouselPromotionsPanels").FindChild("Panel").GetComponent<UIPanel>();
		this.pagerController = this.mainPanel.GetComponentInChildren<CarouselPagerController>();

		//INIT VARIABLES
		this.showButton.SetActive(false);

		this.mainPanel.ResetAndUpdateAnchors();
		initPromotionalPanel.ResetAndUpdateAnchors();

		this.InstantiatePanels();

		this.showPosition = Vector2.zero;
		this.hidePosition = Vector2.right * this.mainPanel.width;
		this.mainPanel.SetAnchorPosition(this.hidePosition);		

		this.mainPanel.gameObject.SetActive(false);
		this.mainPanel.gameObject.SetActive(true);

		this.inMainPanelTransition = false;

		this.initPanning = false;
		this.initDragging = false;
		this.dragging = false;
		this.touching = false;

		timesInitialized++;
	}

	protected override void NotifyLoadedPromotions(CrossPromotion.Promotions loadedPromotion){		
		// A null or invalid result changes nothing, so the show button stays hidden.
		if(loadedPromotion != null && loadedPromotion.IsValidPromotion<CrossPromotion.CarouselPromotion>()) {
			this.promotions = loadedPromotion.GetPromotionList<CrossPromotion.CarouselPromotion>();
			this.SortPromotions();
			this.pagerController.Initialize(this.promotions.Count);
			this.showButton.SetActive(true);

			// Count - 1 centres the first promotion: with 3 promotions the left panel shows 2, the
			// centre 0 and the right 1.
			this.panelIndex = this.promotions.Count - 1;
			this.UpdatePromotionsData();

			if(this.promotions.Count == 1){
				this.pagerController.gameObject.SetActive(false);
			}

			// Only the first initialization reads the option; if ShowIfMustShowOnStart already ran
			// and found nothing to do, the show is triggered here instead.
			if(timesInitialized == 1){
				if(loadedPromotion.options != null && loadedPromotion.options.Contains(SHOW_ON_START_KEY)){
					mustShowOnStart = true;
					if(showOnLoadIfMustShowOnStart){
						ShowIfMustShowOnStart();
					}
				}
			}
		}
	}
	
	void Update(){		
		// Runs only when no slide is in progress, the view is active and fully shown, and there
		// are at least two promotions.
		if(!this.inMainPanelTransition && this.mainPanel.gameObject.activeSelf && this.hasBeenShowed && this.promotions.Count > 1){			
			this.UpdateInputData();
			this.UpdatePanelsMovement();

			// Wraps during movement change panelIndex, and contents and pager are refreshed at
			// most once per frame afterwards.
			if(this.lastPanelIndex != this.panelIndex){
				this.lastPanelIndex = this.panelIndex;
				this.UpdatePromotionsData();
				this.UpdatePager();
			}
		}
	}

	//---------------------------------------------------------------------------------------
	//generic funcs
	//---------------------------------------------------------------------------------------
	public void ShowView(){
		// After initialization the panel is active but off-screen, so !hasBeenShowed lets the
		// first show through; later shows need a completed hide.
		if(!inMainPanelTransition && (!this.mainPanel.gameObject.activeSelf || !hasBeenShowed)){
			inMainPanelTransition = true;
			this.mainPanel.gameObject.SetActive(true);
			this.ResetInitialVars();

			StartCoroutine(this.MoveUIPanel(this.mainPanel, this.hidePosition, showPosition, this.mainPanelShowTime, this.mainPanelShowCurve, this.NotifyEndShow));
			CrossPromotion.CrossPromotionsExternal.OpenCarousel();
		}
	}	

	/// <summary>
	/// ShowIfMustShowOnStart and NotifyLoadedPromotions form a handshake in which whichever runs
	/// second starts the delayed show.
	/// </summary>
	public static string SHOW_ON_START_KEY = "SHOW_ON_START";
	public static float SHOW_ON_START_DELAY = 0.16f;
	public void ShowIfMustShowOnStart(){
		if(mustShowOnStart){
			mustShowOnStart = false;
			showOnLoadIfMustShowOnStart = false;				
			if(!this.mainPanel.gameObject.activeSelf || !hasBeenShowed)
				StartCoroutine(ShowDelayed(SHOW_ON_START_DELAY));
		}else showOnLoadIfMustShowOnStart = true;
	}

	private IEnumerator ShowDelayed(float time){
		yield return new WaitForSeconds(time);
		this.ShowView();
	}

	public void HideView(){
		if(!this.inMainPanelTransition && this.mainPanel.gameObject.activeSelf){
			this.inMainPanelTransition = true;
			StartCoroutine(this.MoveUIPanel(this.mainPanel, this.showPosition, this.hidePosition, this.mainPanelHideTime, this.mainPanelHideCurve, this.NotifyEndHide));
			CrossPromotion.CrossPromotionsExternal.CloseCarousel();
		}
	}

	public void NotifyEndShow(){
		this.inMainPanelTransition = false;
		this.hasBeenShowed = true;
	}

	public void NotifyEndHide(){
		this.inMainPanelTransition = false;
		this.mainPanel.gameObject.SetActive(false);
	}

	public IEnumerator MoveUIPanel(UIPanel panel, Vector2 positionFrom, Vector2 positionTo, float time, AnimationCurve curve, NotifyEndMovementCallback callback){
		// Counts down and clamps at zero so the last frame evaluates the curve at exactly 1; e.g.
		// time 0.5 with 0.1 s frames gives progress 0.2, 0.4 … 1. A time of zero or less fires the
		// callback without moving.
		float timer = time;
		while(timer > 0){
			timer -= Time.deltaTime;
			if(timer < 0) timer = 0;
			panel.SetAnchorPosition(Vector2.Lerp(positionFrom, positionTo, curve.Evaluate(1 - timer / time)));			
			yield return null;
		}
		callback();
	}

	public void ShowPromotionGame(string title, int order, string url){
		// Stops automatic scrolling and easing until OnShowingGameClosed is called back; dragging
		// still works.
		this.animationPause = true;
		CrossPromotion.CrossPromotionsExternal.OpenCarouselPromotionGame(title, order, url, this.OnShowingGameClosed);
	}

	public void OnShowingGameClosed(){
		this.animationPause = false;
	}

	//---------------------------------------------------------------------------------------
	//panel management
	//---------------------------------------------------------------------------------------
	void InstantiatePanels(){
		panelsList = new List<UIPanel>();
		panelsInitPositions = new List<Vector2>();
		beforeMovePanelPositions = new Dictionary<UIPanel, Vector2>();
		afterAnimationMovePanelPositions = new Dictionary<UIPanel, Vector2>();

		// The right anchor's absolute value is read as the gap between panels. Example: width 600
		// and offset 40 give min -620, a right panel at 620, and a distance of 620 when the centre
		// panel sits at x 0.
		this.panelOffset = this.initPromotionalPanel.rightAnchor.absolute;
		maxPanelPosition = this.initPromotionalPanel.width;
		minPanelPosition = -(this.initPromotionalPanel.width + this.panelOffset / 2);

		// The copies share the template's parent, and localScale is reset because assigning
		// transform.parent keeps world scale.
		UIPanel panelLeft = GameObject.Instantiate<UIPanel>(this.initPromotionalPanel);
		panelLeft.name = this.initPromotionalPanel.name;
		panelLeft.transform.parent = this.initPromotionalPanel.transform.parent;
		panelLeft.transform.localScale = Vector3.one;
		panelLeft.SetAnchorPosition(Vector2.right * this.minPanelPosition);

		UIPanel panelRight = GameObject.Instantiate<UIPanel>(this.initPromotionalPanel);
		panelRight.name = this.initPromotionalPanel.name;
		panelRight.transform.parent = this.initPromotionalPanel.transform.parent;
		panelRight.transform.localScale = Vector3.one;
		panelRight.SetAnchorPosition(Vector2.right * (this.initPromotionalPanel.width + this.panelOffset / 2));

		// Added in left, centre, right order so index i of panelsList and panelsInitPositions
		// names the same slot.
		this.panelsList.Add(panelLeft);
		this.panelsList.Add(this.initPromotionalPanel);
		this.panelsList.Add(panelRight);

		this.panelsInitPositions.Add(panelLeft.GetAnchorPosition());
		this.panelsInitPositions.Add(this.initPromotionalPanel.GetAnchorPosition());
		this.panelsInitPositions.Add(panelRight.GetAnchorPosition());

		this.beforeMovePanelPositions.Add(panelLeft, panelLeft.GetAnchorPosition());
		this.beforeMovePanelPositions.Add(this.initPromotionalPanel, this.initPromotionalPanel.GetAnchorPosition());
		this.beforeMovePanelPositions.Add(panelRight, panelRight.GetAnchorPosition());

		this.panelsDistance = panelsList[1].GetAnchorPosition().x - panelsList[0].GetAnchorPosition().x;
	}

	void ResetInitialVars(){
		// Restores the first promotion to the centre, matching page 0 set below.
		this.panelIndex = this.promotions.Count - 1;
		this.lastPanelIndex = this.panelIndex;

		this.dragging = false;
		this.initDragging = false;

		this.initAnimationTimer = this.timeToAnimate;
		this.initPanning = false;

		// panelsList is sorted by x, so each panel returns to the slot of its rank with a target
		// equal to its position.
		for(int i = 0; i < this.panelsList.Count; i++){
			this.panelsList[i].SetAnchorPosition(this.panelsInitPositions[i]);
			beforeMovePanelPositions[panelsList[i]] = panelsList[i].GetAnchorPosition();
		}

		this.pagerController.SetSelectedPage(0);

		this.UpdatePromotionsData();
	}

	//---------------------------------------------------------------------------------------
	//input management
	//---------------------------------------------------------------------------------------
	void UpdateInputData(){
		if(Input.GetMouseButtonDown(0)){
			this.touching = true;
			if(Input.mousePosition.y / Screen.height >= this.minDragableScreenHeight){
				this.initInputPosition = Input.mousePosition;
				this.lastDeltaInputPosition = Vector2.zero;

				this.initDragging = true;
				this.dragging = true;
				this.draggingTime = 0;
			}
		}else if(Input.GetMouseButton(0) && this.dragging){
			this.touching = true;
			this.draggingTime += Time.deltaTime;
			this.initDragging = false;
			this.auxDeltaInput = (Vector2) Input.mousePosition - this.initInputPosition;
			if(Mathf.Abs(this.auxDeltaInput.x) > this.minMoveToDrag)
				this.lastDeltaInputPosition = this.auxDeltaInput;
		}else if(Input.GetMouseButtonUp(0)){
			// A swipe needs a short, fast drag: 150 pixels in 0.2 s is 750 pixels per second,
			// which counts when maxTimeToSwipe is 0.3 and minSpeedToSwipe 500. A rightward
			// (positive x) swipe sets swappingLeft.
			if(this.dragging && this.draggingTime > 0 && Mathf.Abs(lastDeltaInputPosition.x) > 0 && this.maxTimeToSwipe > this.draggingTime && Mathf.Abs(this.lastDeltaInputPosition.x / this.draggingTime) > this.minSpeedToSwipe) {
				if(this.lastDeltaInputPosition.x > 0) {
					this.swappingLeft = true;
				}else{
					this.swappingRight = true;
				}
			}
			this.touching = false;
			this.initDragging = false;
			this.dragging = false;
		}else{
			this.touching = false;
			this.initDragging = false;
			this.dragging = false;
			this.swappingLeft = false;
			this.swappingRight = false;
		}
	}

	//---------------------------------------------------------------------------------------
	//data management
	//---------------------------------------------------------------------------------------
	void UpdatePromotionsData(){
		// Sorting by x first makes i run left to right, so slot i gets promotion panelIndex + i.
		this.panelsList.Sort(this.ComparePanelsOrder);

		CarouselPanelView panelView;
		int promotionDataIndex = 0;
		for(int i = 0; i < this.panelsList.Count; i++){
			// For example, panelIndex 2 with 3 promotions fills the slots with 2, 0, 1.
			promotionDataIndex = this.Mod(this.panelIndex + i, this.promotions.Count);
			panelView = this.panelsList[i].GetComponent<CarouselPanelView>();

			panelView.icon.mainTexture = this.promotions[promotionDataIndex].icon;
			panelView.image.mainTexture = this.promotions[promotionDataIndex].image;

			panelView.order = this.promotions[promotionDataIndex].order;
			panelView.url = this.promotions[promotionDataIndex].url;
			panelView.title = this.promotions[promotionDataIndex].title;
		}
	}

	void UpdatePager(){
		this.pagerController.SetSelectedPage(this.Mod(this.panelIndex + 1, this.promotions.Count));
	}

	void UpdatePanelsMovement(){
		// Priority goes drag start, then drag, then idle movement; idle movement waits while
		// touching or paused.
		if(this.initDragging){
			this.OnDragReset();
		}else if(this.dragging){
			this.UpdateDraggingPanelPositions();
		}else{
			if(!this.touching && !animationPause) {
				// Panels ease to their slots until timeToAnimate idle seconds pass, and then
				// automatic stepping takes over until the next drag or reset.
				if(!this.CheckTimeToAnimateTimer()){
					this.UpdateSwappingPositions();
					this.UpdatePanningPanelPositions();
				} else {
					this.UpdateAnimatingPanelPositions();
				}
			}
		}
	}

	void OnDragReset(){
		// Current positions become the drag base, and the idle timers restart so automatic
		// scrolling waits a full timeToAnimate.
		for(var i = 0 ; i < this.panelsList.Count ; ++i){
			UIPanel panel = this.panelsList[i];
			this.beforeMovePanelPositions[panel] = panel.GetAnchorPosition();
		}

		this.initAnimationTimer = this.timeToAnimate;
		this.moveAnimationTimer = 0;
		this.betweenAnimationStepsTimer = this.timeBetweenAnimations;
		this.initPanning = false;
	}

	void UpdateDraggingPanelPositions(){		
		for(var i = 0 ; i < this.panelsList.Count ; i++){
			UIPanel panel = this.panelsList[i];
			panel.SetAnchorPosition(this.beforeMovePanelPositions[panel] + Vector2.right * this.lastDeltaInputPosition.x);
		}

		for(var i = 0 ; i < this.panelsList.Count ; i++){
			var panel = this.panelsList[i];
			if(panel.GetAnchorPosition().x < this.minPanelPosition){
				// The list is not re-sorted here, so its last entry being centred means the row
				// shifted about a slot left; only then does a panel past the left limit wrap
				// right.
				if(this.panelsList[this.panelsList.Count - 1] == this.GetCenteredPanel()){
					panel.SetAnchorPosition(this.GetRighterPanel().GetAnchorPosition() + Vector2.right * this.panelsDistance);
					// The base is moved back by the current offset so that base plus offset keeps
					// the panel in its wrapped place next frame.
					this.beforeMovePanelPositions[panel] = panel.GetAnchorPosition() - Vector2.right * this.lastDeltaInputPosition.x;
					this.panelIndex = this.Mod(this.panelIndex + 1, this.promotions.Count);
				}
			}else if(panel.GetAnchorPosition().x > this.maxPanelPosition){
				if(this.panelsList[0] == this.GetCenteredPanel()){
					panel.SetAnchorPosition(this.GetLefterPanel().GetAnchorPosition() - Vector2.right * this.panelsDistance);
					this.beforeMovePanelPositions[panel] = panel.GetAnchorPosition() - Vector2.right * this.lastDeltaInputPosition.x;
					this.panelIndex = this.Mod(this.panelIndex - 1, this.promotions.Count);
				}
			}
		}
	}

	void UpdateSwappingPositions(){
		float panningOffset = 0;
		if(this.swappingLeft){
			this.swappingLeft = false;
			// A short swipe shifts the targets a whole slot, e.g. 620 for a 200-pixel swipe at
			// distance 620; a drag of half a slot or more has already wrapped a panel, so the
			// plain rest slots land on the next promotion.
			if(Mathf.Abs(this.lastDeltaInputPosition.x) < this.panelsDistance / 2)
				panningOffset += this.panelsDistance;

		}else if(this.swappingRight){
			this.swappingRight = false;
			if(Mathf.Abs(this.lastDeltaInputPosition.x) < this.panelsDistance / 2)
				panningOffset -= this.panelsDistance;
		}

		// Written on the first idle frame after a drag or reset and on each swipe, and left alone
		// otherwise so wrap adjustments stick.
		if(panningOffset != 0 || !initPanning){		
			initPanning = true;
			for(int i = 0; i < this.panelsList.Count; i++)
				beforeMovePanelPositions[this.panelsList[i]] = this.panelsInitPositions[i] + Vector2.right * panningOffset;
		}
	}

	void UpdatePanningPanelPositions(){
		this.panelsList.Sort(this.ComparePanelsOrder);		
		for(int i = 0; i < this.panelsList.Count; i++){
			// Each frame closes a fraction of the gap; within 3 units a second Lerp closes 60% of
			// the rest so panels settle.
			this.panelsList[i].SetAnchorPosition(Vector2.Lerp(this.panelsList[i].GetAnchorPosition(), beforeMovePanelPositions[this.panelsList[i]], Time.deltaTime * this.panningSpeedMultiplier));				
			if(Vector2.Distance(this.panelsList[i].GetAnchorPosition(), beforeMovePanelPositions[this.panelsList[i]]) <= 3)
				this.panelsList[i].SetAnchorPosition(Vector2.Lerp(this.panelsList[i].GetAnchorPosition(), beforeMovePanelPositions[this.panelsList[i]], 0.6f));
		}

		this.panelsList.Sort(this.ComparePanelsOrder);
		for(int i = 0 ; i < this.panelsList.Count ; i++){
			var panel = this.panelsList[i];
			if(panel.GetAnchorPosition().x < this.minPanelPosition){
				if(this.panelsList[this.panelsList.Count - 1] == this.GetCenteredPanel()){
					// The wrapped panel's target goes one spacing beyond the outermost panel's
					// target, keeping the rest layout.
					this.beforeMovePanelPositions[panel] = this.beforeMovePanelPositions[this.GetRighterPanel()] + Vector2.right * this.panelsDistance;
					panel.SetAnchorPosition(this.GetRighterPanel().GetAnchorPosition() + Vector2.right * this.panelsDistance);
					this.panelIndex = this.Mod(this.panelIndex + 1, this.promotions.Count);
				}
			}else if(panel.GetAnchorPosition().x > this.maxPanelPosition){
				if(this.panelsList[0] == this.GetCenteredPanel()){
					this.beforeMovePanelPositions[panel] = this.beforeMovePanelPositions[this.GetLefterPanel()] - Vector2.right * this.panelsDistance;
					panel.SetAnchorPosition(this.GetLefterPanel().GetAnchorPosition() - Vector2.right * this.panelsDistance);
					this.panelIndex = this.Mod(this.panelIndex - 1, this.promotions.Count);
				}
			}
		}
	}

	bool CheckTimeToAnimateTimer(){
		// Keeps counting below zero, so it stays true until OnDragReset or ResetInitialVars
		// restores timeToAnimate.
		this.initAnimationTimer -= Time.deltaTime;
		return this.initAnimationTimer <= 0;
	}

	void UpdateAnimatingPanelPositions(){
		// While moveAnimationTimer is 0 the wait counts down; when it runs out, a step starts that
		// moves every panel one spacing left.
		if(this.moveAnimationTimer == 0){
			if(this.betweenAnimationStepsTimer <= 0){
				this.moveAnimationTimer = this.animationTimeStep;
				foreach(UIPanel panel in this.panelsList){
					this.beforeMovePanelPositions[panel] = panel.GetAnchorPosition();
					this.afterAnimationMovePanelPositions[panel] = panel.GetAnchorPosition() - Vector2.right * this.panelsDistance;
				}
			}else{
				this.betweenAnimationStepsTimer -= Time.deltaTime;
			}
		}else{
			this.moveAnimationTimer -= Time.deltaTime;
			// Clamping to 0 makes the Lerp below use curve value 1 and land on the targets, and
			// the wait restarts.
			if(this.moveAnimationTimer <= 0){
				this.moveAnimationTimer = 0;
				this.betweenAnimationStepsTimer = this.timeBetweenAnimations;
			}

			for(var i = 0 ; i < this.panelsList.Count ; i++){
				var panel = this.panelsList[i];
				panel.SetAnchorPosition(Vector2.Lerp(this.beforeMovePanelPositions[panel], this.afterAnimationMovePanelPositions[panel], this.animateCarouselCurve.Evaluate(1 - moveAnimationTimer / this.animationTimeStep)));
			}

			this.panelsList.Sort(this.ComparePanelsOrder);
			for(var i = 0 ; i < this.panelsList.Count ; i++){
				var panel = this.panelsList[i];
				if(panel.GetAnchorPosition().x < minPanelPosition){
					if(this.panelsList[this.panelsList.Count - 1] == this.GetCenteredPanel()){
						// Both the step start and end are shifted, so the wrapped panel moves in
						// line with the others.
						this.beforeMovePanelPositions[panel] = this.beforeMovePanelPositions[this.GetRighterPanel()] + Vector2.right * this.panelsDistance;
						this.afterAnimationMovePanelPositions[panel] = this.afterAnimationMovePanelPositions[this.GetRighterPanel()] + Vector2.right * this.panelsDistance;
						panel.SetAnchorPosition(this.GetRighterPanel().GetAnchorPosition() + Vector2.right * this.panelsDistance);
						this.panelIndex = this.Mod(this.panelIndex + 1, this.promotions.Count);
					}
				}else if(panel.GetAnchorPosition().x > maxPanelPosition){
					if(this.panelsList[0] == this.GetCenteredPanel()){
						this.beforeMovePanelPositions[panel] = this.beforeMovePanelPositions[this.GetLefterPanel()] - Vector2.right * this.panelsDistance;
						this.afterAnimationMovePanelPositions[panel] = this.afterAnimationMovePanelPositions[this.GetLefterPanel()] - Vector2.right * this.panelsDistance;
						panel.SetAnchorPosition(this.GetLefterPanel().GetAnchorPosition() - Vector2.right * this.panelsDistance);
						this.panelIndex = this.Mod(this.panelIndex - 1, this.promotions.Count);
					}
				}
			}
		}
	}

	UIPanel GetCenteredPanel(){
		float minPos = float.MaxValue;
		UIPanel centerPanel = null;
		foreach(UIPanel panel in this.panelsList){
			// Half the offset is added only to the challenger, so a later panel must be clearly
			// closer: with offset 40, |x| 100 then 90 gives 110, not below 100, so the first
			// stays.
			if(Mathf.Abs(panel.GetAnchorPosition().x) + this.panelOffset / 2 < minPos){
				centerPanel = panel;
				minPos = Mathf.Abs(panel.GetAnchorPosition().x);
			}
		}
		return centerPanel;
	}

	UIPanel GetLefterPanel(){
		float minPos = float.MaxValue;
		UIPanel leftPanel = null;
		foreach(UIPanel panel in this.panelsList){
			if(panel.GetAnchorPosition().x < minPos){
				leftPanel = panel;
				minPos = panel.GetAnchorPosition().x;
			}
		}
		return leftPanel;
	}

	UIPanel GetRighterPanel(){
		float maxPos = float.MinValue;
		UIPanel rightPanel = null;
		foreach(UIPanel panel in this.panelsList){
			if(panel.GetAnchorPosition().x > maxPos){
				rightPanel = panel;
				maxPos = panel.GetAnchorPosition().x;
			}
		}
		return rightPanel;
	}

	//---------------------------------------------------------------------------------------
	//Promotions management
	//---------------------------------------------------------------------------------------
	void SortPromotions(){
		for(int i = 0; i < this.promotions.Count; i++){
			CrossPromotion.CarouselPromotion tempPromo = this.promotions[i];
			// Random.Range with ints excludes its upper bound, so each position swaps with itself
			// or a later one, a Fisher-Yates shuffle.
			int randomIndex = Random.Range(i, this.promotions.Count);
			this.promotions[i] = this.promotions[randomIndex];
			this.promotions[randomIndex] = tempPromo;
		}

		// Lower order values come first, and the shuffle leaves promotions with equal order in
		// random relative order.
		this.promotions.Sort(delegate(CrossPromotion.CarouselPromotion iPromo1, CrossPromotion.CarouselPromotion iPromo2){
			return (iPromo1.order).CompareTo(iPromo2.order);
		});
	}

	//---------------------------------------------------------------------------------------
	//math calculations
	//---------------------------------------------------------------------------------------
	private int ComparePanelsOrder(UIPanel panelA, UIPanel panelB){
		Vector2 panelPositionA = panelA.GetAnchorPosition();
		Vector2 panelPositionB = panelB.GetAnchorPosition();
		return panelPositionA.x.CompareTo(panelPositionB.x);
	}

	private int Mod(int number, int n){
	    // C# % keeps the dividend's sign, so -1 % 3 is -1, corrected here to 2; an n of zero
	    // throws DivideByZeroException.
	    int result = number % n;
	    if(result < 0){
	    	return result + n;
	    }
	    return result;
	}
}
