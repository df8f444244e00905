/*
 * Drives the carousel through CarouselScene against the bundled promotions.json or small data
 * files written per test, checking loading, layout choice, show and hide, swipes, the timed
 * advance, taps and the Parse field helpers. The Engine is static and every scene constructor
 * clears it, while Scene also resets the carousel's static start counters, so each scene begins as
 * a fresh game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using UnityEngine;
using Parse;
using CrossPromotion;
using UIRectExtensions;

public class CarouselTests {
	static string example = Path.Combine(AppContext.BaseDirectory, "promotions.json");

	// A fresh game: show on start counts from its first initialization.
	static CarouselScene Scene(string dataFile, int width = 1280, int height = 720){
		// These statics outlive a scene, so without the reset they would carry counts over from
		// the last one.
		CarouselPromotionsViewController.timesInitialized = 0;
		CarouselPromotionsViewController.mustShowOnStart = false;
		return new CarouselScene(dataFile, width, height);
	}

	static CarouselScene ShownScene(string dataFile){
		CarouselScene scene = Scene(dataFile);
		// Half a second for the load, then 0.6 s, just past the scene's 0.5 s show time.
		scene.Wait(0.5f);
		scene.carousel.ShowView();
		scene.Wait(0.6f);
		return scene;
	}

	// A data file whose CrossPromotions class holds these rows.
	static string Data(params string[] rows){
		// The file is overwritten on each call, and its rows are read at the scene's first frame,
		// so that frame must come before the next Data call.
		string path = Path.Combine(AppContext.BaseDirectory, "test.json");
		File.WriteAllText(path, "{\"CrossPromotions\": [" + string.Join(",", rows) + "]}");
		return path;
	}

	static string Promotion(string title, int order){
		// With $$$, triple braces interpolate and single braces stay JSON; the url repeats the
		// title, and the file urls resolve beside the data file.
		return $$$"""{"title": "{{{title}}}", "order": {{{order}}}, "url": "{{{title}}}", "icon": {"__type": "File", "url": "icon.png"}, "image": {"__type": "File", "url": "image.png"}}""";
	}

	// What the carousel logs while the action runs.
	static string Output(Action action){
		// Errors are captured too, since the stub's Debug.LogError writes to standard error.
		TextWriter console = Console.Out;
		TextWriter errors = Console.Error;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		Console.SetError(output);
		try {
			action();
		} finally {
			Console.SetOut(console);
			Console.SetError(errors);
		}
		return output.ToString();
	}

	[Fact]
	public void StartLoadsTheSortedPromotionsIntoThePanels(){
		CarouselScene scene = null;
		HashSet<string> leftTitles = new HashSet<string>();
		// If both orders are equally likely, the chance that all 20 runs come out alike is 1 in
		// 524,288.
		for(int i = 0; i < 20; i++){
			scene = Scene(example);
			scene.Wait(0.5f);
			string[] titles = scene.Titles();
			// The first by order is centred; the two of equal order are both kept, in a shuffled order.
			Assert.Equal("Rocket Run", titles[1]);
			Assert.Equal(new[] { "Tile Garden", "Word Hive" }, new[] { titles[0], titles[2] }.OrderBy(title => title));
			leftTitles.Add(titles[0]);
		}
		Assert.Equal(2, leftTitles.Count);
		Assert.True(scene.carousel.showButton.activeSelf);
		Assert.Equal("hidden", scene.Shown());
		Assert.NotNull(scene.Panels()[1].GetComponent<CarouselPanelView>().icon.mainTexture);
		Assert.Equal(3, scene.MainPanel().GetComponentInChildren<CarouselPagerController>().transform.childCount);
		Assert.Equal(0, scene.Page());
	}

	[Fact]
	public void TheScreenPicksTheMainPanel(){
		foreach((int width, int height, string name) in new[] { (1280, 720, "MainPanelLandscape"), (750, 1334, "MainPanelPortrait"), (749, 1334, "MainPanelPortraitSmall") }){
			CarouselScene scene = Scene(example, width, height);
			scene.Wait(0.1f);
			Assert.Equal(name, scene.MainPanel().name);
		}
	}

	[Fact]
	public void AFailedOrEmptyLoadLeavesTheShowButtonHidden(){
		// No rows faults the query at First(); a row without promotions loads an empty list.
		foreach(string[] rows in new[] { new string[0], new[] { "{\"options\": []}" } }){
			CarouselScene scene = Scene(Data(rows));
			scene.Wait(0.5f);
			Assert.False(scene.carousel.showButton.activeSelf);
		}
	}

	[Fact]
	public void OnePromotionHidesThePagerAndStaysStill(){
		CarouselScene scene = ShownScene(Data("{\"promotions\": [" + Promotion("Solo", 1) + "]}"));
		// Ten seconds outlasts the wait after which the example carousel advances, so any move
		// would show in these positions.
		float[] positions = scene.Panels().Select(panel => panel.GetAnchorPosition().x).ToArray();
		scene.Drag(-100, 0.1f);
		scene.Wait(10);
		Assert.Equal(-1, scene.Page());
		Assert.Equal(positions, scene.Panels().Select(panel => panel.GetAnchorPosition().x));
		Assert.All(scene.Titles(), title => Assert.Equal("Solo", title));
	}

	[Fact]
	public void ShowSlidesInFromTheFirstPromotionAndHideSlidesOut(){
		CarouselScene scene = Scene(example);
		scene.Wait(0.5f);
		scene.carousel.ShowView();
		// 0.25 s is halfway through the 0.5 s show; 0.3 s more passes its end.
		scene.Wait(0.25f);
		Assert.Equal("moving", scene.Shown());
		scene.Wait(0.3f);
		Assert.Equal("shown", scene.Shown());

		scene.Drag(-100, 0.1f);
		scene.Wait(1);
		scene.carousel.HideView();
		// A show asked for during the hide does nothing.
		scene.carousel.ShowView();
		scene.Wait(0.6f);
		Assert.Null(scene.MainPanel());

		scene.carousel.ShowView();
		scene.Wait(0.6f);
		Assert.Equal("shown", scene.Shown());
		Assert.Equal("Rocket Run", scene.Titles()[1]);
		Assert.Equal(0, scene.Page());
	}

	[Fact]
	public void ShowOnStartShowsOnceOnTheFirstInitialization(){
		// Asked for before the promotions arrive.
		CarouselScene scene = Scene(example);
		scene.carousel.ShowIfMustShowOnStart();
		scene.Wait(1);
		Assert.Equal("shown", scene.Shown());

		// Asked for after they arrived, and only once.
		scene = Scene(example);
		scene.Wait(0.5f);
		scene.carousel.ShowIfMustShowOnStart();
		scene.Wait(1);
		Assert.Equal("shown", scene.Shown());
		scene.carousel.HideView();
		scene.Wait(0.6f);
		scene.carousel.ShowIfMustShowOnStart();
		scene.Wait(1);
		Assert.Equal("hidden", scene.Shown());

		// A later initialization, or a row without the option, shows nothing.
		scene = new CarouselScene(example, 1280, 720);
		scene.carousel.ShowIfMustShowOnStart();
		scene.Wait(1);
		Assert.Equal("hidden", scene.Shown());
		scene = Scene(Data("{\"promotions\": [" + Promotion("A", 1) + "," + Promotion("B", 2) + "]}"));
		scene.carousel.ShowIfMustShowOnStart();
		scene.Wait(1);
		Assert.Equal("hidden", scene.Shown());
	}

	[Fact]
	public void SwipesStepAndWrapAndADragSnapsToTheSlots(){
		CarouselScene scene = ShownScene(example);
		string[] titles = scene.Titles();
		// Each: a drag, then the centred promotion and page.
		foreach((float dx, float seconds, int centred, int page) in new[] { (-100f, 0.1f, 2, 1), (100f, 0.1f, 1, 0), (100f, 0.1f, 0, 2), (30f, 1f, 0, 2), (-800f, 1f, 1, 0) }){
			scene.Drag(dx, seconds);
			scene.Wait(1);
			Assert.Equal(titles[centred], scene.Titles()[1]);
			Assert.Equal(page, scene.Page());
		}
	}

	[Fact]
	public void AfterTimeToAnimateTheCarouselAdvancesUntilATouch(){
		CarouselScene scene = ShownScene(example);
		string[] titles = scene.Titles();
		// Counting from ShowView, nothing has moved at 5.4 s, and one step has come by 6.1 s.
		scene.Wait(4.8f);
		Assert.Equal(titles[1], scene.Titles()[1]);
		scene.Wait(0.7f);
		Assert.Equal(titles[2], scene.Titles()[1]);
		// The step lands the new centre panel on the centre slot, evenly spaced.
		float[] positions = scene.Panels().Select(panel => panel.GetAnchorPosition().x).ToArray();
		Assert.Equal(new[] { -positions[2], 0, positions[2] }, positions);
		// 3.5 s more covers the next step, which wraps the centre to titles[0] and the pager to
		// its third page.
		scene.Wait(3.5f);
		Assert.Equal(titles[0], scene.Titles()[1]);
		Assert.Equal(2, scene.Page());

		// A slow 30 px drag counts as a touch; 4.9 s later nothing has advanced.
		scene.Drag(30, 1);
		scene.Wait(4.9f);
		Assert.Equal(titles[0], scene.Titles()[1]);
	}

	[Fact]
	public void ATapOpensTheCentredGameAndATapEndingADragNothing(){
		CarouselScene scene = ShownScene(example);
		string[] titles = scene.Titles();
		// Drag(0, 0) sends OnClick with no drag under way, and the store page is logged; after a
		// 100 px drag, OnClick opens nothing.
		Assert.Contains("Store page: market://details?id=com.example.rocketrun", Output(() => scene.Drag(0, 0)));
		Assert.DoesNotContain("Store page", Output(() => scene.Drag(-100, 0.1f)));
		// The advance goes on once the store page is done.
		scene.Wait(9);
		Assert.Equal(titles[0], scene.Titles()[1]);
	}

	[Fact]
	public void PlatformFieldsComeFirstAndAWrongTypedListIsNull(){
		ParseObject promotion = new ParseObject("Promotion");
		promotion["url"] = "plain";
		promotion["androidurl"] = "android";
		promotion["title"] = "plain";
		// Longs, since the stub's reader stores JSON integers that way.
		promotion["order"] = 2L;
		promotion["androidorder"] = 0L;
		// A string beside a long is no list of strings, so the list read gives null and logs the
		// field's name.
		promotion["options"] = new List<object> { "SHOW_ON_START", 1L };
		Assert.Equal("android", CrossPromotionsUtils.GetOsParseField<string>("url", promotion));
		Assert.Equal("plain", CrossPromotionsUtils.GetOsParseField<string>("title", promotion));
		// An androidorder of 0 still gives the plain order of 2.
		Assert.Equal(2, CrossPromotionsUtils.GetOsParseField<int>("order", promotion));
		Assert.Contains("options", Output(() => Assert.Null(CrossPromotionsUtils.GetOsParseFieldList<string>("options", promotion))));
	}

	[Fact]
	public void GetBundleIdReturnsTheAppsBundleId(){
		Scene(example);
		Assert.Equal("com.example.carousel", CrossPromotionsExternal.GetBundleId());
	}
}
