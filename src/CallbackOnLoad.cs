/*
 * Holds one request for a loaded bundle: a target GameObject, the message name to call on it, the
 * bundle name and a priority. When the bundle's object arrives, SendWantsBundle clones it,
 * activates the clone and hands it to the target through SendMessage, then updates the shared
 * DATA.m count of created bundles and asks it to check whether loading is complete. SendCache does
 * the same after waiting one fixed update, and RetrieveBundle passes the request back to DATA.m.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CallbackOnLoad
{
	public GameObject callback;
	public string callbackFunction;
	public string bundle;
	public int priority;
	
	public CallbackOnLoad(GameObject Callback, string CallbackFunction, string bundleName, int Priority)
	{
		callback = Callback;
		callbackFunction = CallbackFunction;
		bundle = bundleName;
		priority = Priority;
		
	}
	
	public void SendWantsBundle(GameObject objLoaded)
	{
		GameObject newobj = null;
		
		// A clone is made only when the target and the function name are both set or both missing;
		// a target without a function, or a function without a target, gets no clone.
		if (callback!=null && !string.IsNullOrEmpty(callbackFunction) || callback==null && string.IsNullOrEmpty(callbackFunction))
		{
		  newobj = Object.Instantiate(objLoaded) as GameObject;
		  newobj.SetActive(true); 
		}
		
		if (callback==null && !string.IsNullOrEmpty(callbackFunction))
		{
		}
		else if (callback!=null && string.IsNullOrEmpty(callbackFunction))
		{
			Debug.LogWarning("No function specified for callback '" + callback.name + "' and bundle '" + objLoaded.name + "' ... Duplicate bundle not made"); 
		}
			

		if ( (callback!=null) && !string.IsNullOrEmpty(callbackFunction) && (newobj!=null) )
		{
			// RequireReceiver makes Unity report an error if no component on the target has a
			// method with this name.
			callback.SendMessage(callbackFunction, newobj, SendMessageOptions.RequireReceiver);
		}
		
		// The created count rises on every call, even when no clone was made or sent.
		DATA.m.bundlesCreated++;
		DATA.m.CheckForAllBundlesLoaded();
 		
	}

	public string ToString()
	{
	  return "BUNDLE = "+bundle+"    "+(callback!=null?callback.name:"null")+"."+(callbackFunction!=null?callbackFunction:"null")+"("+bundle+")";
	}
	
	public IEnumerator SendCache(GameObject objLoaded)
	{
		yield return new WaitForFixedUpdate();
		SendWantsBundle(objLoaded);
	}
	
	public void RetrieveBundle(){
		DATA.m.retrieveBundle(bundle, priority, callback);
	}
}
