/*
 * Applies the configured animation state and variations to a character model once, then destroys
 * its own game object.
 */
using UnityEngine;

public class GenericCharacterDialogAction : MonoBehaviour {
	public ddCharAnims animationState = ddCharAnims.Emote;
	public ddCharAnimVariationData[] animationVariation;
	internal ddCharacterModel Char;
	
	public virtual void Setup( ddCharacterModel ddCharModel ) {
		Char = ddCharModel;
		 
        Char.SetAnim( animationState, animationVariation );
		
		
		// Setup is single-use; the object is gone afterwards.
		Destroy( this.gameObject );
	}
}
