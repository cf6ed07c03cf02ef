using UnityEngine;

public class AndroidOnly : MonoBehaviour
{
	public bool destroyIfNotAndroid = false;

	void Awake(){
		
		#if UNITY_IPHONE
		if(destroyIfNotAndroid)
			Destroy(gameObject);
		#endif
	}
	
}
