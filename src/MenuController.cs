using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the hunt's menus. The menus form a stack: SetMenu puts a menu on top and gives it control,
/// GoBackOneMenu hands control back to the one below. Buttons (ReportButton) report to the menu on
/// top unless they name their own receiver.
/// </summary>
public class MenuController : MonoBehaviour
{
	/// <summary>The menu that has control, the one button presses go to.</summary>
	public static MenuController _currentMenu;

	/// <summary>Menus under the current one, the last is the one GoBackOneMenu returns to.</summary>
	static List<MenuController> previousMenus = new List<MenuController>();
	static int backFrame = -1;

	/// <summary>The camera that draws this menu and takes its touches.</summary>
	public Camera _camera;

	void Awake()
	{
		AWAKE();
	}

	protected virtual void AWAKE()
	{
		if (_camera == null)
		{
			_camera = GetComponentInChildren<Camera>();
		}
	}

	/// <summary>The phone's back button goes to the menu that has control (INPUT leaves it to the menus), once a frame.</summary>
	void Update()
	{
		if (_currentMenu == this && backFrame != Time.frameCount && INPUT.acceptBackButton && Input.GetKeyUp(KeyCode.Escape))
		{
			backFrame = Time.frameCount;
			BackButtonPressed();
		}
	}

	/// <summary>Called on every menu once the asset bundles of the level are in.</summary>
	public virtual void AllBundlesLoaded()
	{
	}

	/// <summary>A button of this menu was tapped; true when the menu handled it.</summary>
	public virtual bool Button_Pressed(string button_name)
	{
		Debug.LogWarning(name + " has no handler for button '" + button_name + "'");
		return false;
	}

	public virtual void BackButtonPressed()
	{
		if (AUDIO.m != null)
		{
			AUDIO.m.playMenuSound(AUDIO.m.sfx_ok);
		}
	}

	public virtual void OnItemPurchased(StoreItem item)
	{
	}

	/// <summary>The popup over this menu closed, so this menu has control again.</summary>
	public virtual void OnPopupClosed(PopupDuckShoot pop)
	{
		OnGotControl();
	}

	/// <summary>The level is about to change: the menus of this level go away.</summary>
	public virtual void OnLevelExit(Level nextLevel)
	{
		previousMenus.Clear();
		if (_currentMenu == this)
		{
			_currentMenu = null;
		}
	}

	/// <summary>Makes this menu the one that has control and takes the touches.</summary>
	public void OnGotControl()
	{
		_currentMenu = this;
		if (_camera != null)
		{
			INPUT.touchCamera = _camera;
		}
	}

	/// <summary>Puts menu on top of the stack and gives it control.</summary>
	public void SetMenu(MenuController menu, bool hidePrevious, bool playSound)
	{
		if (_currentMenu != null && _currentMenu != menu)
		{
			previousMenus.Add(_currentMenu);
			if (hidePrevious)
			{
				_currentMenu.Show(false);
			}
		}
		if (playSound && AUDIO.m != null)
		{
			AUDIO.m.playMenuSound(AUDIO.m.sfx_ok);
		}
		menu.OnGotControl();
	}

	/// <summary>Starts a new stack with menu as its only menu.</summary>
	public void SetStartingMenu(MenuController menu, bool playSound)
	{
		previousMenus.Clear();
		if (playSound && AUDIO.m != null)
		{
			AUDIO.m.playMenuSound(AUDIO.m.sfx_ok);
		}
		menu.OnGotControl();
	}

	/// <summary>Gives control back to the menu under the current one (menus of a level since left are skipped).</summary>
	public void GoBackOneMenu()
	{
		_currentMenu = null;
		while (previousMenus.Count > 0)
		{
			MenuController previous = previousMenus[previousMenus.Count - 1];
			previousMenus.RemoveAt(previousMenus.Count - 1);
			if (previous != null)
			{
				previous.Show(true);
				previous.OnGotControl();
				return;
			}
		}
	}

	void Show(bool show)
	{
		enabled = show;
		if (_camera != null)
		{
			_camera.enabled = show;
		}
	}

	/// <summary>The button of this menu on the object named buttonName, or null.</summary>
	public ReportButton GetButton(string buttonName)
	{
		foreach (ReportButton button in GetComponentsInChildren<ReportButton>(true))
		{
			if (button.name == buttonName)
			{
				return button;
			}
		}
		return null;
	}

	/// <summary>The sprite of this menu on the object named spriteName, or null.</summary>
	public tk2dSprite GetSprite(string spriteName)
	{
		foreach (tk2dSprite sprite in GetComponentsInChildren<tk2dSprite>(true))
		{
			if (sprite.name == spriteName)
			{
				return sprite;
			}
		}
		return null;
	}

	/// <summary>A copy of the sprite collection prefab of that name (from Resources).</summary>
	public static GameObject SpawnSpriteCollectionPrefab(string prefabName)
	{
		return (GameObject)Instantiate(Resources.Load(prefabName, typeof(GameObject)));
	}

	/// <summary>The sprite collection in collections that the icon is drawn from.</summary>
	public static tk2dSpriteCollectionData GetIcon(string iconName, GameObject collections)
	{
		tk2dSpriteCollectionData collection = collections.GetComponentInChildren<tk2dSpriteCollectionData>(true);
		if (collection == null)
		{
			Debug.LogError("No sprite collection for icon '" + iconName + "' in " + collections.name);
		}
		return collection;
	}

	/// <summary>A new sprite showing spriteName of collection, placed under parent.</summary>
	public static tk2dSprite CreateIcon(tk2dSpriteCollectionData collection, string spriteName, Vector3 position, Quaternion rotation, Transform parent)
	{
		GameObject icon = new GameObject(spriteName);
		icon.transform.parent = parent;
		icon.transform.position = position;
		icon.transform.rotation = rotation;
		tk2dSprite sprite = icon.AddComponent<tk2dSprite>();
		sprite.Collection = collection;
		sprite.SetSprite(spriteName);
		return sprite;
	}
}
