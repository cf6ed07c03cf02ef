// Stand-in for the studio's friends plugin: no social login, so no friends; only the type is named by the game.

namespace RGPlugins
{
	/// <summary>
	/// The friends list of a signed-in player; nobody signs in here, so none is ever made.
	/// </summary>
	public class FriendManager
	{
	}
}
