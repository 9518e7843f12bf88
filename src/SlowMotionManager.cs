using UnityEngine;

/// <summary>
/// Slows the game down for hits and highlights: time holds at slowScale, then eases back to normal
/// speed. Runs on unscaled time, scales the physics step with time, and leaves time alone while
/// the pause menu holds it.
/// </summary>
public class SlowMotionManager : MonoBehaviour
{
	/// <summary>
	/// Off stops every slowdown that is not forced through with always (a debug toggle).
	/// </summary>
	public bool canSlow = true;
	public float slowScale = 0.2f;
	/// <summary>
	/// Real seconds StopTime freezes the game for.
	/// </summary>
	public float stopTimeLength = 0.06f;

	bool slowing;
	// Set while this has time changed, so normal speed is put back once when it ends.
	bool timeChanged;
	float slowEnd;
	float returnEnd;
	float freezeEnd;

	/// <summary>
	/// Holds slowScale for slowTime real seconds, then eases back to 1 over returnTime. A running
	/// slowdown is only replaced when force is set; always ignores canSlow; stopTime freezes the
	/// game first, as a ball hit does.
	/// </summary>
	public void SlowDown (float slowTime, float returnTime, bool force = false, bool always = false, bool stopTime = false)
	{
		if (!canSlow && !always)
			return;
		if (slowing && !force)
			return;

		slowing = true;
		slowEnd = Time.unscaledTime + slowTime;
		returnEnd = slowEnd + returnTime;

		if (stopTime)
			StopTime();
	}

	/// <summary>
	/// The short slowdown after a kill or a trick shot.
	/// </summary>
	public void QuickSlowDown ()
	{
		SlowDown(0.3f, 0.3f);
	}

	/// <summary>
	/// Challenge moments that must be seen: always slows, and replaces a quicker slowdown.
	/// </summary>
	public void HighlightSlowdown ()
	{
		SlowDown(1f, 1f, true, true);
	}

	/// <summary>
	/// The whale landing: a long hold with a slow return.
	/// </summary>
	public void SpartaSlowDown ()
	{
		SlowDown(1.25f, 1.5f, true, true);
	}

	/// <summary>
	/// Freezes the game for stopTimeLength real seconds on impact; a slowdown started in the same
	/// moment takes over afterwards.
	/// </summary>
	public void StopTime ()
	{
		if (!canSlow)
			return;
		freezeEnd = Time.unscaledTime + stopTimeLength;
	}

	void Update ()
	{
		if (MenuManager.menuManager.pauseMenu.pauseEnabled)
			return;

		bool freezing = Time.unscaledTime < freezeEnd;
		if (!slowing && !freezing && !timeChanged)
			return;

		float scale = 1f;
		if (slowing)
		{
			if (Time.unscaledTime < slowEnd)
			{
				scale = slowScale;
			}
			else if (Time.unscaledTime < returnEnd)
			{
				scale = Mathf.Lerp(slowScale, 1f, (Time.unscaledTime - slowEnd) / (returnEnd - slowEnd));
			}
			else
			{
				slowing = false;
			}
		}
		// Not quite zero, so the physics step stays above zero.
		if (freezing)
			scale = 0.01f;

		timeChanged = slowing || freezing;
		Time.timeScale = scale;
		Time.fixedDeltaTime = 0.02f * scale;
	}
}
