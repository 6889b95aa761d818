// The scenes, built the way the Unity scene files would: objects, names, child order and the
// field links that the scripts look up.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

/// <summary>
/// Builds each scene's hierarchy in code and keeps the toggle groups that the host's toggle command
/// reads.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Maps each scene name to its builder below.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("MainMenu", MainMenu);
		Engine.RegisterScene("LoadingScreen", LoadingScreen);
		Engine.RegisterScene("CollectionMenu", CollectionMenu);
		Engine.RegisterScene("ColoringWorkflow", ColoringWorkflow);
	}

	/// <summary>
	/// Parents with worldPositionStays false, so local values stay as created instead of being
	/// adjusted for the parent. Passing active false gives an object that starts hidden, as the
	/// panels and dialogs below do.
	/// </summary>
	static GameObject Go(string name, GameObject parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Runs the optional init on the new component before returning it, so field links can be set
	/// inline.
	/// </summary>
	static T Add<T>(GameObject go, Action<T> init = null) where T : Component
	{
		var c = go.AddComponent<T>();
		init?.Invoke(c);
		return c;
	}

	/// <summary>
	/// Hands the object to Engine.MakePrefab and returns it, so a template is built and registered
	/// in one expression; its children are added afterwards.
	/// </summary>
	static GameObject Prefab(GameObject go) { Engine.MakePrefab(go); return go; }

	/// <summary>The loaded scene's toggles: each one's ToggleGroup (no switch-off) and the value-change handler the scene wires to it.</summary>
	public static readonly Dictionary<Toggle, (Toggle[] group, Action changed)> Toggles = new Dictionary<Toggle, (Toggle[], Action)>();

	/// <summary>
	/// All members share one array, so Program.Toggle can reach every other member from any one of
	/// them. members is enumerated twice and must yield the same toggles each time, as the Select
	/// chains passed below do. Registering a toggle again replaces its group and handler.
	/// </summary>
	static void Group(IEnumerable<(Toggle toggle, Action changed)> members)
	{
		var group = members.Select(m => m.toggle).ToArray();
		foreach (var m in members) Toggles[m.toggle] = (group, m.changed);
	}

	/// <summary>
	/// At z -10 by default, so objects at z 0 lie in front of it.
	/// </summary>
	static Camera MainCamera(float z = -10f)
	{
		var camera = Add<Camera>(Go("Main Camera"));
		camera.transform.localPosition = new Vector3(0, 0, z);
		return camera;
	}

	/// <summary>
	/// The menu: a scroll of collections filled by CollectionsLoader from the Collection, EmptySlot
	/// and BannerTile templates, panels and dialogs that start hidden, and the game controller's
	/// components.
	/// </summary>
	static void MainMenu()
	{
		MainCamera();
		var canvas = Go("Canvas");
		// A screen-space canvas sits at the screen's centre.
		canvas.transform.localPosition = new Vector3(540, 960, 0);
		var scroll = Go("CollectionsScroll", canvas);
		Add<ScrollRect>(scroll);
		Add<TopOffset>(scroll);
		// Content sits under Viewport under the ScrollRect object, the layout that the tree
		// command's scroll check looks for.
		var content = Go("Content", Go("Viewport", scroll));
		var loader = Add<CollectionsLoader>(content);

		var newPanel = Go("NewCollectionsPanel", canvas, false);
		Go("NewCollectionsButton", newPanel);
		var newPanelScript = Add<NewCollectionsPanelScript>(newPanel, p => p.loader = loader);
		var infoPanel = Add<InfoPanelScript>(Go("InfoPanel", canvas));
		Go("NoInternetText", infoPanel.gameObject);
		var ppButton = Go("PPButton", canvas, false);
		Add<MainButtonsController>(ppButton);
		var gdprButton = Go("GDPRButton", canvas, false);
		Go("NoAdsButton", canvas);

		// Template for one collection tile; its Download, NoInternet and NewIcon children start
		// hidden.
		var collection = Prefab(Go("Collection"));
		Add<Image>(Go("Preview", collection));
		Add<Text>(Go("Name", collection));
		var download = Go("Download", collection, false);
		Add<Image>(Go("Back", download));
		Add<Image>(Go("Fill", download));
		Add<Image>(Go("NoInternet", collection, false));
		var newIcon = Go("NewIcon", collection, false);
		newIcon.transform.anchoredPosition = new Vector2(150, 150);
		var slot = Prefab(Go("EmptySlot"));
		slot.transform.sizeDelta = new Vector2(1000, 0);
		var bannerTile = Prefab(Go("BannerTile"));
		Add<Image>(bannerTile);
		Add<BannerAdsButton>(bannerTile);
		// The loader's links are set only after every object they point to exists.
		loader.newCollectionsPanelScript = newPanelScript;
		loader.noInternetPanelScript = infoPanel;
		loader.collectionPrefab = Add<CollectionController>(collection, c => c.NewIcon = newIcon);
		loader.emptySlotPrefab = slot.transform;
		loader.BannerAds = bannerTile.transform;

		// Every manager component sits on one GameController object, with the platform set to
		// GooglePlay.
		var gc = Go("GameController");
		Add<GameController>(gc);
		Add<CanvasController>(gc);
		Add<PathWays>(gc, p => p.platform = Platforms.GooglePlay);
		Add<AnalyticsController>(gc);
		Add<AdvertismentScript>(gc);
		Add<MyPurchaser>(gc);
		Add<LoaderManager>(gc);
		Add<ScrollerPositionRememberer>(content);

		var bot = Go("BotCanvas");
		var dialogs = Add<MenuDialogController>(bot);
		dialogs.BlockPanel = Go("BlockPanel", bot, false);
		dialogs.RateUsCanvas = Go("RateUs", bot, false);
		dialogs.QuitCanvas = Go("Quit", bot, false);
		dialogs.PurchaseCanvas = Go("Purchase", bot, false);
		Add<MainButtonsController>(Go("BuyButton", dialogs.PurchaseCanvas));

		// A hidden root object with a hidden BackButton; GeoCountry gets it along with both
		// buttons, while PP_GDPR gets only the buttons.
		var consent = Go("ConsentCanvas", null, false);
		Add<GDPR>(consent, g => g.BackButton = Go("BackButton", consent, false));
		Add<GeoCountry>(Go("GeoCountry"), g => { g.gpdrPanel = consent; g.PPButton = ppButton; g.GDPRButton = gdprButton; });
		Add<PP_GDPRScript>(Go("PP_GDPR"), p => { p.PP = ppButton; p.GDPR = gdprButton; });
		Add<ContentController>(Go("ContentController"));
		Add<NativeBackController>(Go("NativeBack"));

		var banners = Go("CustomBanners");
		var bannerButton = Add<Image>(Go("BannerButton", banners));
		Add<CustomBannersController>(banners, c =>
		{
			c.buttonImage = bannerButton;
			// Two banners, told apart by the sprite names banner0 and banner1.
			c.banners = new[]
			{
				new Banner { bannerSprite = new Sprite { name = "banner0" }, bannerURL = "https://example.com/house-banner-0" },
				new Banner { bannerSprite = new Sprite { name = "banner1" }, bannerURL = "https://example.com/house-banner-1" }
			};
		});
	}

	static void LoadingScreen()
	{
		MainCamera();
		Add<MyLoadingSceneManager>(Go("LoadingScreen"));
	}

	/// <summary>
	/// The collection screen: a name label, a vertical grid of thumbnails and ad tiles, and two
	/// hidden dialogs that GUIManager switches on and off.
	/// </summary>
	static void CollectionMenu()
	{
		MainCamera();
		var canvas = Go("Canvas");
		var name = Add<Text>(Go("CollectionName", canvas));
		Add<MainButtonsController>(Go("BackButton", canvas));
		var grid = Go("GridScroll", canvas);
		Add<ScrollRect>(grid);
		var storage = Go("ContentStorage", Go("Viewport", grid));
		// A bottom padding of 160 units leaves room below the last row.
		Add<VerticalLayoutGroup>(storage, l => l.padding.bottom = 160);

		var loadingDialog = Go("LoadingDialog", canvas, false);
		Add<MainButtonsController>(Go("ContinueButton", loadingDialog));
		Add<MainButtonsController>(Go("NewWorkButton", loadingDialog));
		Add<MainButtonsController>(Go("CloseButton", loadingDialog));
		var rewardedDialog = Go("RewardedVideoDialog", canvas, false);
		Go("WatchButton", rewardedDialog);

		var thumb = Prefab(Go("Thumbnail"));
		Add<Image>(Go("Frame", thumb));
		var picture = Go("Picture", thumb);
		Add<SVGRenderer>(picture);
		// The thumbnail's ColorsModifier starts disabled, unlike the one on ColoringTemplate.
		Add<ColorsModifier>(picture, m => m.enabled = false);
		Add<MeshFilter>(picture);
		Add<MeshRenderer>(picture, r => r.sharedMaterial = new Material("SquareMaterial"));
		// This ImageClickListener on the thumbnail template becomes ImagesContentManager's
		// imagePrefab; its hidden NewIcon and RewardedVideo children are made inside init.
		var listener = Add<ImageClickListener>(thumb, l =>
		{
			l.RectMaterial = new Material("RectMaterial");
			l.NewIcon = Go("NewIcon", thumb, false);
			l.RewardedVideo = Go("RewardedVideo", thumb, false);
		});
		var ads = Prefab(Go("AdsTile"));
		Add<Image>(ads);

		Add<GUIManager>(Go("GUIManager"), g => { g.LoadingDialog = loadingDialog; g.RewardedVideoDialog = rewardedDialog; });
		Add<ImagesContentManager>(Go("ImagesContentManager"), m =>
		{
			m.imagePrefab = listener;
			// AdsImage is added to the ads template while the manager is being set up, and that
			// component becomes adsPrefab.
			m.adsPrefab = Add<AdsImage>(ads);
			m.ContentStorage = storage.transform;
			m.CollectionName = name;
		});
		Add<ScrollerPositionRememberer>(storage);
		Add<NativeBackController>(Go("NativeBack"));
	}

	/// <summary>
	/// The coloring screen. Toggles is cleared first because only this scene fills it, and a reload
	/// would otherwise keep entries for the toggles of the previous load.
	/// </summary>
	static void ColoringWorkflow()
	{
		Toggles.Clear();
		var mainCamera = MainCamera();
		var virtualCamera = Add<Camera>(Go("VirtualCamera"));

		var radial = Prefab(Go("RadialFilling"));
		Add<MeshFilter>(radial);
		Add<MeshRenderer>(radial);
		// The pool's prefab is the RadialFilling component on the RadialFilling template, given
		// its forward and reverse materials.
		var pool = Add<ObjectPool>(Go("RadialPool"), p => p.prefab = Add<RadialFilling>(radial, r =>
		{
			r.radialMat = new Material("RadialMaterial");
			r.radialMatReverse = new Material("RadialReverseMaterial");
		}));

		var textureBackground = Go("TextureBackground", null, false);
		Add<MeshFilter>(textureBackground);
		Add<MeshRenderer>(textureBackground);
		var tb = Add<TextureBackground>(textureBackground, t => t.CustomMaterial = new Material("TextureMaterial"));

		var frame = Go("Frame", null, false);
		var frameRenderer = Add<SpriteRenderer>(frame, r => r.sortingOrder = 5);
		// Each caption object is named after its text key and gets the frame's SpriteRenderer.
		foreach (var key in new[] { "share_caption_top", "share_caption_bottom" })
		{
			var caption = Go(key, frame);
			Add<TextMesh>(caption);
			Add<MeshRenderer>(caption);
			Add<ShareTextController>(caption, s => { s.renderer = frameRenderer; s.textKey = key; });
		}

		var template = Go("ColoringTemplate");
		Add<SpriteRenderer>(Go("BackSprite", template));
		// One object carries the coloring components: SVG rendering, colour changes, the mesh,
		// touch input bound to the main camera, and sharing.
		var colorus = Add<ColorusController>(template);
		Add<SVGRenderer>(template);
		Add<ColorsModifier>(template);
		Add<MeshFilter>(template);
		Add<MeshRenderer>(template);
		Add<TouchController>(template, t => t.Camera = mainCamera);
		var sc = Add<ShareController>(template);

		var canvas = Go("Canvas");
		var bottom = Go("BottomPanels", canvas);
		Add<BottomPanelsPlacementController>(bottom);
		var work = Go("WorkPanel", bottom);
		Go("BackButton", work);
		Go("UndoButton", work);
		Go("RedoButton", work);
		Go("ShareButton", work);
		var pipet = Go("Pipet", work);
		Add<Image>(Go("CheckMark", pipet));
		Add<Image>(Go("ColorImage", pipet));
		Add<Image>(Go("Background", pipet));
		var pipetToggle = Add<Toggle>(pipet);
		var pc = Add<PipetController>(pipet);
		var cells = Go("PaletteCells", work);
		Add<CanvasGroup>(cells);
		var cellToggles = new Toggle[6];
		for (int i = 0; i < 6; i++)
		{
			var cell = Go("Cell" + i, cells);
			// init runs inside Add, so the lambda sees this pass's value of i, and only Cell0
			// starts on.
			cellToggles[i] = Add<Toggle>(cell, t => t.isOn = i == 0);
			Add<PalettesPanelController>(cell);
			Add<Image>(Go("Color", cell));
		}

		var palettes = Go("Palettes", bottom);
		var cpc = Add<ColorsPalleteController>(palettes);
		// The six cells and the pipet form one group. Choosing the pipet first turns off the cell
		// that is on and calls cpc.OnPalleteCellClick for it, then calls
		// pc.OnPipetToggleValueChange.
		Group(cellToggles.Select(t => (t, (Action)cpc.OnPalleteCellClick)).Append((pipetToggle, pc.OnPipetToggleValueChange)));
		cpc.PalletePanel = cells.transform;
		cpc.prevPalleteName = Add<Text>(Go("PrevName", palettes));
		cpc.currentPalletName = Add<Text>(Go("CurrentName", palettes));
		cpc.nextPalleteName = Add<Text>(Go("NextName", palettes));
		cpc.BottomLockerImage = Add<CanvasGroup>(Go("BottomLocker", palettes));

		var list = Go("PalettesPanel", canvas, false);
		Add<PalleteListUIScript>(list, l => l.cpc = cpc);
		var listScroll = Go("Scroll", list);
		Add<ScrollRect>(listScroll);
		var listContent = Go("PaletteList", Go("Viewport", listScroll));
		Add<VerticalLayoutGroup>(listContent, l => l.padding.bottom = 160);
		Add<SimpleScrollPositionRememberer>(listContent);
		for (int i = 0; i < 5; i++)
		{
			var item = Go("Palette" + i, listContent);
			Add<PalleteListClickListener>(item);
			// Palette i is dimmed to 0.5 and its Lock shown at alpha 1 when i is a nonzero
			// multiple of 4; of these five palettes, that is only Palette4.
			Add<CanvasGroup>(item, g => g.alpha = i % 4 == 0 && i > 0 ? 0.5f : 1f);
			Add<Text>(Go("Name", item));
			var holder = Go("Colors", item);
			for (int j = 0; j < 6; j++) Add<Image>(Go("Color" + j, holder));
			Add<CanvasGroup>(Go("Lock", item), g => g.alpha = i % 4 == 0 && i > 0 ? 1f : 0f);
		}
		cpc.PalletesScrollContent = listContent.transform;

		var share = Go("SharePanel", canvas, false);
		var topText = Go("TopText", share);
		topText.transform.anchoredPosition = new Vector2(-35f, -11f);
		var shareOK = Go("ShareOK", share, false);
		Go("ShareBackButton", share);
		var backTextures = Go("BackTexturesController", share);
		var groups = new CanvasGroup[3];
		var unlockButtons = new Button[3];
		var textures = new BackTexture[3];
		var textureToggles = new (Toggle, Action)[3];
		// Slot 0 is fully visible and has no active unlock button; slots 1 and 2 are dimmed to 0.5
		// and their UnlockButton is active. The textures are 64×64, named paper0 to paper2, with
		// tileCoef 1, 2 and 3.
		for (int i = 0; i < 3; i++)
		{
			var slot = Go(i.ToString(), backTextures);
			groups[i] = Add<CanvasGroup>(slot, g => g.alpha = i == 0 ? 1f : 0.5f);
			var toggle = Go("Toggle", slot);
			Go("Back", toggle);
			// Each Toggle is paired with its TexturesToggleController's handler; these three form
			// a group of their own, separate from the palette group.
			textureToggles[i] = (Add<Toggle>(toggle), Add<TexturesToggleController>(toggle, t => t.sc = sc).OnTextureToggleValueChange);
			unlockButtons[i] = Add<Button>(Go("UnlockButton", slot, i > 0));
			textures[i] = new BackTexture { tex = new Texture2D(64, 64) { name = "paper" + i }, tileCoef = 1f + i };
		}
		Add<BackTexturesController>(backTextures, b => { b.TextureToggles = groups; b.UnlockButtons = unlockButtons; });
		Group(textureToggles);

		// The links into the coloring template and the share controller are set last, once the
		// cameras, pool, pipet, panels and textures exist.
		colorus.TextureMaterial = new Material("ColoringMaterial");
		colorus.virtualCamera = virtualCamera;
		colorus.pc = pc;
		colorus.radialPool = pool;
		colorus.tb = tb;
		sc.FrameGO = frame;
		sc.mainCamera = mainCamera;
		sc.virtualCamera = virtualCamera;
		sc.SharePanel = share;
		sc.WorkPanel = work;
		sc.TopText = topText.transform;
		sc.ShareOK = shareOK;
		sc.textures = textures;
		sc.textureBack = tb;
		Add<NativeBackController>(Go("NativeBack"));
	}
}
