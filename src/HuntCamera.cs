using UnityEngine;

/// <summary>
/// The hunter's camera: dragging aims it while playing, shots kick it up (recoil), dodges lean it aside,
/// the scope narrows its view, and in slow motion it follows the bullet.
/// </summary>
public class HuntCamera : MonoBehaviour
{
	public enum cameraModes
	{
		idle,
		playing
	}

	public enum dodgeTypes
	{
		lean,
		leanBlock
	}

	public static HuntCamera m;

	[HideInInspector]
	public cameraModes camMode;
	public dodgeTypes dodgeType;
	/// <summary>Set once the opening zoom onto the hunt is over.</summary>
	[HideInInspector]
	public bool finishedZoom;
	/// <summary>Where the gun is held.</summary>
	public GameObject hands;
	/// <summary>The hunter's body (its animations run with the game's time).</summary>
	public GameObject player;
	/// <summary>Degrees turned per pixel dragged.</summary>
	public float lookSpeed = 0.1f;
	public float dodgeAngle = 15f;

	Vector3 aim;
	float recoil;
	float lean;
	float dodgeTimeLeft;
	float zoom = 1f;
	float baseFov;
	Projectile sloMoTarget;

	void Awake()
	{
		m = this;
		aim = transform.localEulerAngles;
	}

	void Update()
	{
		if (camMode == cameraModes.playing && INPUT.m != null)
		{
			// a scope turns the view slower
			aim.x -= INPUT.m.dragXY.y * lookSpeed / zoom;
			aim.y += INPUT.m.dragXY.x * lookSpeed / zoom;
		}
		recoil = Mathf.Lerp(recoil, 0f, Time.deltaTime * 8f);
		if (dodgeTimeLeft > 0f)
		{
			dodgeTimeLeft -= Time.deltaTime;
			HuntController.m.dodgeTimer = Mathf.Max(dodgeTimeLeft, 0f);
			if (dodgeTimeLeft <= 0f)
			{
				lean = 0f;
			}
		}
		if (sloMoTarget != null)
		{
			transform.LookAt(sloMoTarget.transform);
		}
		else
		{
			transform.localEulerAngles = new Vector3(aim.x - recoil, aim.y, lean);
		}
	}

	/// <summary>Leans aside (or, blocking, braces in place) for time seconds; returns how long the dodge lasts.</summary>
	public float doDodge(bool right, float time, bool block)
	{
		lean = block ? 0f : (right ? -dodgeAngle : dodgeAngle);
		dodgeTimeLeft = time;
		return time;
	}

	/// <summary>Kicks the view up by amount degrees; it settles back over a moment.</summary>
	public void doWeaponRecoil(float amount)
	{
		recoil += amount;
	}

	/// <summary>Looks through the scope of the gun in hand.</summary>
	public void ScopeOn()
	{
		if (zoom == 1f)
		{
			baseFov = camera.fieldOfView;
		}
		zoom = Mathf.Max(HuntController.m.currentWeapon.maxZoom, 1f);
		camera.fieldOfView = baseFov / zoom;
	}

	public void ScopeOff()
	{
		if (zoom != 1f)
		{
			camera.fieldOfView = baseFov;
			zoom = 1f;
		}
	}

	public void StartSloMo(Projectile proj)
	{
		sloMoTarget = proj;
	}

	public void StopSloMo()
	{
		sloMoTarget = null;
	}
}
