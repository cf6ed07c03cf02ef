using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps track of the modal popups. Open runs the popup's open delegate with the popup's root
/// (the menu whose object or class name is, or starts with, the popup name), and the popup stays
/// open until Close. Popups opened on top of one another stack: Close shuts the last one opened,
/// running its close delegate; the delegate reads Answer, which the button that closed it set,
/// and Answer is cleared after it. While any CanOpenPopupCallback handler answers false for a
/// popup's name, the popup waits and opens once all allow it.
/// </summary>
public static class Popup
{
	class Entry
	{
		public string name;
		public Action<Transform> onOpen;
		public Action<Transform> onClose;
		public Transform root;
	}

	public static string Answer = string.Empty;
	public static Func<string, bool> CanOpenPopupCallback;

	static List<Entry> open = new List<Entry>();
	static List<Entry> waiting = new List<Entry>();

	public static bool IsOpen
	{
		get { return open.Count > 0; }
	}

	public static void Open(string name, Action<Transform> onOpen, Action<Transform> onClose)
	{
		Entry entry = new Entry { name = name, onOpen = onOpen, onClose = onClose };
		if (waiting.Count == 0 && CanOpen(name))
		{
			Show(entry);
			return;
		}
		waiting.Add(entry);
		if (waiting.Count == 1)
		{
			GameUtil.surrogateMono.StartCoroutine(OpenWaitingCR());
		}
	}

	/// <summary>
	/// Closes the popup opened last.
	/// </summary>
	public static void Close()
	{
		if (open.Count == 0)
		{
			return;
		}
		Entry entry = open[open.Count - 1];
		open.RemoveAt(open.Count - 1);
		if (entry.onClose != null)
		{
			entry.onClose(entry.root);
		}
		Answer = string.Empty;
	}

	/// <summary>
	/// Drops the popups still waiting and closes every open one, each with this answer.
	/// </summary>
	public static void CloseAll(string answer)
	{
		waiting.Clear();
		while (open.Count > 0)
		{
			Answer = answer;
			Close();
		}
	}

	static void Show(Entry entry)
	{
		entry.root = FindRoot(entry.name);
		open.Add(entry);
		if (entry.onOpen != null)
		{
			entry.onOpen(entry.root);
		}
	}

	static bool CanOpen(string name)
	{
		if (CanOpenPopupCallback != null)
		{
			foreach (Func<string, bool> canOpen in CanOpenPopupCallback.GetInvocationList())
			{
				if (!canOpen(name))
				{
					return false;
				}
			}
		}
		return true;
	}

	static IEnumerator OpenWaitingCR()
	{
		while (waiting.Count > 0)
		{
			yield return null;
			if (waiting.Count > 0 && CanOpen(waiting[0].name))
			{
				Entry entry = waiting[0];
				waiting.RemoveAt(0);
				Show(entry);
			}
		}
	}

	static Transform FindRoot(string name)
	{
		foreach (MenuScript menu in MenuScript.allMenus)
		{
			if (menu != null && (menu.name == name || menu.GetType().Name.StartsWith(name)))
			{
				return menu.transform;
			}
		}
		GameObject obj = GameObject.Find(name);
		return obj != null ? obj.transform : null;
	}
}
