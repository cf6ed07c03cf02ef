/// <summary>
/// The friend's park being visited; the loading screen names it.
/// </summary>
public class FriendsCity
{
	public static string CurrentFriendName = string.Empty;
}
