/*
 * Checks consent, ad and purchase behaviour by running the game with scripted commands such as
 * "wait", "tree", "click" and "key", then matching the printed log and the saved prefs. The
 * country lookup is answered from files that WithCountry writes into a server folder. The tests
 * expect FR, GR or GB to bring up the ConsentCanvas and any other code only the PPButton, which
 * Buttons picks out of a printed tree. Later tests start from CollectionMenuTests.Consented and
 * check interstitial timing, an unpaid store answer, an owned no-ads product and the house
 * banners.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class AdsTests
{
	/// <summary>
	/// Gives a game whose server folder answers the ip-api.com/json request with the given country
	/// code, laid out as web/&lt;host&gt;/&lt;path&gt; like the networking stub's folder. With null
	/// the folder stays empty, so the lookup fails as a network error, which the offline case
	/// relies on.
	/// </summary>
	static Game WithCountry(string code)
	{
		var game = new Game();
		game.Server = Path.Combine(game.Data, "server");
		Directory.CreateDirectory(Path.Combine(game.Server, "web/ip-api.com"));
		if (code != null) File.WriteAllText(Path.Combine(game.Server, "web/ip-api.com/json"), "{\"countryCode\":\"" + code + "\"}");
		return game;
	}

	/// <summary>
	/// Keeps only the lines that are exactly the top-level ConsentCanvas, or a PPButton or
	/// GDPRButton indented by two spaces, then trims them and joins them with commas in tree order.
	/// For example, the lines "  GDPRButton" then "ConsentCanvas" give "GDPRButton,ConsentCanvas",
	/// while a more deeply indented button is not matched.
	/// </summary>
	static string Buttons(string tree) { return string.Join(",", tree.Split('\n').Where(l => l == "  PPButton" || l == "  GDPRButton" || l == "ConsentCanvas").Select(l => l.Trim())); }

	[Fact]
	public void AnEuCountryAsksForConsentAndTheAnswerStartsTheAdsOnce()
	{
		using (var game = WithCountry("FR"))
		{
			var asked = game.Run("wait 1", "tree", "click ConsentCanvas OnNoClicked", "wait 1", "tree");
			var later = game.Run("wait 1", "tree");

			// The split is on the camera line that each printed tree holds, so trees[1] is the
			// tree before the No answer and trees[2] the one after it.
			var trees = asked.Split("Main Camera camera");
			Assert.Equal("GDPRButton,ConsentCanvas", Buttons(trees[1]));
			// The ads must start only after the consent canvas has been printed, that is, after
			// the question is shown.
			Assert.True(asked.IndexOf("ads: initialized") > asked.IndexOf("ConsentCanvas\n"));
			Assert.Equal("GDPRButton", Buttons(trees[2]));
			Assert.Contains("ads: initialized, consent False\nappodealinit false\nInit: False\nads: show bottom banner", asked);
			Assert.Equal(0, game.Prefs["result_gdpr"].GetInt32());
			// The second run on the same game must not ask for the country again, yet it still
			// starts the ads with the stored refusal.
			Assert.DoesNotContain("countryCode", later);
			Assert.Equal("GDPRButton", Buttons(later));
			Assert.Contains("ads: initialized, consent False", later);
		}
	}

	[Fact]
	public void GreeceAndTheUkAreAskedByTheirIsoCodes()
	{
		foreach (var code in new[] { "GR", "GB" })
			using (var game = WithCountry(code))
				Assert.Equal("GDPRButton,ConsentCanvas", Buttons(game.Run("wait 1", "tree")));
	}

	[Fact]
	public void AnotherCountryShowsThePolicyAndStartsTheAdsAndANetworkErrorAsks()
	{
		using (var game = WithCountry("US"))
		using (var offline = WithCountry(null))
		{
			var output = game.Run("wait 1", "tree");
			var later = game.Run("wait 1", "tree", "click PPButton OnPrivacyPolicyButtonClick");
			var failed = offline.Run("wait 1", "tree");

			Assert.Equal("PPButton", Buttons(output));
			// Outside the asked countries, consent is True and isNotNeedtoShowGPDR is saved as 1.
			Assert.Contains("ads: initialized, consent True\nappodealinit hasntkey", output);
			Assert.Equal(1, game.Prefs["isNotNeedtoShowGPDR"].GetInt32());
			Assert.Equal("PPButton", Buttons(later));
			Assert.Contains("open url: https://norronor.example/privacy/com.belmeto.coloring.adult.html", later);
			// With no answer file the lookup fails, so the game falls back to asking and leaves
			// the ads off.
			Assert.Equal("ConsentCanvas", Buttons(failed));
			Assert.Contains("Cannot resolve destination host", failed);
			Assert.DoesNotContain("ads: initialized", failed);
		}
	}

	[Fact]
	public void InterstitialsWaitTwoMinutesAndARewardedVideoAddsForty()
	{
		using (var game = CollectionMenuTests.Consented())
		{
			// After 100 s no interstitial may show; the second run waits 121 s, which is past two
			// minutes.
			var early = game.Run("wait 100", "click Content/0 OnButtonClick", "wait 1");
			var output = game.Run("wait 121", "click Content/0 OnButtonClick", "wait 1", "click ContentStorage/2 OnButtonClick", "click GUIManager OnRewardedVideoButtonClick",
				"key Escape", "wait 119", "click Content/0 OnButtonClick", "wait 1", "key Escape", "wait 40", "click Content/1 OnButtonClick", "wait 1");

			Assert.DoesNotContain("interstitial", early);
			// The click 119 s after the rewarded video must show nothing, and the click about 40 s
			// later must show an interstitial, so the expected gap after a rewarded video is the
			// forty extra seconds of the name.
			Assert.Equal(new[] { "ads: show interstitial", "ads: show rewarded video", "ads: show interstitial" },
				output.Split('\n').Where(l => l.StartsWith("ads: show i") || l.StartsWith("ads: show r")));
			Assert.Contains("answers: ContentView 1 {}\nads: show interstitial", output);
		}
	}

	[Fact]
	public void TheStoreAnswersUnpaidSoTheAdsStay()
	{
		using (var game = CollectionMenuTests.Consented())
		{
			var output = game.Run("wait 1", "click BotCanvas ShowPurchaseDialog", "tree", "click BuyButton OnNoADSButtonClick", "wait 1",
				"click GameController RestorePurchases", "click BotCanvas OnLaterPurchaseButtonClick", "tree");

			Assert.Contains("BotCanvas\n  BlockPanel\n  Purchase\n    BuyButton\n", output);
			Assert.Contains("store: purchase com.belmeto.coloring.adult.noads", output);
			Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", output);
			// The store answers unpaid and restore fails, so no hide may be logged and no pref for
			// the product may be saved.
			Assert.DoesNotContain("ads: hide", output);
			Assert.False(game.Prefs.ContainsKey("com.belmeto.coloring.adult.noads"));
			// The last tree after BannerTile must still list GameController, BotCanvas and
			// GeoCountry in that order.
			Assert.Contains("GameController\nBotCanvas\nGeoCountry\n", output.Substring(output.LastIndexOf("BannerTile")));
		}
	}

	[Fact]
	public void AnOwnedNoAdsProductHidesTheAdsOpensWhatWasLockedAndShrinksTheLayouts()
	{
		using (var game = CollectionMenuTests.Consented())
		{
			// SetOwned is static store state, so the finally block clears it and resets the engine
			// to keep it out of other tests.
			TestStore.SetOwned(MyPurchaser.kProductIDNonConsumable, true);
			try
			{
				// InProcess.Play runs in this process, so InProcess.Find can read the live objects
				// after it returns.
				var first = InProcess.Play(game.Data, "wait 1", "click BotCanvas ShowPurchaseDialog", "click BuyButton OnNoADSButtonClick", "wait 1", "click BuyButton OnNoADSButtonClick", "wait 1");
				Assert.Equal(-160f, InProcess.Find("Content").sizeDelta.y);
				Assert.Contains("ads: show bottom banner\nads: hide bottom banner\n", first);
				Assert.Equal(1, game.Prefs[MyPurchaser.kProductIDNonConsumable].GetInt32());

				// A new Play on the same data must keep the no-ads layout from the saved pref, and
				// no ad may show even after 121 s and a content click.
				var second = InProcess.Play(game.Data, "wait 121");
				Assert.Equal(-160f, InProcess.Find("Content").sizeDelta.y);
				// More continues the same session with further commands, and its output is
				// appended so the final check covers all of them.
				second += InProcess.More("click Content/0 OnButtonClick", "wait 1");
				Assert.Equal(0, InProcess.Find("ContentStorage").GetComponent<VerticalLayoutGroup>().padding.bottom);
				Assert.Equal(0, Enumerable.Range(0, 3).Count(i => InProcess.Find("ContentStorage/" + i + "/RewardedVideo").gameObject.activeSelf));
				second += InProcess.More("click ContentStorage/2 OnButtonClick", "wait 1",
					"click PalettesPanel ActivatePalleteList", "click ColoringTemplate OnShareButtonClick");
				Assert.Equal(-165f, InProcess.Find("BottomPanels").anchoredPosition.y);
				Assert.Equal(315f, InProcess.Find("ColoringTemplate").GetComponent<TouchController>().botPanelHeightPx);
				Assert.Equal(0, InProcess.Find("PaletteList").GetComponent<VerticalLayoutGroup>().padding.bottom);
				Assert.Equal(1f, InProcess.Find("PaletteList/4").GetComponent<CanvasGroup>().alpha);
				Assert.Equal(new[] { 1f, 1f, 1f }, Enumerable.Range(0, 3).Select(i => InProcess.Find("BackTexturesController/" + i).GetComponent<CanvasGroup>().alpha));
				Assert.DoesNotContain("ads: show", second);
			}
			finally
			{
				TestStore.SetOwned(MyPurchaser.kProductIDNonConsumable, false);
				Engine.Reset();
			}
		}
	}

	[Fact]
	public void HouseBannersRotateOpenTheirLinkAndGiveWayToTheAdBanner()
	{
		// A server folder that does not exist makes the web requests fail; consented supplies the
		// ad-banner case to compare with.
		using (var game = new Game { Server = Path.GetTempPath() + "none" })
		using (var consented = CollectionMenuTests.Consented())
		{
			var output = game.Run("wait 1", "click CustomBanners OnBannerClick", "wait 45", "click CustomBanners OnBannerClick", "click Content/2 OnBannerClick",
				"click Content/1 OnButtonClick", "wait 1", "click ContentStorage/5 OnAdsClick", "tree");
			var withAds = consented.Run("wait 11", "tree");

			// The 45 s wait must bring a second, different house-banner URL.
			var urls = output.Split('\n').Where(l => l.StartsWith("open url: https://example.com/house-banner-")).ToArray();
			Assert.Equal(2, urls.Distinct().Count());
			Assert.Contains("open url: https://play.google.com/store/apps/details?id=com.belmeto.polymania\nanswers: Custom PolyMania banner click {}", output);
			Assert.Contains("answers: Custom NativeBannerClicked {}", output);
			// After the last answer line, BannerButton must still be under CustomBanners; with
			// ads, the tree must end at CustomBanners with nothing under it.
			Assert.Contains("CustomBanners\n  BannerButton", output.Substring(output.LastIndexOf("answers:")));
			Assert.Contains("ads: hide bottom banner\nads: show bottom banner", withAds);
			Assert.EndsWith("CustomBanners\n", withAds);
		}
	}
}
