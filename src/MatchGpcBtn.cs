/*
 * Every frame copies state from btnToMatch onto each follower in btnsToFollowMatch: hierarchy
 * active state, image target colour, and the clickable and enabled flags, each under its own
 * toggle. Null followers are skipped, and nothing happens when btnToMatch is null.
 */
using UnityEngine;

public class MatchGpcBtn : MonoBehaviour {

	public GpcBtn btnToMatch;
	public bool matchActive = true;
	public bool matchColor = true;
	public bool matchClickableAndEnabled = true;

	public GpcBtn[] btnsToFollowMatch;
	
	void Update()
	{
		if(btnToMatch == null)
		{
			return;
		}
		
		foreach(GpcBtn checkBtn in btnsToFollowMatch)
		{
			if(!checkBtn) continue;
			
			if(matchActive)
			{
				// SetActive is called only when the two differ in activeInHierarchy, so followers
				// that already match are left alone.
				if(!btnToMatch.gameObject.activeInHierarchy && checkBtn.gameObject.activeInHierarchy)
				{
					checkBtn.SetActive(false);
				}
				else if(btnToMatch.gameObject.activeInHierarchy && !checkBtn.gameObject.activeInHierarchy)
				{
					checkBtn.SetActive(true);
				}
			}
			
			if(matchColor && checkBtn.imageBtn && checkBtn.imageBtn.target && btnToMatch.imageBtn && btnToMatch.imageBtn.target)
			{
				checkBtn.imageBtn.target.color = btnToMatch.imageBtn.target.color;
			}
			
			if(matchClickableAndEnabled)
			{
				checkBtn.clickable = btnToMatch.clickable;
				// This copies the component's own enabled flag, so turning off the source's GpcBtn
				// also turns off the followers' GpcBtn.
				checkBtn.enabled = btnToMatch.enabled;
			}
		}
	}
}
