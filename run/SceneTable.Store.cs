using System;
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>The "Prefab" of each Group_Buildings item (under Buildings/) and each Group_Decorations item.</summary>
	static readonly string[] BuildingPrefabs = { "DuckCallFactory", "FishingHole", "BaitShop", "DuckBlind" };
	static readonly string[] DecorationPrefabs = { "WoodenBench", "OakTree", "FlagPole", "WelcomeSign" };

	/// <summary>What the store places: a building carries ConcessionScript (and ddBuilding, which brings out its character), a decoration DecorationScript.</summary>
	static void RegisterPlaceables()
	{
		foreach (string prefab in BuildingPrefabs)
			Player.RegisterPrefab(ToolHelper.dirBuildings + prefab, () => Building(prefab));
		foreach (string prefab in DecorationPrefabs)
			Player.RegisterPrefab(ToolHelper.dirDecorations + prefab, () => Placeable(prefab, typeof(DecorationScript)));
		// A path tile, laid by the path editor.
		Player.RegisterPrefab(ToolHelper.dirDecorations + "path", () => Touchable(Root("path", typeof(PathNode))));
		// A land plot (Group_ExpansionData "Prefab") shows its price tag in edit mode.
		Player.RegisterPrefab(ToolHelper.dirExpansions + "ExpansionPlot", () =>
		{
			GameObject plot = Root("ExpansionPlot", typeof(ExpansionScript), typeof(BoxCollider));
			GameObject priceTag = Root("ExpandableAreaFx");
			Child(priceTag, "Template", typeof(LandExpansionInfo));
			plot.GetComponent<ExpansionScript>().ExpandableAreaFx = priceTag;
			return plot;
		});
	}

	/// <summary>A placed object that is tapped and moved in edit mode; its art is a blank placeholder.</summary>
	static GameObject Placeable(string name, params Type[] components)
	{
		GameObject obj = Touchable(Root(name, components));
		obj.AddComponent<EditModeScript>();
		return obj;
	}

	/// <summary>A world object that a finger picks and drags: its collider answers the ClickControllerScript's rays.</summary>
	static GameObject Touchable(GameObject obj)
	{
		obj.AddComponent<ClickControllerScript>().collide = obj.AddComponent<BoxCollider>();
		return obj;
	}

	/// <summary>A building: its indicators (under construction, ready to collect, mini game ready) and its character's home.</summary>
	static GameObject Building(string name)
	{
		GameObject obj = Placeable(name, typeof(ConcessionScript), typeof(ddBuilding));
		GameObject indicators = obj.GetComponent<ConcessionScript>().indicatorRoot = Child(obj, "indicatorRoot");
		foreach (string indicator in new[] { "construction", "collect", "ready" }) Child(indicators, indicator, typeof(UISprite));
		obj.GetComponent<ddBuilding>().characterHomePivot = Child(obj, "characterHomePivot").transform;
		return obj;
	}

	/// <summary>The park's normal-mode buttons (uiNormalMode) and the edit bar (uiEditMode).</summary>
	static void ParkButtons(ParkSceneScript park, StoreMenuScript store)
	{
		GameObject uiNormalMode = park.NormalModeButtons = Child(park, "uiNormalMode", typeof(UIPanel));
		park.btn_Store = MessageButton(Child(uiNormalMode, "Anchor Bottom Right"), "Store Button", store, "OpenMenu", typeof(GpcBtn)).GetComponent<GpcBtn>();
		GameObject anchorTopRight = Child(uiNormalMode, "Anchor Top Right");
		park.btn_OfferWall = MessageButton(anchorTopRight, "Offerwall Button", store, "ShowOfferWall", typeof(GpcBtn)).GetComponent<GpcBtn>();
		park.btn_Video = MessageButton(anchorTopRight, "Video Reward Button", store, "ShowVideoAd", typeof(GpcBtn)).GetComponent<GpcBtn>();

		GameObject uiEditMode = park.EditModeButtons = Child(park, "uiEditMode", typeof(UIPanel));
		Child(uiEditMode, "Normal");
		Child(uiEditMode, "Purchase");
		park.btnEdit_Confirm = MessageButton(uiEditMode, "btnEdit_Confirm", park, "ConfirmEditButton", typeof(GpcBtn)).GetComponent<GpcBtn>();
		park.btnEdit_Cancel = MessageButton(uiEditMode, "btnEdit_Cancel", park, "CancelEditButton", typeof(GpcBtn)).GetComponent<GpcBtn>();
		uiEditMode.SetActive(false);
	}

	/// <summary>Timed notices, and the window that says a price can't be paid.</summary>
	static void NoticeMenu()
	{
		GameObject root = Menu(typeof(NoticeMenuScript));
		var notice = root.transform.parent.GetComponent<NoticeMenuScript>();
		notice.messageText = Child(root, "Message", typeof(UILabel)).GetComponent<UILabel>();
		notice.purchaseFailWindow = Child(notice, "PurchaseFailWindow");
		notice.currencyPopupText = Child(notice.purchaseFailWindow, "Text", typeof(UILabel)).GetComponent<UILabel>();
		MessageButton(notice.purchaseFailWindow, "CloseButton", notice, "ClosePurchaseFailWindow");
	}

	/// <summary>The store: category tabs, the item row and its template, the info panel and the ad offers.</summary>
	static GameObject StoreMenu()
	{
		GameObject root = Menu(typeof(StoreMenuScript));
		var store = root.transform.parent.GetComponent<StoreMenuScript>();
		store.ScrollParent = ScrollList(root, out store.ItemTemplate);
		store.CategoryText = Child(root, "CategoryText", typeof(UILabel)).GetComponent<UILabel>();
		store.NotificationText = Child(root, "NotificationText", typeof(UILabel)).GetComponent<UILabel>();
		MessageButton(root, "CloseButton", store, "CloseButton");

		GameObject scaleFix = Child(root, "ScaleFix");
		GameObject tabs = Child(scaleFix, "CategoreyButtons");
		Set(store, "categoryButtonsNormal", tabs);
		// An event's store shows the event's icon in place of the tabs.
		GameObject eventTabs = Child(scaleFix, "CategoreyButtonsEvent");
		Child(eventTabs, "Icon", typeof(UITexture));
		Set(store, "categoryButtonsEvent", eventTabs);
		var tabData = new[] {
			(StoreMenuScript.StoreCategories.charBuildings, "ButtonCharBuildings", "CharBuildingsButton"),
			(StoreMenuScript.StoreCategories.buildings, "ButtonBuildings", "BuildingsButton"),
			(StoreMenuScript.StoreCategories.decorations, "ButtonDecorations", "DecorationsButton"),
			(StoreMenuScript.StoreCategories.currency, "ButtonCurrency", "CurrencyButton") };
		store.storeTabData = new StoreMenuScript.StoreTabData[tabData.Length];
		for (int i = 0; i < tabData.Length; i++)
		{
			GameObject tab = MessageButton(tabs, tabData[i].Item2, store, tabData[i].Item3, typeof(GpcBtn));
			Child(tab, "SelectionIndicator");
			Child(tab, "NewItemIndicator_" + tabData[i].Item1);
			store.storeTabData[i] = new StoreMenuScript.StoreTabData { category = tabData[i].Item1, tabObject = tab };
		}

		StoreItemTemplate(store.ItemTemplate);

		store.OfferWall = Child(root, "OfferWall");
		MessageButton(store.OfferWall, "OfferWallButton", store, "ShowOfferWall");
		store.VideoAd = Child(root, "VideoAd");
		MessageButton(store.VideoAd, "VideoAdButton", store, "ShowVideoAd", typeof(UISprite));

		GameObject info = Child(root, "BuildingInfo");
		CodeButton(info, "Dimmer");
		CodeButton(info, "CloseInfoButton");
		foreach (string label in new[] { "Title", "LevelUnlocked", "LabelChanceNone" }) Child(info, label, typeof(UILabel));
		GameObject resources = Child(info, "Resources");
		foreach (string label in new[] { "SoftCurrency", "Xp", "CollectionFrequency" }) Child(resources, label, typeof(UILabel));
		GameObject chance = Child(Child(info, "Chances", typeof(UIGrid)), "ChanceItemTemplate");
		Child(chance, "Icon", typeof(UITexture));
		Child(chance, "RarityCircle", typeof(UISprite));
		Child(chance, "Rarity", typeof(UILabel));
		Child(info, "ArrowLeft");
		Child(info, "ArrowRight");
		return root;
	}

	/// <summary>One store item, as StoreMenuScript.SetupItems and StoreItemScript.Setup fill it.</summary>
	static void StoreItemTemplate(GameObject item)
	{
		item.AddComponent<BoxCollider>();
		item.AddComponent<GpcBtn>();
		var tile = item.AddComponent<StoreItemScript>();
		tile.NameText = Child(item, "NameText", typeof(UILabel)).GetComponent<UILabel>();
		tile.Icon = Child(item, "Icon", typeof(UITexture)).transform;
		tile.CostIcon = Child(item, "CostIcon", typeof(UITexture)).transform;
		tile.CostText = Child(item, "CostText", typeof(UILabel)).GetComponent<UILabel>();
		foreach (string part in new[] { "Sticker-Animated", "Sales Icons", "Sticker-Event", "HasCost", "uiLocked", "uiUnLocked", "CharacterNameBg", "Button Parent", "StarterPackInfo" })
			Child(item, part);
		foreach (string label in new[] { "Build Limit", "LockText", "IapPriceText" }) Child(item, label, typeof(UILabel));
		Child(item, "BuyLabel", typeof(UILabel)).GetComponent<UILabel>().text = "Buy";
		Child(Child(item, "Free"), "FreeText", typeof(UILabel));
		CodeButton(item, "InfoButton");
		GameObject concession = Child(item, "ConcessionInfoParent");
		Child(concession, "CharacterIconBack");
		Child(concession, "CharacterIcon", typeof(UITexture));
		tile.CharacterName = Child(concession, "CharacterName", typeof(UILabel)).GetComponent<UILabel>();
		GameObject currency = Child(item, "CurrencyInfoParent");
		Child(currency, "Amount Given", typeof(UILabel));
		Child(currency, "CurrencyGivenIcon", typeof(UISprite));
	}

	/// <summary>BUgMenu: a building under construction, its time left, speed-up and complete-now.</summary>
	static GameObject BuildingUpgradingMenu()
	{
		GameObject root = Menu(typeof(BuildingUpgradingMenuScript));
		Child(root, "TitleText", typeof(UILabel));
		TimerWithSpeedUps(root);
		MessageButton(root, "CloseButton", root.transform.parent, "CloseButton");
		return root;
	}

	/// <summary>A running timer's time left (Timerbar), its speed-up and its complete-now buttons.</summary>
	static void TimerWithSpeedUps(GameObject parent)
	{
		var timer = Child(parent, "Timerbar", typeof(TimerBarScript)).GetComponent<TimerBarScript>();
		timer.time = Child(timer, "Time", typeof(UILabel)).GetComponent<UILabel>();
		CodeButton(parent, "ButtonSpeedUp");
		PriceButton(parent, "ButtonCompleteNow");
	}

	/// <summary>A button that shows a price: its Cost and CurrencyIcon.</summary>
	static void PriceButton(GameObject parent, string name)
	{
		GameObject button = CodeButton(parent, name).gameObject;
		Child(button, "Cost", typeof(UILabel));
		Child(button, "CurrencyIcon", typeof(UITexture));
	}

	/// <summary>A built building's menu: its name and the time until its next collection.</summary>
	static GameObject ConcessionMenu()
	{
		GameObject root = Menu(typeof(ConcessionMenuScript));
		var menu = root.transform.parent.GetComponent<ConcessionMenuScript>();
		menu.titleLabel = Child(root, "TitleText", typeof(UILabel)).GetComponent<UILabel>();
		menu.collectTimeLabel = Child(root, "CollectTime", typeof(UILabel)).GetComponent<UILabel>();
		MessageButton(root, "CloseButton", menu, "CloseButton");
		return root;
	}

	/// <summary>The speed-ups of Group_TimerSpeedUps, one row each: use one owned, or buy one.</summary>
	static GameObject TimerSpeedUpMenu()
	{
		GameObject root = Menu(typeof(TimerSpeedUpMenu));
		GameObject item = Child(Child(Child(root, "ScrollParent", typeof(UIPanel), typeof(UIDraggablePanel)), "Grid", typeof(UIGrid)), "ItemTemplate");
		foreach (string label in new[] { "Name", "Quantity" }) Child(item, label, typeof(UILabel));
		Child(item, "Icon", typeof(UITexture));
		CodeButton(item, "UseSpeedUp");
		PriceButton(item, "BuySpeedUp");
		MessageButton(root, "CloseButton", root.transform.parent, "CloseButton");
		return root;
	}

	/// <summary>The purchase confirmation: what it costs, yes and close.</summary>
	static GameObject PurchaseConfirmMenu()
	{
		GameObject root = Menu(typeof(PurchaseConfirmMenu));
		Component menu = root.transform.parent;
		foreach (string label in new[] { "Desc", "Cost" }) Child(root, label, typeof(UILabel));
		Child(root, "CurrencyIcon", typeof(UITexture));
		Child(root, "Sales Icons");
		MessageButton(root, "ConfirmPurchase", menu, "PurchaseConfirmed", typeof(GpcBtn));
		MessageButton(root, "CloseButton", menu, "CloseButton");
		return root;
	}
}
