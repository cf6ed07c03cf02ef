using UnityEngine;

/// <summary>
/// The duck shoot's lives: every missed shot and every duck that gets away costs one and shows its
/// banner for a moment. With none left the hunt goes to its results.
/// </summary>
public class ShotgunBulletMissManager : MonoBehaviour
{
	public static ShotgunBulletMissManager m;

	public GameObject MissText;
	public GameObject FlyAwayText;
	public GameObject TimesUpText;
	/// <summary>One icon per life, shown while that life is left.</summary>
	public GameObject[] lifeIcons = new GameObject[0];
	public float bannerTime = 1.5f;

	// the duck shoot starts with 2 until the gun's extra lives are known
	int lives = 2;
	int livesLeft = 2;

	void Awake()
	{
		m = this;
		MissText.SetActive(false);
		FlyAwayText.SetActive(false);
		TimesUpText.SetActive(false);
	}

	/// <summary>Starts the hunt with this many lives.</summary>
	public void setupMissDisplay(int numLives)
	{
		lives = livesLeft = numLives;
		RefreshLives();
	}

	/// <summary>Gives one lost life back.</summary>
	public void RestoreLifeX()
	{
		livesLeft = Mathf.Min(livesLeft + 1, lives);
		RefreshLives();
	}

	public void ShotMissed()
	{
		FlyAwayText.SetActive(false);
		MissText.SetActive(true);
		CancelInvoke("TurnOffMiss");
		Invoke("TurnOffMiss", bannerTime);
		LoseLife();
	}

	public void DuckFlewAway()
	{
		MissText.SetActive(false);
		FlyAwayText.SetActive(true);
		CancelInvoke("TurnOffFlyAway");
		Invoke("TurnOffFlyAway", bannerTime);
		LoseLife();
	}

	void LoseLife()
	{
		livesLeft--;
		RefreshLives();
		if (livesLeft <= 0)
		{
			HuntController.m.SetStateToResultsDelayed();
		}
	}

	void RefreshLives()
	{
		for (int i = 0; i < lifeIcons.Length; i++)
		{
			lifeIcons[i].SetActive(i < livesLeft);
		}
	}

	void TurnOffMiss()
	{
		MissText.SetActive(false);
	}

	void TurnOffFlyAway()
	{
		FlyAwayText.SetActive(false);
	}
}
