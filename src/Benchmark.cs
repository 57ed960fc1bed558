using TelraTia.Settings.Configurations;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Benchmark view.
/// Measures rendering speed to pick a quality tier, then goes on to the splash.
/// </summary>
public class Benchmark : View
{
    public enum BenchmarkQuality
    {
        LOW,
        MID,
        HIGH
    };

    /// <summary>
    /// Renders counted within one second. Below 1500 the tier is LOW and otherwise HIGH, so MID is
    /// never chosen here.
    /// </summary>
    private const int LOW_END_BENCHMARK = 1500;
    private const long SECOND = TimeSpan.TicksPerSecond;
    public Material m_Material;

    [SerializeField]
    private Camera m_Camera;

    [SerializeField]
    private GameObject m_Quad;

    private int Score;

    private const string NEXT_VIEW = "Scenes/Flow/Menus/Splash";

    protected override void Start()
    {
        base.Start();

        m_Quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
        m_Quad.transform.position = Vector3.zero;
        m_Quad.GetComponent<MeshRenderer>().material = m_Material;

        // A stored tier above zero, or a benchmark already run this session, skips the test. LOW
        // is stored as zero, so low-tier devices run the benchmark again on each launch.
        if (m_IsDone || UserPreferences.Load<int>("ANDROID_QUALITY", 0) > 0)
        {
            m_IsDone = true;
            Score = 0;
            StartCoroutine(WaitAndStart());
        }
    }

    protected override void OnDestroy()
    {
        Destroy(m_Quad);

        base.OnDestroy();
    }

    void Update()
    {
        if (!m_IsDone)
        {
            m_IsDone = true;
            Score = 0;
            m_Camera.enabled = true;
            long start = DateTime.Now.Ticks;
            // This loop blocks the main thread for a full second on purpose, so every Render call
            // falls inside the timed window.
            while (DateTime.Now.Ticks - start < SECOND)
            {
                m_Camera.Render();
                Score++;
            }
            m_Camera.enabled = false;

            UserPreferences.Save("ANDROID_QUALITY", (int)GetBenchmarkResult());
            StartCoroutine(WaitAndStart());
        }
    }

    /// <summary>
    /// The flag is static, so the benchmark runs at most once per app session, even if this view is
    /// loaded again.
    /// </summary>
    private static bool m_IsDone = false;

    private int GetBenchmarkResult()
    {
        if (Score < LOW_END_BENCHMARK)
        {
            return (int)BenchmarkQuality.LOW;
        }

        return (int)BenchmarkQuality.HIGH;
    }

    IEnumerator WaitAndStart()
    {
        Destroy(m_Quad);

        //Delay before first Splash view. Wait for first splash screen to fade out
        while (FlowManager.Instance.IsBusy)
        {
            yield return null;
        }

        FlowManager.Instance.TriggerAction("GO_TO_SPLASH", null, null, LoadSceneMode.Additive);
    }
}
