/*
 * Opens store product pages for cross-promotion games through AlleTro.Bridge and runs a caller's
 * callback. A static flag records whether a game was opened from the carousel since the carousel
 * was last opened.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine;

namespace CrossPromotion
{
	public class CrossPromotionsExternal
	{
		public delegate void NotifyPromotionClosedCallback();

		private const string PROMOTION_CATEGORY_PREFIX = "CrossPromotion";

		static Action currentProductViewDismissedAction;
		static NotifyPromotionClosedCallback currentPromotionClosedCallback;

		public static string GetBundleId()
		{
			return AppEventHandler.bundleId;
		}

		private static bool openedCarouselGame = false;

		public static void OpenCarouselPromotionGame(string title, int order, string url, NotifyPromotionClosedCallback callBack)
		{
			// Set before opening the store page and reset by OpenCarousel, so CloseCarousel can
			// tell whether a game was launched.
			openedCarouselGame = true;

			AlleTro.Bridge.viewStoreProduct (url);
			// The callback runs right after the store view is requested, not when that view is
			// dismissed.
			if (callBack != null) {
				callBack();
			}



		}

		public static void OpenCarousel()
		{
			openedCarouselGame = false;


		}



		public static void CloseCarousel()
		{
			if (openedCarouselGame) {
			}
		}

		static void OnIosPromotionClosed()
		{
			// The bridge handler is cleared before the stored callback runs, so one dismissal
			// fires it only once.
			AlleTro.Bridge.OnProductViewDismissed = null;

			if (currentPromotionClosedCallback != null)
			{
				currentPromotionClosedCallback();
			}
		}
	}
}
