// Stand-in for the Appodeal ads SDK (AppodealAds.Unity); an ad service is not rebuilt. Nothing shows
// before initialize; after it every ad type counts as loaded, show prints what is shown, and a
// rewarded video reports shown, finished and closed at once.
using System;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
	public interface IRewardedVideoAdListener
	{
		void onRewardedVideoLoaded(bool precache);
		void onRewardedVideoFailedToLoad();
		void onRewardedVideoShown();
		void onRewardedVideoFinished(double amount, string name);
		void onRewardedVideoClosed(bool finished);
		void onRewardedVideoExpired();
	}
}

namespace AppodealAds.Unity.Api
{
	public static class Appodeal
	{
		public const int INTERSTITIAL = 3;
		public const int BANNER = 4;
		public const int BANNER_BOTTOM = 8;
		public const int REWARDED_VIDEO = 128;

		static bool initialized;
		static IRewardedVideoAdListener rewardedListener;

		/// <summary>
		/// These settings do nothing in this stub, whereas the Appodeal SDK applies each one.
		/// </summary>
		public static void disableLocationPermissionCheck() { }
		public static void disableNetwork(string network) { }
		public static void setSmartBanners(bool value) { }
		public static void setBannerAnimation(bool value) { }
		public static void setBannerBackground(bool value) { }
		public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { rewardedListener = listener; }

		/// <summary>
		/// appKey and adTypes are ignored here, so every type counts as loaded, while the SDK
		/// initializes only the requested types.
		/// </summary>
		public static void initialize(string appKey, int adTypes, bool hasConsent)
		{
			initialized = true;
			Console.WriteLine("ads: initialized, consent " + hasConsent);
		}

		internal static void Reset() { initialized = false; rewardedListener = null; }

		public static bool isLoaded(int adType) { return initialized; }

		static string Name(int adType)
		{
			return adType == INTERSTITIAL ? "interstitial" : adType == BANNER_BOTTOM ? "bottom banner" : adType == REWARDED_VIDEO ? "rewarded video" : "ad " + adType;
		}

		public static bool show(int adType)
		{
			if (!initialized) return false;
			Console.WriteLine("ads: show " + Name(adType));
			if (adType == REWARDED_VIDEO && rewardedListener != null)
			{
				rewardedListener.onRewardedVideoShown();
				rewardedListener.onRewardedVideoFinished(1, "reward");
				rewardedListener.onRewardedVideoClosed(true);
			}
			return true;
		}

		public static void hide(int adType)
		{
			if (initialized) Console.WriteLine("ads: hide " + Name(adType));
		}
	}
}
