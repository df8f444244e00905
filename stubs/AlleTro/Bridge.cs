// Stand-in for the native bridge to the device's store page: it logs the page it would open.
using System;
using UnityEngine;

namespace AlleTro {
	public static class Bridge {
		public static Action OnProductViewDismissed;

		public static void viewStoreProduct(string url) {
			Debug.Log("Store page: " + url);
		}
	}
}
