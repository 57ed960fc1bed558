/*
 * Drives a repeating storm in which a timer waits a random delay, moves the bolt to a random x,
 * then runs a coroutine that fires every sky flash and the bolt a few times before restarting the
 * timer. Initialize must run first, because it prepares all flashes and registers for the
 * lightning obstacle event that OnDestroy unregisters. StopLightning detaches the timer callback
 * and clears every flash at once.
 */
using TelraTia.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightningController : MonoBehaviour
{
	#region Members 

	[Header("Lightning Bolt")]
	[SerializeField] protected LightningBolt m_LightningBolt;
	[Header("Flash")]
	[SerializeField] private LightningFlash m_ForegroundFlash;
	[SerializeField] private List<LightningFlash> m_Flashes;

	[SerializeField] protected float m_MinLightningDelay = 0.5f;
	[SerializeField] protected float m_MaxLightningDelay = 3.0f;
	[SerializeField] protected float m_MinLightningX = -500;
	[SerializeField] protected float m_MaxLightningX = 500;
	[SerializeField] protected int m_MinLightningTriggers = 2;
	[SerializeField] protected int m_MaxLightningTriggers = 4;
	[SerializeField] protected float m_MinLightningTriggerDelay = 0.05f;
	[SerializeField] protected float m_MaxLightningTriggerDelay = 0.1f;

	protected Timer m_LightningTimer = new Timer(0);

	#endregion Members 

	#region Methods 

	/// <summary>
	/// Updates the LightningTimer unless the game is paused
	/// </summary>
	private void Update ()
	{
        if(PauseManager.Instance.IsPaused)
        {
            return;
        }

		m_LightningTimer.Update ();
    }

    private void OnDestroy()
    {
		GameEvents.Unregister (GameEvent.OnLightningObstacleStruck, this);
    }

    public void Initialize()
	{
		m_ForegroundFlash.Initialize ();

		for (int i = 0; i < m_Flashes.Count; ++i)
		{
			m_Flashes [i].Initialize ();
		}

		GameEvents.Register (GameEvent.OnLightningObstacleStruck, this);
    }

	public void StartLightning ()
	{
		// With no bolt assigned the timer is never started, so no timed strikes happen at all.
		if(m_LightningBolt != null)
		{
			m_LightningTimer.IsHandlingPauseManager = true;
			// The handler is added with +=, and StopLightning removes every attached copy by
			// assigning null.
			m_LightningTimer.m_OnDone += OnLightningTimerDone;
			m_LightningTimer.Start (Random.Range (m_MinLightningDelay, m_MaxLightningDelay));
		}
	}

	public void StopLightning()
	{
		// Clearing the callback first means a timer that still finishes cannot start a new burst.
		m_LightningTimer.m_OnDone = null;
		m_LightningTimer.Stop ();
		m_ForegroundFlash.StopFlash ();

		for (int i = 0; i < m_Flashes.Count; ++i) 
		{
			m_Flashes [i].StopFlash ();
		}
	}

	/// <summary>
	/// Generates a random lightning position and start coroutine to "flash" sky
	/// </summary>
	protected void OnLightningTimerDone()
	{
		Vector3 pos = m_LightningBolt.transform.position;
		pos.x = Random.Range (m_MinLightningX, m_MaxLightningX);
		m_LightningBolt.transform.position = pos;
		
		this.StartStoppableCoroutine (LightningCoroutine (), true);
	}

	/// <summary>
	/// Triggers flashes on sky and triggers the bolt. 
	/// </summary>
	/// <returns>The routine.</returns>
	protected IEnumerator LightningCoroutine ()
	{
		// Integer Random.Range excludes its maximum, so the defaults 2 and 4 give either 2 or 3
		// triggers per burst.
		int nbTriggers = Random.Range (m_MinLightningTriggers, m_MaxLightningTriggers);

		for (int i = 0; i < nbTriggers; ++i) 
        	{
			for (int j = 0; j < m_Flashes.Count; ++j) 
			{
				m_Flashes [j].TriggerFlash ();
			}

			m_LightningBolt.Trigger ();

			// Each bolt trigger is followed by a short random pause, 0.05 to 0.1 seconds by
			// default, before the next one.
			yield return new WaitForSeconds( Random.Range (m_MinLightningTriggerDelay, m_MaxLightningTriggerDelay));
		}

		// The next delay is counted from the end of this burst, so bursts never overlap.
		m_LightningTimer.Start (Random.Range (m_MinLightningDelay, m_MaxLightningDelay));
	}

    private void OnLightningObstacleStruck(object sender, params object[] args)
    {
		// The foreground flash is triggered only here, never in the timed bursts.
		m_ForegroundFlash.TriggerFlash ();

		for (int j = 0; j < m_Flashes.Count; ++j) 
		{
			m_Flashes [j].TriggerFlash ();
		}
    }

	#endregion Methods 
}
