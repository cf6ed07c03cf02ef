using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Plays conversations between characters, one line at a time. Each line of
/// "Group_DialogEntries_&lt;dialog id&gt;" has its "Text", the characters standing left and right
/// ("Left Character", "Right Character", item IDs) and the side speaking ("Text Bubble
/// Direction": Left or Right); lines without text are passed over. Queued conversations play in
/// turn, each once the park has loaded and no other menu is open.
/// </summary>
public class CharacterDialogMenu : MenuScript
{
	/// <summary>
	/// One side of the dialog and the character model standing there.
	/// </summary>
	public class CharacterSlot
	{
		public Transform root;
		public ddCharacterModel activeChild;

		public void Show(string characterID)
		{
			if (activeChild != null && activeChild.data != null && activeChild.data.ID == characterID)
				return;
			Clear();
			ViewableItem character = GenericEditor.GetItem(characterID);
			if (character != null && root != null)
				activeChild = ddCharacterModel.CreateModel(character, root, true);
		}

		public void Clear()
		{
			if (activeChild != null)
				UnityEngine.Object.Destroy(activeChild.gameObject);
			activeChild = null;
		}
	}

	public static CharacterDialogMenu Ref;
	public static List<CharacterDialogMenuData> dialogsQueued = new List<CharacterDialogMenuData>();

	internal CharacterDialogMenuData currentDialog;
	internal CharacterSlot leftChar = new CharacterSlot();
	internal CharacterSlot rightChar = new CharacterSlot();
	public Action<CharacterDialogMenuData> OnSkippedDialog;

	void Awake()
	{
		Ref = this;
		leftChar.root = transform.FindRecursive("LeftCharacterRoot");
		rightChar.root = transform.FindRecursive("RightCharacterRoot");
		transform.FindRecursive("NextButton").GetComponent<GpcBtn>().OnClickCallback = btn => NextLine();
		transform.FindRecursive("SkipDialogButton").GetComponent<GpcBtn>().OnClickCallback = btn => SkipDialog();
	}

	/// <summary>
	/// Queues a conversation; playNext puts it before the others waiting.
	/// </summary>
	public static void QueueDialog(ViewableItem dialog, Action OnDialogFinished = null, bool playNext = false)
	{
		CharacterDialogMenuData entry = new CharacterDialogMenuData(dialog, OnDialogFinished);
		if (playNext)
			dialogsQueued.Insert(0, entry);
		else
			dialogsQueued.Add(entry);
	}

	void Update()
	{
		if (currentDialog != null || dialogsQueued.Count == 0)
			return;
		if (!ParkSceneScript.m || !ParkSceneScript.m.loadedPark)
			return;
		if (MainControlScript.parkSceneController.MenuRootsToCheck.Any(GO => GO && GO != menuRoot && GO.activeInHierarchy))
			return;

		currentDialog = dialogsQueued[0];
		dialogsQueued.RemoveAt(0);
		currentDialog.entryIdx = -1;
		OpenMenu();
		NextLine();
	}

	/// <summary>
	/// Shows the next line with text, or ends the conversation after the last.
	/// </summary>
	void NextLine()
	{
		if (currentDialog == null)
			return;
		do
		{
			currentDialog.entryIdx++;
		}
		while (currentDialog.currentEntry != null && string.IsNullOrEmpty(currentDialog.currentEntry["Text"]));

		ViewableItem line = currentDialog.currentEntry;
		if (line == null)
		{
			EndDialog();
			return;
		}

		if (!string.IsNullOrEmpty(line["Left Character"]))
			leftChar.Show(line["Left Character"]);
		if (!string.IsNullOrEmpty(line["Right Character"]))
			rightChar.Show(line["Right Character"]);

		CharacterSlot speaker = line["Text Bubble Direction"] == "Right" ? rightChar : leftChar;
		transform.FindRecursive("SpeakerName").SetText(speaker.activeChild != null ? speaker.activeChild.data["Display Name"] : string.Empty);
		transform.FindRecursive("DialogText").SetText(line["Text"]);
	}

	void SkipDialog()
	{
		if (currentDialog == null)
			return;
		if (OnSkippedDialog != null)
			OnSkippedDialog(currentDialog);
		EndDialog();
	}

	/// <summary>
	/// The back key skips the conversation, so its end is still reported.
	/// </summary>
	protected override void OnGetEscapeKeyUp()
	{
		if (isOpen && closeOnGetEscapeKeyUp)
			SkipDialog();
	}

	void EndDialog()
	{
		CloseButton();
	}

	/// <summary>
	/// The conversation's end is reported once the menu has closed, so what follows it can open.
	/// </summary>
	protected override void CloseNow()
	{
		CharacterDialogMenuData ended = currentDialog;
		base.CloseNow();
		leftChar.Clear();
		rightChar.Clear();
		// The next conversation can start only once this one has closed.
		currentDialog = null;
		if (ended != null && ended.OnDialogFinished != null)
			ended.OnDialogFinished();
	}
}
