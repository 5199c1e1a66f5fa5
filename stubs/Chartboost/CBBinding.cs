// Stand-in for the Chartboost ad SDK's C# binding (the ad service cannot be reached here).
// Caching an interstitial succeeds a frame later, as a download would; showing one prints it and closes it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Chartboost {
	public static class CBBinding {
		internal static List<string> s_cached = new List<string>();

		public static void init(string appId, string appSignature) {
		}

		public static void cacheInterstitial(string location) {
			Player.Later(0f, null, () => {
				if(!s_cached.Contains(location)) s_cached.Add(location);
				if(CBManager.didCacheInterstitialEvent != null) CBManager.didCacheInterstitialEvent(location);
			}, 1);
		}

		public static bool hasCachedInterstitial(string location) {
			return s_cached.Contains(location);
		}

		public static void showInterstitial(string location) {
			Player.Print("Chartboost interstitial shown at " + location);
			s_cached.Remove(location);
			if(CBManager.didCloseInterstitialEvent != null) CBManager.didCloseInterstitialEvent(location);
		}

		public static void pause(bool paused) {
		}

		public static void destroy() {
		}
	}

	public static class CBManager {
		public static Action<string> didCacheInterstitialEvent;
		public static Action<string> didCloseInterstitialEvent;
	}
}
