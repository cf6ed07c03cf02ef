using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Hosts one character's model, animator and shadow, and reports animator state changes through
/// OnTransitionStarted and OnTransitionEnded.
/// </summary>
public class ddCharacterModel : MonoBehaviour
{
	[NonSerialized]
	public static bool debug = false;
	
	public Action<ddCharAnims, ddCharAnims> OnTransitionEnded;
	public Action<AnimatorStateInfo, AnimatorStateInfo> OnTransitionStarted;
	
	public RuntimeAnimatorController	runtimeAnimatorController;
	public string[] 		animationVariationNames;		// index and length must match animation variation names used in controller
	internal ViewableItem	data;

	internal ddCharAnims    currentAnim;
	
	internal Transform     model;
	internal Transform     shadow;
	internal Transform     hipBone;
	internal Animator      anim;
	internal CharacterPropCreatorBasedOnAnimState	propCreatorBasedOnAnimState;
	
	internal float SpeedNormalized;
	
	string LastAnimName;
	float LastAnimTime;
	bool transitionStarted;

	/// <summary>
	/// Loads the wrapper prefab, parents it and resets its scale, then builds the character inside
	/// it. Returns null when the loaded object has no ddCharacterModel, and Setup is skipped in
	/// that case.
	/// </summary>
	public static ddCharacterModel CreateModel( ViewableItem Data, Transform Parent, bool setToParentLayerRecursive = false )
    {
        var modelResource = Res.Load("ddCharacterModel");
        var model = modelResource.GetComponent<ddCharacterModel>();
        if ( model )
        {
			model.ParentTo( Parent, setToParentLayerRecursive );
			model.transform.localScale = Vector3.one;
			model.Setup(Data);

		}
        
        return model;
    }

	///////////////////////// Methods ////////////////////////////
    public void Setup( ViewableItem Data )
    {
        this.data = Data;

        SetupModel();
        
    }

	void SetupModel()
	{
        var modelDisplay = Res.Load(data["Prefab"], "Character Prefabs/");

        if ( modelDisplay )
        {
    		var assets = modelDisplay.GetComponent<AssetResources>();
    		if (assets != null && assets.Assets != null && assets.Assets.Count > 0 && assets.Assets[0] != null)
    		{
	            var spawned = GameObject.Instantiate(assets.Assets[0]) as GameObject;
	
	            if (spawned)
	            {
					model = spawned.transform;

					// An optional variant applies part values from a CharDesign under
					// Characters/Variants/. If the asset or its component is missing, the default
					// parts stay.
					if (!string.IsNullOrEmpty(data["Generic Variant"]))
					{
						var go = Resources.Load<GameObject>("Characters/Variants/" + data["Generic Variant"]);
						if (go)
						{
						    CharDesign design = go.GetComponent<CharDesign>();
							
						    if (design)
								CharacterDesigner.UpdateParts(model,design.PartValues);
						}
					}
					
		            model.ParentTo(transform, true);
		            model.localScale = Vector3.one;
	
					anim = model.GetComponent<Animator>();
	 				anim.runtimeAnimatorController = runtimeAnimatorController;
			
					anim.SetFloat("Speed Normalized",0f);
					
					// BONE_bip is tried first and BONE_hip second. Update needs one of them to
					// keep the shadow under the body.
					hipBone = model.FindRecursive("BONE_bip");
					if ( !hipBone)
						hipBone = model.FindRecursive("BONE_hip");
				}
			}	
			
		//-- now setup various parts of the contained model
		//-- ie: shadow, props, organs, beak, eyes, etc.
		shadow = transform.FindChild("character_shadow");
		
		modelDisplay.ParentTo(transform, true);
		modelDisplay.transform.localScale = model ? model.localScale : Vector3.one;
				
		// The prop creator gets this model only after the display is parented, so it sees the
		// final hierarchy.
		propCreatorBasedOnAnimState = modelDisplay.GetComponent<CharacterPropCreatorBasedOnAnimState>();
		if (propCreatorBasedOnAnimState)
		{
			propCreatorBasedOnAnimState.Setup(this);
		}
		
		//-- set skin
		if (assets != null && assets.Assets != null && assets.Assets.Count > 1)
		{
			var go = assets.Assets[1] as GameObject;
			if (go)
			{
				MaterialSwapper swapper = go.GetComponent<MaterialSwapper>();
				if (swapper && model)
				{
					swapper.SetSkin(model.gameObject);
				}
			}
		}

		SetAnim(ddCharAnims.Idle);
		}
	}

	public void SetSpeedNormalized(float speedNormalized)
	{
		if (!anim)
			return;
		
		if (anim.gameObject.activeInHierarchy)
		{
			// Skips the Animator write when the value is unchanged. The cache only updates while
			// the animator is active, so a value sent while inactive is written on a later call.
			if (SpeedNormalized != speedNormalized)
			{
				anim.SetFloat("Speed Normalized", speedNormalized );
				SpeedNormalized = speedNormalized;
			}
		}	
	}
	
	public void SetAnim( ddCharAnims animState, ddCharAnimVariationData[] variations = null )
	{
		if (!anim)
			return;
		
		float blend = 0.09f;
		
		float xfadeDur = blend;
		bool play = true;
		
		// Every name in animationVariationNames must be a key in data. These values are re-applied
		// on each call before the caller's variations.
		foreach (var name in animationVariationNames)
		{
			anim.SetFloat(name, data[name].Float());
		}
		
		//-- check to see if user sent swarm data.
		anim.SetFloat("Auto Exit Task One Shot", 1);
		// Caller variations are applied after the data values, so they win for the same parameter.
		if (variations != null)
		{
			foreach (var v in variations)
			{
				anim.SetFloat(v.name, v.variation);
			}
		}

		//-- if you change anything in char controller, but the animation_name in here
		var animName = animState.ToString();
		switch (animState)
		{
			case ddCharAnims.Idle:
				// An Idle request is ignored while Emote is playing, and LastAnimName is not
				// updated in that case.
				if (anim.GetCurrentAnimatorStateInfo(0).IsName("Emote"))
				{
					return;
				}
				SetSpeedNormalized(0);
			break;
			case ddCharAnims.Walk:
				// Walk and Run trigger no crossfade here; only LastAnimName and LastAnimTime
				// change.
				play = false;
			break;
			case ddCharAnims.Run:
				play = false;
			break;
		}
		//-- make sure asset import setting on animation for loop is set correctly.

		if (debug)
		{	
			Debug.Log( string.Format(Time.realtimeSinceStartup + "\tSetAnim from {0} to {1} on {2}\n{3}\n",
				LastAnimName, 
				animName, 
				name,
				variations == null ? string.Empty : GameUtil.CombineStrings("\n", variations.Select(entry => entry.name + " = " + entry.variation).ToArray())), this);
		}
		
		var playImmediate = true;
		
		// Going from TaskComplete to Idle plays nothing, so the task emote finishes on its own.
		if (!string.IsNullOrEmpty(LastAnimName) && !string.IsNullOrEmpty(animName) &&
		(LastAnimName.ToLower() == "taskcomplete") && (animName.ToLower() == "idle"))
		{
			// Task emote is playing, and it'll exit on its own once it's done- let it continue.
			// I'm doing this here specifically because you may wish to control play speed scale externally
			// and so, it's probably best for the callers of this method to avoid doing that with taskcomplete.
			play = false;
		}
		
		if (play)
		{
			if ( playImmediate)
				anim.CrossFade(animName, xfadeDur, 0, 0f);
			else
				anim.Play(animName, 0, 0f);
		}
		// Recorded even when nothing played, so the TaskComplete check above sees the last
		// requested name.
		LastAnimName = animName;
		LastAnimTime = Time.time;
	}

	void Update()
	{
		// The shadow follows the hips on X and Z only and keeps its own height.
		if (shadow && hipBone)
		{
			var shadowPos = shadow.position;
			var hipsPos = hipBone.position;
			
			shadowPos.x = hipsPos.x;
			shadowPos.z = hipsPos.z;
			
			shadow.position = shadowPos;
		}

		if (anim)
		{
			//-- in Generic State display items, we cannot be full idle, as few to no animations are in Idle state.
			bool intransition = anim.IsInTransition(0);
							
//				                                    a                                                       b
//								                    [inTransition]                       [inTransition]                  
//			[taskOneShot] -> [taskLoop] -> [batten] -> [taskOneShot] -> [taskLoop] -> [batten] -> (idle (end of animation) )
//				                                     c								  c

			if (currentAnim == ddCharAnims.unset) 
			{					
				//-- good to set visual state here since we know the anim is exiting.
				SetAnim(ddCharAnims.Idle);
				// Reported as a change from unset, so listeners get the first state exactly once.
				currentAnim = ddCharAnims.Idle;
				
				if (OnTransitionEnded != null)				
					OnTransitionEnded(ddCharAnims.unset, currentAnim);
			}
														
			if (intransition)
			{
				// transitionStarted makes OnTransitionStarted fire once per transition rather than
				// every frame.
				if (!transitionStarted)
				{
					// (c)									
					transitionStarted = true;
					if (OnTransitionStarted != null)
						OnTransitionStarted( anim.GetCurrentAnimatorStateInfo(0), anim.GetNextAnimatorStateInfo(0));
				}
			}
			
			if (!intransition && transitionStarted)
			{
				// (c)	
				
				transitionStarted = false;
				// currentAnim becomes the first enum value whose name matches the finished state.
				// If no name matches, currentAnim is unchanged and no event fires.
				foreach (var val in Enum.GetValues(typeof(ddCharAnims)))
				{
					ddCharAnims state = (ddCharAnims)val;
					var info = anim.GetCurrentAnimatorStateInfo(0);
					if (info.IsName(state.ToString()))
					{
						var oldAnim = currentAnim;
						currentAnim = state;
						
						if (currentAnim != oldAnim)							
							if (OnTransitionEnded != null)
								OnTransitionEnded(oldAnim, currentAnim);
						break;
					}
				}
			}
		}
	}
}
