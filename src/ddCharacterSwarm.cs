using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One tappable swarm character that wanders the park and is collected by the event manager on
/// release.
/// </summary>
public class ddCharacterSwarm : MonoBehaviour 
{
	[NonSerialized]
	public static bool debug = false;

	public static bool clickable = true;				// locks out all tapping
	public static Action<ddCharacterSwarm> OnClickedCallbackStatic;
	public Action<ddCharacterSwarm> OnClickedCallback;	// action to client.

	// tap down pos/time used to ignore swiping
	const float 			maxTouchDeltaB4Cancel = .09f ;
	
	static float 			VOVolume;
	static bool               isVOChanged = false;
	
	internal ViewableItem 	data;
	
	internal ddCharState 	state;

	public Collider         secondaryCollider;   // trigger volume
	
    internal ddCharacterModel model;

	internal ParkWalkerScript npcWalkScript;
	
	internal bool			renderersEnabled;
	internal bool			modelActive;
	
	internal bool			thisClickable;
	
	internal GameObject		shadowProjector;
	
	AudioClip               OnTapClip; 
	AudioClip               OnActionClip;
	
	int                     TapAudioIndex;      // used to play audio files in sequence . so repeat will not occur.
	int                     ActionAudioIndex;   //used to play audio files in sequence . so repeat will not occur.
	
	internal bool mPressed = false;
	private Vector2 mouseDownPos;
	
	// zomID is used to give each instance a unique name
	public static int zomID = 0;
	private Transform shadowProjectorTransform;
	
	private Transform hipBone;
	
	///////////////////////// Methods /////////////////////////
	public void Setup( ViewableItem Data )
	{
		data = Data;
		// zomID is static and only ever increments, so every instance gets a distinct name.
		name = "(SWARM_" + zomID + ")" +  data["Display Name"];
		zomID++;
		
		// reset our rotation on spawn
		transform.eulerAngles = new Vector3(0, 225, 0);
		
		/*
		 * 	Find references to required parts.
		 */
		npcWalkScript = GetComponent<ParkWalkerScript>();
		// Kept disabled until SetupModel has initialised it.
		npcWalkScript.enabled = false;

		// override clickable - debug override.
		thisClickable = true;
		
		renderersEnabled = modelActive = true;

		SetupModel();

		VOVolume = Client.GetFloat(Plugins.m.VOVolumePref, 1);
        
        // Leaving up to the walker script finding its own animations
        Vector3 destination = npcWalkScript.GetRandomDestination();

        // This second Wander call supplies a random destination; SetupModel entered Wander without
        // one.
        npcWalkScript.SetState( ParkWalkerScript.WalkerState.Wander, new SerializableSortedStrings(new string[] { "Destination", destination.Serialize() }) );

        npcWalkScript.swarmer = true;
       

	}
	
	void OnDestroy()
	{

	}

	void SetupModel()
	{
       
		// The following lines assume CreateModel returned a model.
		model = ddCharacterModel.CreateModel(data, transform, false);
		npcWalkScript.model = model;
		hipBone = model.hipBone;

		//-- setup dynamic shadow
		shadowProjectorTransform = transform.FindRecursive("Blob_Shadow");
		if (shadowProjectorTransform)
		{
			shadowProjector = shadowProjectorTransform.gameObject;
		}
		
		Vector3 vec = model.transform.localEulerAngles;
		// Only yaw is kept from the model's rotation.
		vec.x = vec.z = 0;
		model.transform.localEulerAngles = vec;
		
		
		npcWalkScript.Init();
		npcWalkScript.enabled = true;
		
		npcWalkScript.SetState (  ParkWalkerScript.WalkerState.Wander );
	}

	public void SetState( ddCharState newState, SerializableSortedStrings stateData = null )
	{
		if (debug)
		{
			Debug.Log( string.Format(Time.realtimeSinceStartup + "\tSet State from {0} to {1} on {2} {3}", state, newState, name, stateData != null ? stateData.ToString() : string.Empty), this);
		}
			
		switch (state)
		{
			case ddCharState.Idle:
			break;
			
			case ddCharState.DoingTask:
			break;
		}
		
		state = newState;
		
		switch (state)
		{
			case ddCharState.Idle:
			{
			}
			break;
			
			case ddCharState.DoingTask:
			{
			}
			break;	
		}
	}

	public void SetRenderersEnabled(bool visible)
	{
		renderersEnabled = visible;		
		
		// The projector is shown only when both renderersEnabled and modelActive are true.
		// shadowProjector is set only if Blob_Shadow was found.
		shadowProjector.SetActive( renderersEnabled && modelActive );
		
		//-- renders all the renderers that are not part of the onboard model.
		var renderers = GetComponentsInChildren<Renderer>();
		foreach (var r in renderers)
			r.enabled = visible;

		//-- render off all the children that are a part of the onboard model.
		SpawnPrefab.SetChildrenRenderersEnabled( gameObject, visible );
	}

	public void SetModelActive(bool visible)
	{
		modelActive = visible;
		
		shadowProjector.SetActive( renderersEnabled && modelActive );
		
		model.SetActive(visible);
	}
	
	void OnDrag(Vector2 delta)
	{
	}
	
	void OnPress (bool isPressed)
	{
		// Any guard that fails stops the press before the callbacks or collection run.
		if (MainControlScript.parkSceneController.parkState != ParkSceneScript.ParkSceneStates.Normal)
			return;
		
		//don't tap if clicking or swiping for lockpicker
        if (!clickable )
            return;
		
		//-- this is an animal crossing tap prevention so we can still get the baseParkController to treat this as clickable
		//-- yet, not tappable as a viewable item.
		if (!thisClickable)
            return;
		
		// Both callbacks fire on press and on release, before the enabled and data checks.
		if (OnClickedCallback != null)
		{
			OnClickedCallback(this);
		}
		
		if (OnClickedCallbackStatic != null)
		{
			OnClickedCallbackStatic(this);
		}
		
		if (enabled && data != null)
		{
			// Collection happens only on a release that follows a press, so a repeated release
			// does not collect twice.
			var diff = mPressed != isPressed;
			
			mPressed =  isPressed;

			if(diff && !isPressed) {
				zombieEventManager.m.collectZombie(this.gameObject);
			}

			if (isPressed)
			{
				mouseDownPos = UICamera.lastTouchPosition;
			}
		}
	}
	
	public void Destroy()
	{
		GameObject.Destroy(gameObject);
	}
				
	void Update()
	{
		if (hipBone)
		{
			var hipsPos = hipBone.position;
			if (shadowProjectorTransform)
			{
				var shadowPos = shadowProjectorTransform.position;
				
				shadowPos.x = hipsPos.x;
				shadowPos.z = hipsPos.z;
				
				shadowProjectorTransform.position = shadowPos;
			}

			// The trigger volume tracks the hips on X and Z so taps land on the moving body.
			if (secondaryCollider)
			{
				Vector3 pos = secondaryCollider.transform.position;
				pos.x = hipsPos.x;
				pos.z = hipsPos.z;
				secondaryCollider.transform.position = pos;
			}
		}
	} // Update
	
	#region Asset Support
	public void PlayOnTapAudio()
	{
		Transform chtrans = model.transform.FindChild(data["Prefab"] + "(Clone)");
		AssetResources ar = chtrans.GetComponent<AssetResources>();
		List<string> AudioFiles10c = ar.AudioFilesOnTap;
		if(AudioFiles10c != null)
		{
			if(AudioFiles10c.Count > 0)
			{
                // The index advances before playing. With 3 files the order is 1, 2, 0, 1 and so
                // on; with one file it stays 0.
                TapAudioIndex = TapAudioIndex >= AudioFiles10c.Count-1 ? 0 : TapAudioIndex+1;  // for rotation of audio files.
				
				AudioSource sourceToUse = Camera.main.gameObject.GetComponent<AudioSource>();
				if (sourceToUse == null)
				{
					sourceToUse = Camera.main.gameObject.AddComponent<AudioSource>();
				}
				// VOVolume is applied only after SetVOVol has been called. Until then the shared
				// camera AudioSource keeps its existing volume.
				if(isVOChanged)
				{
					sourceToUse.volume = VOVolume;	
				}
				OnTapClip = (AudioClip)Resources.Load("Audio Files/" + AudioFiles10c[TapAudioIndex], typeof(AudioClip));
				if(OnTapClip != null)
				{
					sourceToUse.PlayOneShot(OnTapClip);	
					// The clip is unloaded one second after its length has elapsed.
					Invoke("DestroyTapClip",OnTapClip.length + 1.0f);
				}
			}
		}
	}
	
	public void PlayOnActionAudio()
	{
		
		Transform chtrans = model.transform.FindChild(data["Prefab"] + "(Clone)");
		AssetResources ar = chtrans.GetComponent<AssetResources>();
		List<string> AudioFiles10c = ar.AudioFilesOnAction;
		if(AudioFiles10c != null)
		{
			if(AudioFiles10c.Count > 0)
			{
                ActionAudioIndex = ActionAudioIndex >= AudioFiles10c.Count-1 ? 0 : ActionAudioIndex+1; //Frog was the first one to have two audio clips for different actions and hence they are used.
				
				AudioSource sourceToUse = Camera.main.gameObject.GetComponent<AudioSource>();
				if (sourceToUse == null)
				{
					sourceToUse = Camera.main.gameObject.AddComponent<AudioSource>();
				}
				OnActionClip = (AudioClip)Resources.Load("Audio Files/" + AudioFiles10c[ActionAudioIndex], typeof(AudioClip));
				if(OnActionClip != null)
				{
					sourceToUse.PlayOneShot(OnActionClip);	
					Invoke("DestroyActionClip",OnActionClip.length + 1.0f);
				}
			}
		}
	}

	/// <summary>
	/// Static, so the volume applies to every swarm character on its next tap.
	/// </summary>
	public static void SetVOVol(float stepValue)
	{
		VOVolume = stepValue;
		isVOChanged  =  true;
	}
    private void DestroyTapClip()
    {
        if (OnTapClip != null)
        {
            Resources.UnloadAsset(OnTapClip);
            OnTapClip = null;
        }
    }
 
    private void DestroyActionClip()
    {
        if (OnActionClip != null)
        {
            Resources.UnloadAsset(OnActionClip);
            OnActionClip = null;
        }
    }
		#endregion
}
