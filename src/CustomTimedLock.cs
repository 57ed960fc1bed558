/*
 * Tracks whether a lock with a fixed unlock time has passed, judged by internet time rather than
 * the device clock. RefreshStatus requests internet time when the network is reachable, and the
 * callbacks only store the time or a timeout flag. Update acts on that stored result each frame:
 * it records the device-to-GMT offset, then either unlocks or starts a countdown whose remaining
 * time is formatted for display. Until a valid time arrives, IsUnlocked stays false and HasExpired
 * reports true. Initialize sets the unlock time and starts the first refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TelraTia.Generic;

public class CustomTimedLock : ViewComponent
{
    /// <summary>
    /// A received time whose year equals this is treated as no valid time: the received flag is
    /// cleared and another request is made.
    /// </summary>
    private const int NULL_DATE_YEAR = 1900;
    private const double TIMEOUT_TIME = 5000d;

	private bool m_IsUnlocked = false;
	private bool m_TimedOut = false;
	private string m_CurrentTimeRemaining = null;

	private DateTime? m_InternetTime = null;
	private DateTime m_UnlockTime;
	private bool m_HasReceivedInternetTime = false;

	public Action<CustomTimedLock> OnInternetTimeReceived;

	private Timer m_CountdownTimer = new Timer(0);

    //==============================
    //      INTERFACE METHODS
    //==============================
    public bool IsUnlocked { get { return m_IsUnlocked && m_HasReceivedInternetTime; } }
	/// <summary>
	/// True when no internet time has been received, so this is not the plain opposite of
	/// IsUnlocked.
	/// </summary>
	public bool HasExpired { get { return !m_HasReceivedInternetTime || m_IsUnlocked; } }
    public string CurrentTimeRemaining { get { return m_CurrentTimeRemaining; } }
	public bool HasInternetTime { get { return m_InternetTime.HasValue; } }
	public DateTime EndTime { get { return m_UnlockTime; } }

	//==============================
	//		   OVERRIDE METHODS
	//==============================
	private void Update()
	{
		// A timeout only sets a flag in its callback; the retry is made here, on the next frame.
		if (m_TimedOut)
		{
			m_TimedOut = false;
			RefreshStatus();
		}

		if (m_InternetTime.HasValue)
		{
			if (m_InternetTime.Value.Year != NULL_DATE_YEAR)
			{
				m_HasReceivedInternetTime = true;

				// The offset lets device time be corrected later: internet 12:00:05 against device
				// 12:00:00 stores +5 s, so DateTime.Now plus it matches internet time.
				SaveManager.Instance.DeviceTimeToGMTDifference = (m_InternetTime.Value - DateTime.Now);

				DateTime currentTime = DateTime.Now.Add(SaveManager.Instance.DeviceTimeToGMTDifference);
				SetStatus(currentTime);

				if (OnInternetTimeReceived != null)
				{
					OnInternetTimeReceived(this);
				}
			}
			else
			{
				m_HasReceivedInternetTime = false;
				RefreshStatus();
			}

			// Cleared so each received time is handled once.
			m_InternetTime = null;
		}

		m_CountdownTimer.Update();
		if (!m_CountdownTimer.IsDone)
		{
			UpdateCountdownText();
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Requests a fresh time when the app resumes, that is, when pauseStatus is false.
		if (!pauseStatus) {
		RefreshStatus();
		}
	}

	//==============================
	//	  PUBLIC INTERFACE METHODS
	//==============================
	public void Initialize(DateTime unlockTime)
	{
		m_UnlockTime = unlockTime;
		RefreshStatus();
	}

	//==============================
	//		PRIVATE METHODS
	//==============================

    public void RefreshStatus()
    {
		// When unreachable, no request is made and the lock stays not unlocked until a later
		// refresh succeeds.
		if (LandanoInternetReachability.Instance.IsInternetReachable)
		{
			NTPTime.RequestInternetTime(OnReceiveInternetTime, OnConnectionTimeOut, TIMEOUT_TIME);
		}
		else
		{
			m_HasReceivedInternetTime = false;
		}
    }

    public override void OnFocusGain()
    {
        base.OnFocusGain();
        RefreshStatus();
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);
        RefreshStatus();
    }

    private void OnConnectionTimeOut()
	{	
		m_TimedOut = true;
	}

	private void OnReceiveInternetTime(DateTime internetTime)
	{
		m_InternetTime = internetTime;
	}

	private void SetStatus(DateTime currentTime)
	{
		if (m_HasReceivedInternetTime)
		{
			// Example: unlock at 10:00:00 and current time 09:58:30 give a 90 s difference, so the
			// countdown starts at 90 and runs OnUnlocked when it finishes.
			if (currentTime > m_UnlockTime)
			{
				OnUnlocked();
			}
			else
			{
				m_IsUnlocked = false;

				TimeSpan difference = m_UnlockTime - currentTime;
				m_CountdownTimer.Start((float)difference.TotalSeconds);
				// Assignment replaces any handler set by an earlier SetStatus.
				m_CountdownTimer.m_OnDone = OnUnlocked;

				UpdateCountdownText();
			}
		}
	}

	private void OnUnlocked()
	{
		//we need a device time in sync before we act on this.
		//If we are unlocked due to the timeout, refresh and "re-lock" until we can confirm it
		if (m_HasReceivedInternetTime)
		{
			m_IsUnlocked = true;
	        m_CurrentTimeRemaining = string.Empty;
		}
		else
		{
			RefreshStatus();
		}
	}

	/// <summary>
	/// Called from Update while the countdown runs and once from SetStatus. Text is set only while
	/// time is left; otherwise it clears the text or asks for a refresh to confirm the unlock.
	/// </summary>
	private void UpdateCountdownText()
    {
	    if (m_CountdownTimer.TimeLeft > 0f)
	    {
	    	m_CurrentTimeRemaining = GenericFunctions.GetFormattedTime(m_CountdownTimer.TimeLeft, true, true);
	    }
		else if (!m_HasReceivedInternetTime || !LandanoInternetReachability.Instance.IsInternetReachable)
		{
			//we don't know when it is unlocked so lets try again
			m_CurrentTimeRemaining = string.Empty;
			RefreshStatus();
		}
		else if (!m_IsUnlocked)
		{
			//catch that last frame delay to show 0 time left
			RefreshStatus();
		}
		else
		{
			m_CurrentTimeRemaining = string.Empty;
		}
    }
}
