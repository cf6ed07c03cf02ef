/*
 * Inspector-edited data for one character animation: the ParkWalkerScript walker state it belongs
 * to, a duration value or range, and up to three props plus one effect. GetDuration picks a play
 * length from the duration array. CreateProp and CreateEffect schedule each configured object with
 * its own delay. Each object is then instantiated under a named node, given its local transform
 * and sent a Setup message. The created instances stay in internal fields, which DestroyProp and
 * DestroyEffect use to remove them later.
 */
using UnityEngine;

[System.Serializable]
public class ddAnimData
{
	#region inspector properties
	public string name;
	public bool enableTimeOutFromDuration = true;
	public ParkWalkerScript.WalkerState walkerState;
	public ddCharAnimVariationData[] animationVariation;
	
	public ddCharAnims anim;
	public float[] duration;
	
	public float propCreateDelay;
	public GameObject propPrefab;
	public Vector3 propLocalPosition = Vector3.zero;
	public Vector3 propLocalEuler = Vector3.zero;
	public Vector3 propLocalScale = Vector3.one;
	
	public float prop2CreateDelay;
	public GameObject prop2Prefab;
	public Vector3 prop2LocalPosition = Vector3.zero;
	public Vector3 prop2LocalEuler = Vector3.zero;
	public Vector3 prop2LocalScale = Vector3.one;
	
	public float prop3CreateDelay;
	public GameObject prop3Prefab;
	public Vector3 prop3LocalPosition = Vector3.zero;
	public Vector3 prop3LocalEuler = Vector3.zero;
	public Vector3 prop3LocalScale = Vector3.one;
	
	public float effectCreateDelay;
	public GameObject effectPrefab;
	public Vector3 effectLocalPosition = Vector3.zero;
	public Vector3 effectLocalEuler = Vector3.zero;
	public Vector3 effectLocalScale = Vector3.one;
	
	public Vector3 mainPropOffset = Vector3.zero;
	
	internal SerializableSortedStrings generatedData;
	#endregion
	
	#region member methods
	
	#region main prop getters/setters
	private GameObject mainProp;
	public GameObject MainProp{
		get{return mainProp;}
		set{mainProp = value;}
	}
	private Vector3 mainPropPosition;
	public Vector3 MainPropPosition{
		get{return mainPropPosition;}
		set{mainPropPosition = value;}
	}
	#endregion
	
	/// <summary>
	/// With no entries the result is 0. One entry is used as is, and two or more give a random
	/// float between the first two; for example, [2, 5] yields a value from 2 to 5. Entries past
	/// the second are ignored.
	/// </summary>
	public float GetDuration()
	{
		if(duration.Length > 0)
		{
			float time = duration[0];
			if(duration.Length > 1)
			{
				time = Random.Range(duration[0], duration[1]);
			}
			return time;
		}
		return 0f;
	}
	
	#region prop methods
	internal GameObject prop = null;
	internal GameObject prop2 = null;
	internal GameObject prop3 = null;
	internal GameObject effect = null;
	
	/// <summary>
	/// Each prop with a prefab is handed to InvokeGPC with its own delay, so the three props can
	/// appear at different times; props without a prefab are skipped.
	/// </summary>
	public void CreateProp(Transform Char, ddCharacter ddChar)
	{
		if(propPrefab)
		{
			Char.InvokeGPC(propCreateDelay, ()=>
			{
				// Each prop slot has its own attachment node: "PROP_NODE", "PROP_NODE 1" and
				// "PROP_NODE 2". A character lacking the node only logs an error, and that prop
				// stays unset.
				Transform PROP_NODE = Char.FindRecursive("PROP_NODE");
				if(PROP_NODE)
				{
					prop = (GameObject)Object.Instantiate(propPrefab);
					// The local scale, position and rotation are set after parenting, so they are
					// measured relative to the attachment node.
					prop.transform.ParentTo(PROP_NODE);
					prop.transform.localScale = propLocalScale;
					prop.transform.localPosition = propLocalPosition;
					prop.transform.localEulerAngles = propLocalEuler;
					// DontRequireReceiver lets prefabs without a Setup method be used; those that
					// have one get the character's transform.
					prop.SendMessage("Setup", Char, SendMessageOptions.DontRequireReceiver);
					// A character whose renderers are currently off gets the new prop hidden too,
					// so the prop does not show on an invisible character.
					if(ddChar && !ddChar.renderersEnabled)
						prop.SetChildrenRenderersEnabled(false);
				}
				else
				{
					Debug.LogError(string.Format("Missing PROP_NODE on {0}",Char.name));
				}
			});
		}
		if(prop2Prefab)
		{
			Char.InvokeGPC(prop2CreateDelay, ()=>
			{
				Transform PROP_NODE = Char.FindRecursive("PROP_NODE 1");
				if(PROP_NODE)
				{
					prop2 = (GameObject)Object.Instantiate(prop2Prefab);
					prop2.transform.ParentTo(PROP_NODE);
					prop2.transform.localScale = prop2LocalScale;
					prop2.transform.localPosition = prop2LocalPosition;
					prop2.transform.localEulerAngles = prop2LocalEuler;
					prop2.SendMessage("Setup", Char, SendMessageOptions.DontRequireReceiver);
					if(ddChar && !ddChar.renderersEnabled)
						prop2.SetChildrenRenderersEnabled(false);
				}
				else
				{
					Debug.LogError(string.Format("Missing PROP_NODE 1 on {0}",Char.name));
				}
			});
		}
		if(prop3Prefab)
		{
			Char.InvokeGPC(prop3CreateDelay, ()=>
			{
				Transform PROP_NODE = Char.FindRecursive("PROP_NODE 2");
				if(PROP_NODE)
				{
					prop3 = (GameObject)Object.Instantiate(prop3Prefab);
					prop3.transform.ParentTo(PROP_NODE);
					prop3.transform.localScale = prop3LocalScale;
					prop3.transform.localPosition = prop3LocalPosition;
					prop3.transform.localEulerAngles = prop3LocalEuler;
					prop3.SendMessage("Setup", Char, SendMessageOptions.DontRequireReceiver);
					if(ddChar && !ddChar.renderersEnabled)
						prop3.SetChildrenRenderersEnabled(false);
				}
				else
				{
					Debug.LogError(string.Format("Missing PROP_NODE 2 on {0}",Char.name));
				}
			});
		}
	}
	/// <summary>
	/// Only the slots that hold an instance are destroyed; the field references are not cleared
	/// here.
	/// </summary>
	public void DestroyProp()
	{
		if(prop)
			prop.Destroy();
		if(prop2)
			prop2.Destroy();
		if(prop3)
			prop3.Destroy();
	}
	#endregion
	#region effect methods
	public void CreateEffect(Transform parent, ddCharacter ddChar)
	{
		// Unlike the props, the prefab is checked inside the callback, so the delayed call is
		// scheduled even when no effect is configured.
		parent.InvokeGPC(effectCreateDelay, ()=>
		{
			if(effectPrefab)
			{
				effect = (GameObject)Object.Instantiate(effectPrefab);
				effect.transform.ParentTo(parent);
				effect.transform.localScale = effectLocalScale;
				effect.transform.localPosition = effectLocalPosition;
				effect.transform.localEulerAngles = effectLocalEuler;
				effect.SendMessage("Setup", parent, SendMessageOptions.DontRequireReceiver);
				if(ddChar && !ddChar.renderersEnabled)
					effect.SetChildrenRenderersEnabled(false);
			}
		});
	}
	/// <summary>
	/// Returns whether an effect instance existed to destroy, which lets callers know an effect was
	/// actually removed.
	/// </summary>
	public bool DestroyEffect()
	{
		if(effect)
		{
			effect.Destroy();
			return true;
		}
		return false;
	}
	#endregion
	#endregion
	
	/// <summary>
	/// Gives "name | anim | walkerState", for example in log output.
	/// </summary>
	public override string ToString()
	{
		return string.Format("{0} | {1} | {2}",name, anim, walkerState);
	}
}
