/*
 * Drives weather and time-of-day transitions on top of the day cycle. AddFadeRequest stores
 * requests, UpdateFadeRequests picks one at a time in LateUpdate, and ProcessFadeRequest starts
 * it. A weather request loads a weather prefab asynchronously, then its sky in LoadSky;
 * OnSkyLoaded then starts the fog, renderer and effect fades and the fade timer. A time-of-day
 * request goes straight to LoadSky. The fade timer feeds its ratio to every fader through
 * OnFadeTimerUpdate and ends in OnFadeDone, which clears m_CurrentFadeRequest so the next request
 * can start; a weather timer with a random duration then queues the next weather, chosen by
 * frequency.
 */
using TelraTia.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeatherController : DayCycleController
{
	/// <summary>
	/// Filled with the weather id's asset name to form the key passed to m_WeatherLoader.
	/// </summary>
	private const string WEATHER_KEY_FORMAT = "{0}Weather";
	/// <summary>
	/// Resources path of a sky prefab: the first slot takes the weather's asset name and the second
	/// the time of day's, so each weather and time-of-day pair has its own sky.
	/// </summary>
	private const string SKY_LOADING_KEY_FORMAT = "Prefabs/Scenes/GameScene/Weather/Skies/{0}/{1}";

	/// <summary>
	/// Invoked from OnWeatherChanged with the new weather id once a weather transition completes.
	/// </summary>
	public WeatherController.OnWeatherChangedDelegate m_OnWeatherChangedDelegate;
	private System.Action m_OnPostInitialize;

	[Header("Controllers")]
	[SerializeField]
	protected SkyboxController m_SkyboxController;
	[SerializeField]
	protected WeatherRendererController m_RendererController;
	[SerializeField]
	protected FogController m_FogController;
	[SerializeField]
	protected PlayerSFXController m_PlayerSFXController;

	[Header("Anchors")]
	[SerializeField]
	protected Transform m_WeatherAnchor;

	[Header("")]
	[SerializeField]
	protected ResourceAssetLoader.Loader m_WeatherLoader;

	[Header("Transition Times")]
	[SerializeField]
	protected float m_FadeTime = 3f;
	[SerializeField]
	protected float m_DayChangeTime = 3f;

	private eWeatherId m_CurrentWeatherId = eWeatherId.NONE;
	/// <summary>
	/// Weather id strings mapped to frequency data, used both to choose the next weather and to
	/// size the weather timer; UpdateWeatherFrequencyValues replaces it as a whole.
	/// </summary>
	private Dictionary<string, WeatherFrequency> m_WeatherValues = new Dictionary<string, WeatherFrequency>();
	/// <summary>
	/// Counts down the current weather's duration; when it ends, OnWeatherDone queues the next
	/// weather.
	/// </summary>
	private Timer m_WeatherTimer = new Timer(0f);

	private Timer m_FadeTimer = new Timer(0f);

	/// <summary>
	/// Effect fading out while m_CurrentWeatherEffect fades in; OnWeatherChanged destroys it after
	/// the fade.
	/// </summary>
	private WeatherEffect m_PreviousWeatherEffect;
	private WeatherEffect m_CurrentWeatherEffect;

	private Sky m_PrevSky;
	private Sky m_CurrentSky;

	/// <summary>
	/// At most one pending weather request; AddFadeRequest lets a newer one replace it.
	/// </summary>
	private FadeRequest m_WeatherRequest;
	/// <summary>
	/// Pending day changes in arrival order; UpdateFadeRequests starts them before any pending
	/// weather request.
	/// </summary>
	private Queue<FadeRequest> m_TimeOfDayRequests = new Queue<FadeRequest>();
	/// <summary>
	/// Request in progress; while it is set, no other request starts.
	/// </summary>
	private FadeRequest m_CurrentFadeRequest;

	/// <summary>
	/// While false, the current request is kept but not started; UpdateFadeRequests retries it
	/// every frame.
	/// </summary>
	private bool m_CanTransitionWeather = true;
	/// <summary>
	/// Local pause: holds the weather timer and pending weather requests, while day changes and a
	/// running fade still advance.
	/// </summary>
	private bool m_IsPaused;
	private bool m_IsWaitingOnDynamicSegment;

	public bool CanTransitionWeather
	{
		get { return m_CanTransitionWeather; }
		set { m_CanTransitionWeather = value; }
	}

	public eWeatherId CurrentWeatherId
	{
		get { return m_CurrentWeatherId; }
	}

	public WeatherEffect CurrentWeather
	{
		get { return m_CurrentWeatherEffect; }
	}

	public List<string> PossibleWeather
	{
		// Builds a new list on each call, so changing it leaves the weather values untouched.
		get { return m_WeatherValues.Keys.ToList(); }
	}

	public bool IsPaused
	{
		get { return m_IsPaused; }
		set { m_IsPaused = value; }
	}

	public bool IsWeatherTransitioning
	{
		get { return m_CurrentFadeRequest != null && m_CurrentFadeRequest.WeatherId != null && m_CurrentFadeRequest.IsRunning; }
	}

	public bool IsDayTransitioning
	{
		get { return m_CurrentFadeRequest != null && m_CurrentFadeRequest.TimeOfDay != null && m_CurrentFadeRequest.IsRunning; }
	}

	public bool IsWaitingOnDynamicSegment
	{
		set { m_IsWaitingOnDynamicSegment = value; }
	}

	public event System.Action OnPostInitialize
	{
		add { m_OnPostInitialize += value; }
		remove { m_OnPostInitialize -= value; }
	}

	private void Awake()
	{
		m_FadeTimer.m_OnUpdate += OnFadeTimerUpdate;
		m_FadeTimer.m_OnDone += OnFadeDone;
		// The fade timer's callbacks are attached once here and detached in OnDestroy.
		m_FadeTimer.StartTime = m_FadeTime;

		// Both timers follow the global pause manager; LateUpdate also returns early while it is
		// paused.
		m_FadeTimer.IsHandlingPauseManager = true;
		m_WeatherTimer.IsHandlingPauseManager = true;
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		if (PauseManager.Instance.IsPaused)
		{
			return;
		}

		if (!m_IsPaused)
		{
			m_WeatherTimer.Update();
		}
		UpdateFadeRequests();

		m_FadeTimer.Update();

		// The outgoing and incoming effects both follow the day cycle, so a crossfade stays in
		// step with the time of day.
		if (m_PreviousWeatherEffect != null)
		{
			m_PreviousWeatherEffect.DayCycleUpdate(m_TimeOfDay, TimeOfDayRatio);
		}

		if (m_CurrentWeatherEffect != null)
		{
			m_CurrentWeatherEffect.DayCycleUpdate(m_TimeOfDay, TimeOfDayRatio);
		}
	}

	private void OnDestroy()
	{
		m_FadeTimer.m_OnUpdate = null;
		m_FadeTimer.m_OnDone = null;
	}

	/// <summary>
	/// Sets up the base day cycle and merges frequency values, gathers renderers before
	/// post-initialize listeners run, then resets the position to the origin.
	/// </summary>
	public virtual void Initialize(Dictionary<string, WeatherFrequency> weatherValues, float distanceToCover)
	{
		Initialize(distanceToCover);
		UpdateWeatherFrequencyValues(weatherValues);
		m_RendererController.GatherMutableRenderers();

		if (m_OnPostInitialize != null)
		{
			m_OnPostInitialize();
		}

		transform.position = Vector3.zero;
	}

	public void Clean()
	{
		m_RendererController.Clean();
	}

	public void UpdatePosition()
	{
		// Moves with the frame's transversal movement, while the height is set to the centred
		// world elevation instead of being accumulated.
		Vector3 newPosition = transform.position + FrameUpdateVariables.TransversalMovement;
		newPosition.y = FrameUpdateVariables.CenteredWorldElevation;
		transform.position = newPosition;
	}

	public void StartWeather(bool immediate = true)
	{
		FadeRequest weatherRequest = new FadeRequest();
		weatherRequest.WeatherId = eWeatherId.FINE;
		// With immediate true the fade time is 0, so OnSkyLoaded ends the request without running
		// the fade timer.
		weatherRequest.FadeTime = immediate ? 0f : m_FadeTime;

		AddFadeRequest(weatherRequest);
	}

	public void CycleWeather()
	{
		// Finds where the current weather sits among the keys; if it is absent the index stays 0.
		int weatherIndex = 0;
		for (int individualWeatherIndex = 0; individualWeatherIndex < m_WeatherValues.Keys.Count; individualWeatherIndex++)
		{
			if (m_WeatherValues.ElementAt(individualWeatherIndex).Key == m_CurrentWeatherId.ToString())
			{
				weatherIndex = individualWeatherIndex;
			}
		}

		FadeRequest weatherRequest = new FadeRequest();
		// Steps once with wrap-around: with keys A, B, C and current C at index 2, ++ gives 3 and
		// 3 % 3 = 0 picks A. With no weather values, the modulo divides by zero and throws.
		weatherRequest.WeatherId = (eWeatherId)m_WeatherValues.ElementAt(++weatherIndex % m_WeatherValues.Keys.Count).Key;
		weatherRequest.FadeTime = m_FadeTime;

		AddFadeRequest(weatherRequest);
	}

	public void ClearWeather(float time = 0f, Action onDone = null)
	{
		FadeRequest weatherRequest = new FadeRequest();
		weatherRequest.WeatherId = eWeatherId.FINE;
		weatherRequest.FadeTime = time;
		weatherRequest.OnRequestDone += onDone;

		AddFadeRequest(weatherRequest);
	}

	protected override void TriggerTimeOfDayChange()
	{
		base.TriggerTimeOfDayChange();

		// Day changes are queued only once a weather effect exists, because OnSkyLoaded reads fog
		// and environment colours from it.
		if (m_CurrentWeatherEffect != null)
		{
			FadeRequest dayChangeRequest = new FadeRequest();
			dayChangeRequest.TimeOfDay = m_TimeOfDay;
			dayChangeRequest.FadeTime = m_DayChangeTime;

			AddFadeRequest(dayChangeRequest);
		}
	}

	private void UpdateWeatherFrequencyValues(Dictionary<string, WeatherFrequency> newWeatherValues)
	{
		// Carries the running CurrentProbability over for weathers found in both sets, writing it
		// into the incoming WeatherFrequency objects; weathers missing from the new set are
		// dropped.
		foreach (string key in m_WeatherValues.Keys)
		{
			if (newWeatherValues.Keys.Contains(key))
			{
				newWeatherValues[key].Probability.CurrentProbability = m_WeatherValues[key].Probability.CurrentProbability;
			}
		}

		m_WeatherValues = new Dictionary<string, WeatherFrequency>(newWeatherValues);
	}

	private void AddWeatherRequest(bool immediate = false, Action onDone = null)
	{
		FadeRequest weatherRequest = new FadeRequest();
		// Picked by frequency, or FINE when there are no weather values.
		weatherRequest.WeatherId = (eWeatherId)ChooseNextWeather();
		weatherRequest.FadeTime = immediate ? 0f : m_FadeTime;
		weatherRequest.OnRequestDone += onDone;

		AddFadeRequest(weatherRequest);
	}

	private void TriggerNextWeather(string nextWeather)
	{
		// A request for the weather already shown completes at once; OnFadeDone then restarts the
		// weather timer through OnWeatherChanged.
		if ((string)m_CurrentWeatherId != nextWeather)
		{
			m_CurrentWeatherId = (eWeatherId)nextWeather;
		}
		else
		{
			OnFadeDone();
			return;
		}

		// The old weather's timer is detached and stopped so it cannot queue another weather
		// during this transition; OnWeatherChanged restarts it.
		m_WeatherTimer.m_OnDone = null;
		m_WeatherTimer.Stop();

		ChangeWeather();
	}

	private string ChooseNextWeather()
	{
		if (m_WeatherValues.Count == 0)
		{
			return (string)eWeatherId.FINE;
		}

		Dictionary<string, FrequencyCalculator> possibleWeatherToProbabilities = new Dictionary<string, FrequencyCalculator>();

		foreach (string weatherKey in m_WeatherValues.Keys)
		{
			possibleWeatherToProbabilities.Add(weatherKey, m_WeatherValues[weatherKey].Probability);
		}

		return FrequencyCalculator.ChooseNext(possibleWeatherToProbabilities);
	}

	private void ChangeWeather()
	{
		// The loaded effect already matches the id, so the request completes without reloading.
		if (m_CurrentWeatherEffect != null && m_CurrentWeatherId == m_CurrentWeatherEffect.WeatherId)
		{
			OnFadeDone();
			return;
		}

		// The current effect becomes the outgoing one before the asynchronous load;
		// OnWeatherLoaded then sets the new current effect.
		m_PreviousWeatherEffect = m_CurrentWeatherEffect;
		LoadWeather(m_CurrentWeatherId, OnWeatherLoaded);
	}

	private void UpdateFadeRequests()
	{
		if (m_CurrentFadeRequest == null)
		{
			// Day changes take priority, and the weather slot is emptied as it is taken, so a
			// later weather request can fill it again.
			if (m_TimeOfDayRequests.Count > 0)
			{
				m_CurrentFadeRequest = m_TimeOfDayRequests.Dequeue();
			}
			else if (m_WeatherRequest != null && !m_IsWaitingOnDynamicSegment && !m_IsPaused)
			{
				m_CurrentFadeRequest = m_WeatherRequest;
				m_WeatherRequest = null;
			}
		}
		else if (m_TimeOfDayRequests.Count > 0 || m_WeatherRequest != null)
		{
			// While one request runs and others wait, the fade timer gets this extra Update on top
			// of the one in LateUpdate.
			m_FadeTimer.Update();
		}

		if (m_CurrentFadeRequest != null && !m_CurrentFadeRequest.IsRunning)
		{
			ProcessFadeRequest();
		}
	}

	private void ProcessFadeRequest()
	{
		if (m_CurrentFadeRequest != null && !m_CurrentFadeRequest.IsRunning && m_CanTransitionWeather)
		{
			m_CurrentFadeRequest.IsRunning = true;

			// Time of day is checked first, so a request that carries both values is handled as a
			// sky change.
			if (m_CurrentFadeRequest.TimeOfDay != null)
			{
				this.StartStoppableCoroutine(LoadSky());
			}
			else if (m_CurrentFadeRequest.WeatherId != null)
			{
				TriggerNextWeather((string)m_CurrentFadeRequest.WeatherId);
			}
			else
			{
				// A request with neither value cannot progress, so it is dropped.
				m_CurrentFadeRequest = null;
			}
		}
	}

	private void OnFadeTimerUpdate()
	{
		if (m_PreviousWeatherEffect != null)
		{
			m_PreviousWeatherEffect.OnFadeUpdate(m_FadeTimer.Ratio);
		}

		m_CurrentWeatherEffect.OnFadeUpdate(m_FadeTimer.Ratio);
		m_SkyboxController.OnFadeUpdate(m_FadeTimer.Ratio);
		m_FogController.OnFadeUpdate(m_FadeTimer.Ratio);
		m_RendererController.OnFadeUpdate(m_FadeTimer.Ratio);
	}

	/// <summary>
	/// Effects finish their fades and the faders get the timer's ratio; for weather requests the
	/// weather timer restarts before the request's callback runs and the slot is freed.
	/// </summary>
	private void OnFadeDone()
	{
		if (m_PreviousWeatherEffect != null)
		{
			m_PreviousWeatherEffect.OnFadeDone();
		}

		if (m_CurrentWeatherEffect != null)
		{
			m_CurrentWeatherEffect.OnFadeDone();
		}

		m_SkyboxController.OnFadeUpdate(m_FadeTimer.Ratio);
		m_FogController.OnFadeUpdate(m_FadeTimer.Ratio);
		m_RendererController.OnFadeUpdate(m_FadeTimer.Ratio);

		DestroyPreviousSky();

		if (m_CurrentFadeRequest.WeatherId != null)
		{
			OnWeatherChanged();
		}

		if (m_CurrentFadeRequest.OnRequestDone != null)
		{
			m_CurrentFadeRequest.OnRequestDone();
		}

		m_CurrentFadeRequest = null;
	}

	private void OnWeatherLoaded(string weatherId, GameObject weatherObject)
	{
		// The loaded prefab needs a WeatherEffect in its hierarchy; syncing it to the time of day
		// before it starts gives it the right look from its first frame.
		m_CurrentWeatherEffect = weatherObject.GetComponentInChildren<WeatherEffect>();
		m_CurrentWeatherEffect.Initialize();
		m_CurrentWeatherEffect.DayCycleUpdate(m_TimeOfDay, TimeOfDayRatio);

		if (m_PreviousWeatherEffect != null)
		{
			m_PreviousWeatherEffect.StopEffect(false, null);
		}

		m_CurrentWeatherEffect.StartEffect(false, null);

		// The sky loads after the effect because its key uses the new weather id and OnSkyLoaded
		// reads the new effect's colours.
		this.StartStoppableCoroutine(LoadSky());
	}

	private void OnWeatherChanged()
	{
		if (m_PreviousWeatherEffect != null)
		{
			Destroy(m_PreviousWeatherEffect.gameObject);
			m_PreviousWeatherEffect = null;
		}

		// An unknown id yields no duration, so the next weather is queued at once instead of
		// starting the timer.
		if (m_CurrentWeatherId == null || !m_WeatherValues.ContainsKey((string)m_CurrentWeatherId))
		{
			Debug.LogError("Current Weather Id does not exist in Weather Values. This should not happen.");
			OnWeatherDone();
			return;
		}

		// For example, a DurationRange of (30, 90) draws a length anywhere from 30 to 90.
		float timerLength = UnityEngine.Random.Range(m_WeatherValues[(string)m_CurrentWeatherId].DurationRange.x, m_WeatherValues[(string)m_CurrentWeatherId].DurationRange.y);

		m_WeatherTimer.m_OnDone = OnWeatherDone;
		m_WeatherTimer.Start(timerLength);

		if (m_OnWeatherChangedDelegate != null)
		{
			m_OnWeatherChangedDelegate(m_CurrentWeatherId);
		}
	}

	private void OnWeatherDone()
	{
		AddWeatherRequest();
	}

	private void LoadWeather(eWeatherId weather, System.Action<string, GameObject> onDone = null)
	{
		if (m_WeatherLoader != null)
		{
			string key = GetWeatherLoadingKey(weather);
			// Loads asynchronously, parented under m_WeatherAnchor when it is set and otherwise
			// under this object.
			this.StartStoppableCoroutine(m_WeatherLoader.LoadAndAssignAssetAsChildrenAsync(key, m_WeatherAnchor != null ? m_WeatherAnchor.transform : transform, onDone));
		}
	}

	private string GetWeatherLoadingKey(eWeatherId weather)
	{
		return string.Format(WEATHER_KEY_FORMAT, ((string)weather).EnumToAssetName());
	}

	private void AddFadeRequest(FadeRequest request)
	{
		if (request == null)
		{
			return;
		}

		// A newer weather request replaces the pending one, but the replaced request's callback
		// still runs, so it is not lost.
		if (request.WeatherId != null)
		{
			if (m_WeatherRequest != null && m_WeatherRequest.OnRequestDone != null)
			{
				m_WeatherRequest.OnRequestDone();
			}

			m_WeatherRequest = request;
		}

		// Day changes are queued rather than replaced, so each one plays in order.
		if (request.TimeOfDay != null)
		{
			m_TimeOfDayRequests.Enqueue(request);
		}
	}

	private void DestroyPreviousSky()
	{
		if (m_PrevSky != null)
		{
			// When IsSameSky matches the outgoing and current skies, the outgoing one is destroyed
			// with UnloadAssetsOnDestroy off.
			if (m_PrevSky.IsSameSky(m_CurrentSky))
			{
				m_PrevSky.UnloadAssetsOnDestroy = false;
			}

			GameObject.Destroy(m_PrevSky.gameObject);
		}
	}

	private IEnumerator LoadSky()
	{
		// Clearing any leftover sky first keeps at most the outgoing and the incoming sky alive
		// together.
		DestroyPreviousSky();
		m_PrevSky = m_CurrentSky;

		string skyLoadingKey = string.Format(SKY_LOADING_KEY_FORMAT, ((string)m_CurrentWeatherId).EnumToAssetName(), m_TimeOfDay.ToString().EnumToAssetName());
		ResourceRequest request = Resources.LoadAsync<GameObject>(skyLoadingKey);

		yield return request;

		if (request.asset != null)
		{
			m_CurrentSky = Instantiate(request.asset as GameObject).GetComponent<Sky>();
			m_CurrentSky.transform.SetParent(m_WeatherAnchor != null ? m_WeatherAnchor.transform : transform, false);
			m_SkyboxController.BeginFade(m_CurrentSky);
		}
		else
		{
			Debug.LogError("Could not find sky prefab at path: " + skyLoadingKey);
		}

		// Runs even when the prefab is missing, so the fade still goes ahead and the request can
		// complete.
		OnSkyLoaded();
	}

	private void OnSkyLoaded()
	{
		// FogColors and EnvironmentColors are indexed by time of day, so each effect needs an
		// entry for every time of day it meets.
		m_FogController.BeginFade(m_CurrentWeatherEffect.FogDensity, m_CurrentWeatherEffect.FogColors[m_TimeOfDay]);

		var environmentColoration = m_CurrentWeatherEffect.EnvironmentColors[m_TimeOfDay];
		m_RendererController.BeginFadeToTargetColor(environmentColoration.Color, environmentColoration.AdditiveRatio, environmentColoration.DesaturationRatio);
		m_CurrentWeatherEffect.BeginDayFade();

		if (m_PreviousWeatherEffect != null)
		{
			m_PreviousWeatherEffect.BeginDayFade();
		}

		// Only an immediate weather request skips the timer; a day change always starts it, even
		// with a FadeTime of 0.
		if (m_CurrentFadeRequest.WeatherId != null && m_CurrentFadeRequest.FadeTime <= 0f)
		{
			OnFadeDone();
		}
		else
		{
			m_FadeTimer.Start(m_CurrentFadeRequest.FadeTime);
		}
	}

	private class FadeRequest
	{
		/// <summary>
		/// Set only on day-change requests; otherwise null.
		/// </summary>
		public DayCycleController.eTimeOfDay? TimeOfDay = null;
		/// <summary>
		/// Set on weather requests and null otherwise; ProcessFadeRequest and OnFadeDone branch on
		/// it.
		/// </summary>
		public eWeatherId WeatherId;
		public float FadeTime = 1f;

		/// <summary>
		/// Set when processing starts, so the request is not started twice.
		/// </summary>
		public bool IsRunning = false;
		public Action OnRequestDone = null;
	}

	public delegate void OnWeatherChangedDelegate(eWeatherId currentWeather);
}
