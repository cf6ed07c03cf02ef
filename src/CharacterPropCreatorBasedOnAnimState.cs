using UnityEngine;

/// <summary>
/// Puts a prop in the character's hands for the animation it plays: entering a state creates the
/// prop named after that state (if there is one) at the hips, leaving it removes the prop.
/// </summary>
public class CharacterPropCreatorBasedOnAnimState : MonoBehaviour
{
	public GameObject[] props;

	ddCharacterModel model;
	GameObject currentProp;

	public void Setup(ddCharacterModel characterModel)
	{
		model = characterModel;
		model.OnTransitionEnded += OnAnimChanged;
	}

	void OnAnimChanged(ddCharAnims from, ddCharAnims to)
	{
		if (currentProp)
			Destroy(currentProp);
		currentProp = null;

		foreach (GameObject prop in props)
		{
			if (prop && prop.name == to.ToString())
			{
				currentProp = (GameObject)Instantiate(prop);
				currentProp.transform.parent = model.hipBone ? model.hipBone : model.transform;
				currentProp.transform.localPosition = Vector3.zero;
				currentProp.transform.localRotation = Quaternion.identity;
			}
		}
	}

	void OnDestroy()
	{
		if (model)
			model.OnTransitionEnded -= OnAnimChanged;
	}
}
