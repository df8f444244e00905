/*
 * Base for promotion views: Start runs NotifyInitialized, then a coroutine waits each frame until
 * CrossPromotionsController.instance exists and passes NotifyLoadedPromotions to
 * GetCurrentPromotion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace CrossPromotion {
	public class CrossPromotionsViewController : MonoBehaviour {
		// Use this for initialization		
		void Start () {
			this.NotifyInitialized();
			StartCoroutine(this.LoadPromotions());
		}

		IEnumerator LoadPromotions(){
			while(CrossPromotionsController.instance == null)
				yield return null;

			CrossPromotionsController.instance.GetCurrentPromotion(this.NotifyLoadedPromotions);
		}
		
		protected virtual void NotifyLoadedPromotions(Promotions promotions){}

		protected virtual void NotifyInitialized(){}
	}
}
