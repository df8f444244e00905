/*
 * Loads the promotions once, as a coroutine started from Start: it waits for the first row of the
 * class named promotionsClassName, builds Promotions from it, downloads each carousel promotion's
 * icon and image, and then marks itself loaded. After that, GetCurrentPromotion answers at once;
 * before it, the callback is queued for the end of the load. Awake makes this controller the
 * static instance.
 */
using UnityEngine;
using System.Collections;
using System.Threading.Tasks;
using Parse;

namespace CrossPromotion {
	public class CrossPromotionsController : MonoBehaviour {
		public static CrossPromotionsController instance;

		public delegate void PromotionsLoadedCallback(Promotions promotions);

		public string promotionsClassName;

		private bool loaded = false;
		private Promotions currentPromotion;
		private PromotionsLoadedCallback onPromotionsLoaded;

		void Awake(){
			instance = this;
		}

		void Start(){
			StartCoroutine(this.LoadPromotions());
		}

		IEnumerator LoadPromotions(){
			Task<ParseObject> query = ParseObject.GetQuery(this.promotionsClassName).FirstAsync();
			while(!query.IsCompleted)
				yield return null;

			// A failed query or a missing row leaves the promotions null.
			if(!query.IsFaulted){
				Promotions promotions = new Promotions(query.Result);
				foreach(CarouselPromotion promotion in promotions.GetPromotionList<CarouselPromotion>()){
					// Both requests exist before either is yielded, so the two downloads can run
					// side by side.
					WWW icon = new WWW(promotion.iconFile.Url.AbsoluteUri);
					WWW image = new WWW(promotion.imageFile.Url.AbsoluteUri);
					yield return icon;
					yield return image;
					promotion.icon = icon.texture;
					promotion.image = image.texture;
				}
				this.currentPromotion = promotions;
			}

			this.loaded = true;
			if(this.onPromotionsLoaded != null)
				this.onPromotionsLoaded(this.currentPromotion);
		}

		// Hands the promotions to the callback once loaded, at once when they already are.
		public void GetCurrentPromotion(PromotionsLoadedCallback callback){
			if(this.loaded)
				callback(this.currentPromotion);
			else
				this.onPromotionsLoaded += callback;
		}
	}
}
