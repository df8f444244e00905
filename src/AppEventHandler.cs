/*
 * Exposes the app's bundle identifier, read afresh from Application.bundleIdentifier on each
 * access.
 */
using UnityEngine;

public class AppEventHandler {
	public static string bundleId {
		get { return Application.bundleIdentifier; }
	}
}
