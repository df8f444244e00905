/*
 * Wraps one promotions row: its options, and a CarouselPromotion for each row in its promotions
 * field, or none when GetOsParseFieldList gives null. Entries are kept as object and picked by
 * type, and GetPromotionList returns a new list on each call.
 */
using System.Collections.Generic;
using System.Linq;
using Parse;

namespace CrossPromotion {
	public class Promotions {
		public List<string> options;

		private List<object> promotions = new List<object>();

		public Promotions(ParseObject parseObject){
			this.options = CrossPromotionsUtils.GetOsParseFieldList<string>("options", parseObject);

			List<ParseObject> promotionObjects = CrossPromotionsUtils.GetOsParseFieldList<ParseObject>("promotions", parseObject);
			if(promotionObjects != null){
				foreach(ParseObject promotionObject in promotionObjects)
					this.promotions.Add(new CarouselPromotion(promotionObject));
			}
		}

		public bool IsValidPromotion<T>(){
			return this.promotions.OfType<T>().Any();
		}

		public List<T> GetPromotionList<T>(){
			return this.promotions.OfType<T>().ToList();
		}
	}
}
