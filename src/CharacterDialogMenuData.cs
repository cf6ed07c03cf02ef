using System;
using System.Collections.Generic;

/// <summary>
/// A conversation queued for CharacterDialogMenu: the dialog item of "Group_Dialogs", its lines
/// ("Group_DialogEntries_&lt;dialog id&gt;") and the line being shown.
/// </summary>
public class CharacterDialogMenuData
{
	public ViewableItem data;
	public List<ViewableItem> dialogEntries;
	public int entryIdx = 0;
	/// <summary>
	/// Called when the conversation ends, read to the end or skipped.
	/// </summary>
	public Action OnDialogFinished;

	public CharacterDialogMenuData(ViewableItem dialog, Action onDialogFinished)
	{
		data = dialog;
		OnDialogFinished = onDialogFinished;
		dialogEntries = GenericEditor.GetGroup(ToolHelper.Group_DialogEntries_ + dialog.ID) ?? new List<ViewableItem>();
	}

	public ViewableItem currentEntry
	{
		get { return entryIdx < dialogEntries.Count ? dialogEntries[entryIdx] : null; }
	}
}
