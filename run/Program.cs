using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The host's part of the game's start: the scene table, the first scene, then frames driven by typed
/// actions: tap PATH, drag PATH X Z, slide PATH VALUE, key NAME, pause, resume, wait SECONDS, screen, quit. End of
/// input quits.
/// </summary>
public static class Program
{
	public static int Main()
	{
		SceneTable.Register();
		Player.Load(SceneTable.FirstScene);
		string line;
		while (!Player.HasQuit && (line = Console.ReadLine()) != null && Do(line))
		{
		}
		return 0;
	}

	/// <summary>Does one typed action; false once it is quit.</summary>
	public static bool Do(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
			case "": break;
			case "tap": Player.Tap(arg); break;
			case "key": Player.Key(arg); break;
			case "wait": Player.Step(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "drag":
				string[] to = arg.Split(' ');
				if (to.Length < 3) goto default;
				Player.Drag(string.Join(" ", to, 0, to.Length - 2), float.Parse(to[to.Length - 2], CultureInfo.InvariantCulture), float.Parse(to[to.Length - 1], CultureInfo.InvariantCulture));
				break;
			case "slide":
				int space = arg.LastIndexOf(' ');
				if (space < 0) goto default;
				Player.Slide(arg.Substring(0, space), float.Parse(arg.Substring(space + 1), CultureInfo.InvariantCulture));
				break;
			case "pause": Player.Pause(true); break;
			case "resume": Player.Pause(false); break;
			case "screen": Console.Write(Player.Screen()); break;
			case "quit": return false;
			default: Console.WriteLine("Commands: tap PATH, drag PATH X Z, slide PATH VALUE, key NAME, pause, resume, wait SECONDS, screen, quit"); break;
		}
		return true;
	}
}
