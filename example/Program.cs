// The host: runs the carousel's scene at 60 frames a second and takes commands on standard input.
using System;
using System.Globalization;

if(args.Length < 3){
	Console.WriteLine("usage: Example DATA.json WIDTH HEIGHT");
	return 1;
}
CarouselScene scene = new CarouselScene(args[0], int.Parse(args[1]), int.Parse(args[2]));
// Gives the load coroutine frames to run, one per yielded download, before the first state is
// printed.
scene.Wait(0.5f);
Console.WriteLine("bundle id: " + CrossPromotion.CrossPromotionsExternal.GetBundleId());
Console.WriteLine(scene.State());
string line;
while((line = Console.ReadLine()) != null){
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	// Later words parse as invariant-culture floats, so 0.5 reads the same in any locale; a word
	// that isn't a number throws.
	float[] numbers = Array.ConvertAll(words.Length > 1 ? words[1..] : new string[0], word => float.Parse(word, CultureInfo.InvariantCulture));
	switch(words.Length > 0 ? words[0] : ""){
		case "show": scene.carousel.ShowView(); break;
		case "hide": scene.carousel.HideView(); break;
		case "start": scene.carousel.ShowIfMustShowOnStart(); break;
		case "drag": scene.Drag(numbers[0], numbers.Length > 1 ? numbers[1] : 0.1f); break;
		// A tap is a drag with no distance and no time.
		case "tap": scene.Drag(0, 0); break;
		case "wait": scene.Wait(numbers[0]); break;
		default:
			Console.WriteLine("commands: show, hide, start, drag DX [SECONDS], tap, wait SECONDS");
			// Skips the state line for unknown or empty input.
			continue;
	}
	Console.WriteLine(line + " -> " + scene.State());
}
return 0;
