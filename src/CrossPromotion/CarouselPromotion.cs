/*
 * Holds one carousel promotion read from a Parse row through CrossPromotionsUtils.GetOsParseField,
 * which the tests show preferring a platform field such as androidurl over url; the textures stay
 * null until the controller fills them.
 */
using UnityEngine;
using Parse;

namespace CrossPromotion {
	public class CarouselPromotion {
		public Texture icon;
		public Texture image;
		public int order;
		public string url;
		public string title;

		// The files the controller downloads into icon and image.
		public ParseFile iconFile;
		public ParseFile imageFile;

		public CarouselPromotion(ParseObject parseObject){
			this.order = CrossPromotionsUtils.GetOsParseField<int>("order", parseObject);
			this.url = CrossPromotionsUtils.GetOsParseField<string>("url", parseObject);
			this.title = CrossPromotionsUtils.GetOsParseField<string>("title", parseObject);
			this.iconFile = CrossPromotionsUtils.GetOsParseField<ParseFile>("icon", parseObject);
			this.imageFile = CrossPromotionsUtils.GetOsParseField<ParseFile>("image", parseObject);
		}
	}
}
