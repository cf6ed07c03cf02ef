using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class ParkSceneScript : MonoBehaviour
{
	public enum ParkSceneStates { Normal, Edit, EditPaths, Visit, Camera, CharacterCloseUp }

	/// <summary>The roots of the park's UI (uiCommon, uiNormalMode, uiEditMode, TopBar, Popup ...).</summary>
	public GameObject[] allUi;

	/// <summary>The characters who live in the park from the start, with no building of their own, and where they come in.</summary>
	public string[] residentCharacterIDs;
	public Vector3 residentCharacterSpawnPoint;

	/// <summary>The edit object was just bought (or taken out of storage) and is not placed yet.</summary>
	bool editingNewPurchase;
	/// <summary>CrossfadeMusic has faded the park music out.</summary>
	bool musicCrossfadedOut;

	/// <summary>
	/// Finishes the park's set-up once the scene's objects are awake: the camera, the edit bar's two modes, the top bar's
	/// values, the main menu scene and the data caches. A frame later the park counts as loaded and the loading
	/// screen that Awake held up is hidden.
	/// </summary>
	void Start()
	{
		mainCam = Camera.main;
		// The controller pans, zooms and aims its touches through the park's camera.
		mainControl.CameraToDrag = mainCam;
		uiEditModeNormal = EditModeButtons.FindRecursive("Normal");
		uiEditModePurchase = EditModeButtons.FindRecursive("Purchase");

		int level = mainControl.PlayerLevel;
		UpdateLevel(level, level);
		UpdateXP(mainControl.PlayerXP, level < mainControl.ExpTable.Count - 1 ? mainControl.ExpTable[level] : 0f);
		UpdateSoftCurrency(mainControl.PlayerSoftCurrency);
		UpdateHardCurrency(mainControl.PlayerHardCurrency);

		// The quests count what happens in this park from now on; running events and the event characters
		// bought come back into it.
		QuestManager.RefreshQuests(false);
		EventManager.m.ParkSceneLoaded();
		foreach (string id in residentCharacterIDs)
		{
			if (!ddCharacters.Exists(c => c.data.ID == id))
				ddCharacter.SpawnCharacter(id, residentCharacterSpawnPoint, Quaternion.identity);
		}
		StartCoroutine(PrecacheMainMenu());
		StartCoroutine(PrecacheToolData());
		StartCoroutine(HackAutoCompleteQuests());
		StartCoroutine(FinishLoading());
	}

	/// <summary>The park counts as loaded from its second frame, once what its objects destroyed as they woke is gone.</summary>
	IEnumerator FinishLoading()
	{
		yield return null;
		loadedPark = true;
		LoadingScreenScript.HideLoadingScreen();
	}

	#region Edit mode
	/// <summary>The park's edit button: edit mode.</summary>
	public void EditButton()
	{
		SetState(ParkSceneStates.Edit);
	}

	/// <summary>The edit bar's paths button: the path editor.</summary>
	public void EditPathsButton()
	{
		SetState(ParkSceneStates.EditPaths);
	}

	/// <summary>
	/// Makes obj the object being edited; null ends the current edit. While in edit mode an object takes
	/// the selection only when the player touches it, and not while a bought object waits to be placed;
	/// the object just bought is handed over directly. The previous object stays where it was moved if
	/// it fits there, otherwise it goes back. The edited object's cells are free until it is placed.
	/// </summary>
	public void SelectEditObject(GameObject obj)
	{
		if (obj == CurrentEditObject)
			return;

		Decoration dec = null;
		bool bought = false;
		if (obj != null)
		{
			dec = LayoutScript.Ref.getDecoration(obj);
			if (dec == null)
				return;

			bought = LayoutScript.Ref.lastDecorationPurchased == dec;
			if (bought)
			{
				LayoutScript.Ref.lastDecorationPurchased = null;
			}
			else
			{
				ClickControllerScript ccs = obj.GetComponent<ClickControllerScript>();
				if (editingNewPurchase || ccs == null || (ccs.state != ClickControllerScript.ClickStates.Clicked && ccs.state != ClickControllerScript.ClickStates.Dragging))
					return;
			}
		}

		if (CurrentEditObject && currentEditDecoration != null)
			LeaveEditObject();

		CurrentEditObject = obj;
		currentEditDecoration = dec;
		editingNewPurchase = bought;
		if (dec != null)
		{
			preEditObjPos = obj.transform.localPosition;
			LayoutScript.Ref.setCollisions(dec, false);
			dec.hackFixDoNotUnsetCollisionsOnDestroy = true;
		}

		if (parkState == ParkSceneStates.Edit)
			ResetEditModeMenu();
	}

	/// <summary>
	/// Enters edit mode with the object just bought selected, showing the place and cancel buttons.
	/// </summary>
	public void EditModeNewPurchase()
	{
		editingNewPurchase = true;
		if (parkState != ParkSceneStates.Edit)
			SetState(ParkSceneStates.Edit);
		ResetEditModeMenu();
		if (CurrentEditObject)
			mainControl.camLookHere(CurrentEditObject.transform.position, true);
	}

	/// <summary>
	/// Shows the edit bar for what is selected now: the purchase buttons while a bought object waits,
	/// otherwise the normal ones, disabled when nothing is selected.
	/// </summary>
	public void ResetEditModeMenu()
	{
		// The object may have been sold or stored meanwhile.
		if (!CurrentEditObject || (currentEditDecoration != null && !mainControl.decorations.Contains(currentEditDecoration)))
		{
			CurrentEditObject = null;
			currentEditDecoration = null;
			editingNewPurchase = false;
		}

		uiEditModeNormal.SetActive(!editingNewPurchase);
		uiEditModePurchase.SetActive(editingNewPurchase);

		bool selected = CurrentEditObject != null;
		Color color = selected ? Color.white : GameUtil.ColorDisabled;
		GPC_Class_Extenders.SetColorUIRecursive(btnEdit_Rotate, color, true);
		GPC_Class_Extenders.SetColorUIRecursive(btnEdit_Sell, color, true);
		GPC_Class_Extenders.SetColorUIRecursive(btnEdit_Storage, color, true);
		GPC_Class_Extenders.SetColorUIRecursive(btnEdit_Cancel, OverrideCancelButtonColor != null ? OverrideCancelButtonColor() : color, true);
		btnEdit_Sell.clickable = selected;
		btnEdit_Storage.clickable = selected;
	}

	/// <summary>
	/// Places the edited object where it is, if it fits. A bought object is paid for here (nothing to
	/// pay when it comes back from storage), then edit mode ends.
	/// </summary>
	public void ConfirmEditButton()
	{
		if (currentEditDecoration == null)
			return;

		LayoutScript.Ref.checkObjectMove(CurrentEditObject);
		if (!LayoutScript.Ref.CanPlace(currentEditDecoration))
		{
			NoticeMenu.SetMessage("There's no room to place this", 3);
			return;
		}

		bool bought = editingNewPurchase;
		if (bought && !PayForPurchase(currentEditDecoration))
		{
			NoticeMenu.SetMessage(PurchasePriceType, 3, PurchasePriceEventCurrencyID);
			RevertEditObject();
			SetState(ParkSceneStates.Normal);
			return;
		}

		PlaceEditObject();
		if (bought)
			SetState(ParkSceneStates.Normal);
		else
			ResetEditModeMenu();
	}

	/// <summary>
	/// Undoes the edit of the selected object: a bought one is taken away again (and edit mode ends),
	/// a moved one goes back to where it was.
	/// </summary>
	public void CancelEditButton()
	{
		if (currentEditDecoration == null)
			return;

		bool bought = editingNewPurchase;
		RevertEditObject();
		if (bought)
			SetState(ParkSceneStates.Normal);
		else
			ResetEditModeMenu();
	}

	/// <summary>
	/// Leaves edit mode (the edit bar's done button and the back key): a moved object stays if it fits,
	/// anything else, and an object bought but not placed, is undone.
	/// </summary>
	public void CancelAndConfirmEditButton()
	{
		if (currentEditDecoration != null)
			LeaveEditObject();
		SetState(ParkSceneStates.Normal);
	}

	/// <summary>
	/// Charges the price the store set, or takes the item out of storage, and counts it in the
	/// inventory; a building is counted when its construction is done, which starts now. False when
	/// the player can no longer pay.
	/// </summary>
	bool PayForPurchase(Decoration dec)
	{
		int price = PurchasePrice;
		PurchasePrice = 0;
		if (price == 0 && Inventory.GetItemRedeemableQuantity(dec.toolId) > 0)
		{
			Inventory.IncrementItemRedeemableQuantity(dec.toolId, -1);
			Inventory.IncrementItemQuantity(dec.toolId, 1);
			return true;
		}

		if (price > 0)
		{
			bool paid = PurchasePriceType == MainControlScript.CurrencyTypes.EventCurrency
				? mainControl.AdjustCurrency(-price, PurchasePriceEventCurrencyID)
				: mainControl.AdjustCurrency(-price, PurchasePriceType);
			if (!paid)
				return false;
		}

		ConcessionScript building = dec.sceneObject.GetComponent<ConcessionScript>();
		if (building)
		{
			building.concessionData.constructionFinishTime = new DateTimeWrapper(InternetChecker.dateTimeNow.AddMinutes(dec.data["Minutes to Complete"].Float()));
			SFX.PlayOneShot(sfxStartConstruction);
		}
		else
		{
			Inventory.IncrementItemQuantity(dec.toolId, 1);
		}
		return true;
	}

	/// <summary>
	/// Keeps a moved object where it is if it fits there, else undoes its edit (a bought one is taken
	/// away).
	/// </summary>
	void LeaveEditObject()
	{
		LayoutScript.Ref.checkObjectMove(CurrentEditObject);
		if (!editingNewPurchase && LayoutScript.Ref.CanPlace(currentEditDecoration))
			PlaceEditObject();
		else
			RevertEditObject();
	}

	/// <summary>
	/// Leaves the edited object where it is now: claims its cells, saves, and tells the listeners.
	/// </summary>
	void PlaceEditObject()
	{
		GameObject obj = CurrentEditObject;
		Decoration dec = currentEditDecoration;
		LayoutScript.Ref.setCollisions(dec, true);
		dec.hackFixDoNotUnsetCollisionsOnDestroy = false;
		editingNewPurchase = false;
		MainControlScript.Save();
		// Listeners still see the placed object as the edited one.
		if (OnEditConfirmed != null)
			OnEditConfirmed(obj);
		CurrentEditObject = null;
		currentEditDecoration = null;
	}

	/// <summary>
	/// Takes away an object bought but not placed, or puts a moved one back.
	/// </summary>
	void RevertEditObject()
	{
		Decoration dec = currentEditDecoration;
		if (editingNewPurchase)
		{
			PurchasePrice = 0;
			LayoutScript.Ref.destroyObject(CurrentEditObject);
		}
		else
		{
			CurrentEditObject.transform.localPosition = preEditObjPos;
			dec.posX = preEditObjPos.x;
			dec.posY = preEditObjPos.z;
			LayoutScript.Ref.setCollisions(dec, true);
			dec.hackFixDoNotUnsetCollisionsOnDestroy = false;
		}
		CurrentEditObject = null;
		currentEditDecoration = null;
		editingNewPurchase = false;
	}

	/// <summary>
	/// Tints the grid guide of a decoration red while it can't be placed where it is (offset moves the
	/// test point); canPlaceDecoration, if given, decides instead of the layout. Returns true when red.
	/// </summary>
	public bool UpdateCheckRedHighlight(Decoration dec, Vector2 offset, bool forceRedHighlightIfInvalid, Func<Vector3, bool> canPlaceDecoration)
	{
		if (dec == null || !dec.sceneObject)
			return false;

		Vector3 pos = dec.sceneObject.transform.position + new Vector3(offset.x, 0f, offset.y);
		if (forceRedHighlightIfInvalid || dummyDecorationToCheckForRedHighlight == null || dummyDecorationToCheckForRedHighlight.toolId != dec.toolId || pos != lastUpdateRedHighlightPos)
		{
			lastUpdateRedHighlightPos = pos;
			if (canPlaceDecoration != null)
			{
				lastUpdateRedHighlightResult = !canPlaceDecoration(pos);
			}
			else
			{
				Vector3 local = pos - LayoutScript.Ref.ParentOfAllPlaceableObjects.transform.position;
				dummyDecorationToCheckForRedHighlight = new Decoration { toolId = dec.toolId, rot = dec.rot, posX = local.x, posY = local.z };
				lastUpdateRedHighlightResult = !LayoutScript.Ref.CanPlace(dummyDecorationToCheckForRedHighlight);
			}
		}

		LayoutScript.TintGridGuide(dec.sceneObject, lastUpdateRedHighlightResult ? Color.red : Color.white, -1);
		return lastUpdateRedHighlightResult;
	}

	/// <summary>
	/// Pulses the grid guide of the object being edited.
	/// </summary>
	public void UpdateFlashyEditObject(GameObject obj)
	{
		LayoutScript.TintGridGuide(obj, Color.Lerp(Color.white, Color.green, Mathf.PingPong(Time.time * 2f, 1f)), -1);
	}

	/// <summary>
	/// Puts a fence piece on every side of an uncleared land plot that borders open land.
	/// </summary>
	public void SetupFence()
	{
		if (fences)
			Destroy(fences);
		fences = new GameObject("Fences");
		fences.transform.parent = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
		fences.transform.localPosition = Vector3.zero;

		List<Decoration> plots = LayoutScript.Ref.GetDecorationsOfType(DecorationInfo.DecorationType.Expansion, false);
		List<Decoration> found = new List<Decoration>();
		foreach (Decoration plot in plots)
		{
			float w = plot.toolData.width;
			float h = plot.toolData.height;
			foreach (Vector2 side in new Vector2[] { new Vector2(w, 0f), new Vector2(-w, 0f), new Vector2(0f, h), new Vector2(0f, -h) })
			{
				found.Clear();
				if (LayoutScript.Ref.getDecorationsAtPos(plot.posX + side.x, plot.posY + side.y, plots, found) && found.Count == 0)
				{
					GameObject fence = Res.Load("Fence", ToolHelper.dirDecorations);
					fence.transform.parent = fences.transform;
					fence.transform.localPosition = new Vector3(plot.posX + side.x / 2f, 0f, plot.posY + side.y / 2f);
					fence.transform.localEulerAngles = new Vector3(0f, side.x != 0f ? 90f : 0f, 0f);
					fence.transform.localScale = new Vector3(side.x != 0f ? h : w, 1f, 1f);
				}
			}
		}
	}
	#endregion

	#region Tasks
	/// <summary>
	/// Collects a finished task: pays its "XP Reward", "Soft Currency Reward" (the "Event Currency
	/// Reward" instead while its event currency is active) and "Hard Currency Reward", and the row of
	/// its Group_Rewards_ group that drops, if one does; frees the character and shows the rewards
	/// flying to the top bar.
	/// </summary>
	public void OnTaskCollected(TaskData task)
	{
		ViewableItem data = task.data;
		List<SerializableSortedStrings> rows = new List<SerializableSortedStrings>();
		AddRewardRow(rows, "XP", data["XP Reward"]);
		string eventCurrency = data["Event Currency"];
		if (string.IsNullOrEmpty(eventCurrency) || !EventManager.m.IsCurrencyActive(eventCurrency))
			AddRewardRow(rows, "Soft Currency", data["Soft Currency Reward"]);
		else if (data["Event Currency Reward"].Int() > 0)
			rows.Add(new SerializableSortedStrings("Reward Type", "Event Currency", "Amount", data["Event Currency Reward"], "Event Currency", eventCurrency));
		AddRewardRow(rows, "Hard Currency", data["Hard Currency Reward"]);

		List<ViewableItem> dropGroup = GenericEditor.GetGroup(ToolHelper.Group_Rewards_ + data.ID);
		ViewableItem drop = dropGroup != null ? Rewards.GetItemDrop(data, dropGroup, false) : null;
		if (drop)
			rows.Add(drop.Properties);

		List<SerializableSortedStrings> rewards = rows.Select(row => Rewards.ApplyReward(row)).ToList();

		mainControl.taskDatas.Remove(task);
		if (task.spawnedPrefab)
			task.spawnedPrefab.SendMessage("FinishTaskAnimsAndDestroy", SendMessageOptions.DontRequireReceiver);

		ddCharacter chr = task.ddChar;
		if (chr)
		{
			chr.SetState(ddCharState.Idle);
			chr.RefreshUI();
		}

		SplashDooberScript.QueueSplashDoobers(rewards, chr ? chr.gameObject : null);
		if (Rewards.OnRewardsGiven != null)
			Rewards.OnRewardsGiven(rewards);
		if (OnTaskCollectedCallback != null)
			OnTaskCollectedCallback(task);

		MainControlScript.Save();
	}

	internal static void AddRewardRow(List<SerializableSortedStrings> rows, string rewardType, string amount)
	{
		if (amount.Int() > 0)
			rows.Add(new SerializableSortedStrings("Reward Type", rewardType, "Amount", amount));
	}
	#endregion

	#region Top bar and music
	/// <summary>Shows the XP and level last sent to UpdateXP and UpdateLevel.</summary>
	public void RefreshXP()
	{
		XPAmount.text = newXPStr;
		XPBar.fillAmount = newXPFill;
		LevelText.text = newLevelStr;
	}

	public void RefreshSC()
	{
		SoftCurrencyText.text = newSCStr;
	}

	public void RefreshHC()
	{
		HardCurrencyText.text = newHCStr;
	}

	/// <summary>
	/// Fades the park music out and the other source in; the next call fades back.
	/// </summary>
	public void CrossfadeMusic(AudioSource other)
	{
		StartCoroutine(CrossfadeMusicCR(other));
	}

	IEnumerator CrossfadeMusicCR(AudioSource other)
	{
		float volume = mainControl.MusicOn ? MusicVol : 0f;
		bool toOther = !musicCrossfadedOut;
		musicCrossfadedOut = toOther;
		if (toOther)
		{
			other.volume = 0f;
			other.Play();
		}

		for (float t = 0f; t < 1f; t += Time.deltaTime)
		{
			Music.volume = volume * (toOther ? 1f - t : t);
			other.volume = volume * (toOther ? t : 1f - t);
			yield return null;
		}

		Music.volume = toOther ? 0f : volume;
		other.volume = toOther ? volume : 0f;
		if (!toOther)
			other.Stop();
	}

	/// <summary>
	/// Opens the main menu slider, or closes it when open.
	/// </summary>
	public void OpenMainMenuSlider()
	{
		slider = !slider;
		MainMenuSlider.gameObject.SetActive(slider);
		if (slider)
			MainMenuSlider.AdjustScalesAndPositions();
		if (MainMenuActiveButton)
			MainMenuActiveButton.SetActive(slider);
	}

	/// <summary>
	/// Leaves the screenshot camera and shows what it hid.
	/// </summary>
	public void ExitScreenShotMode()
	{
		SetState(ParkSceneStates.Normal);
		foreach (GameObject item in ItemsNotInCameraMode)
			item.SetActive(true);
	}
	#endregion

	/// <summary>
	/// How many of a building the player has (placed or stored) and how many the player's level
	/// allows: the "Build Cap" of the highest "Player Level" entry reached in limitsData, and the next
	/// level that allows more.
	/// </summary>
	public SerializableSortedStrings GetBuildLimitData(ViewableItem item, List<ViewableItem> limitsData)
	{
		int level = mainControl.PlayerLevel;
		int limit = 0;
		foreach (ViewableItem entry in limitsData)
		{
			if (entry["Player Level"].Int() <= level)
				limit = Mathf.Max(limit, entry["Build Cap"].Int());
		}

		int nextLevel = int.MaxValue;
		foreach (ViewableItem entry in limitsData)
		{
			if (entry["Player Level"].Int() > level && entry["Build Cap"].Int() > limit)
				nextLevel = Mathf.Min(nextLevel, entry["Player Level"].Int());
		}

		int count = mainControl.decorations.Count(d => d != null && d.toolId == item.ID) + Inventory.GetItemRedeemableQuantity(item.ID);
		SerializableSortedStrings result = new SerializableSortedStrings("Count", count.ToString(), "Limit", limit.ToString());
		if (nextLevel != int.MaxValue)
			result.Add("Next Level to Unlock More", nextLevel.ToString());
		return result;
	}

	#region Character close-up
	public void DoCameraZoomInOnCharacter(ddCharacter chr, NpcCameraSetting[] settings, Action onZoomed)
	{
		StartCoroutine(CameraCloseUpCR(chr, settings, true, onZoomed));
	}

	public void DoCameraZoomOutFromCharacter(ddCharacter chr, NpcCameraSetting[] settings, Action onZoomed)
	{
		if (parkState != ParkSceneStates.CharacterCloseUp)
		{
			if (onZoomed != null)
				onZoomed();
			return;
		}
		StartCoroutine(CameraCloseUpCR(chr, settings, false, onZoomed));
	}

	/// <summary>
	/// Moves the camera in front of the character (the setting named after the character, else the
	/// first; its offsets are in the character's space) and back to where it was.
	/// </summary>
	IEnumerator CameraCloseUpCR(ddCharacter chr, NpcCameraSetting[] settings, bool zoomIn, Action onZoomed)
	{
		zoomingCamera = true;
		settings = settings ?? new NpcCameraSetting[0];
		NpcCameraSetting setting = settings.FirstOrDefault(s => s.name == chr.data["Display Name"]) ?? settings.FirstOrDefault() ?? new NpcCameraSetting();
		transitionTime = setting.transitionTime;
		Transform cam = mainControl.CameraToDrag.transform;

		Vector3 toPos = oldCamPos;
		Quaternion toRot = oldCamRot;
		if (zoomIn)
		{
			oldCamPos = cam.position;
			oldCamRot = cam.rotation;
			mainControl.SetCamState(MainControlScript.CamState.NoControl);
			SetState(ParkSceneStates.CharacterCloseUp);
			chr.SendMessage("OnCloseUpCameraZoomIn", SendMessageOptions.DontRequireReceiver);

			toPos = chr.transform.TransformPoint(setting.position * zoomFudge);
			oldCamLook = chr.transform.TransformPoint(setting.lookAtPoint * zoomFudge);
			toRot = Quaternion.LookRotation(oldCamLook - toPos);
		}
		else
		{
			SetState(ParkSceneStates.Normal);
		}

		Vector3 fromPos = cam.position;
		Quaternion fromRot = cam.rotation;
		for (float t = 0f; t < 1f; t += Time.deltaTime / transitionTime)
		{
			cam.position = Vector3.Lerp(fromPos, toPos, GameUtil.easeInOut(t));
			cam.rotation = Quaternion.Lerp(fromRot, toRot, GameUtil.easeInOut(t));
			yield return null;
		}
		cam.position = toPos;
		cam.rotation = toRot;

		if (!zoomIn)
		{
			mainControl.SetCamState(MainControlScript.CamState.Normal);
			chr.SendMessage("OnCloseUpCameraZoomOut", SendMessageOptions.DontRequireReceiver);
		}
		zoomingCamera = false;
		if (onZoomed != null)
			onZoomed();
	}
	#endregion
}
