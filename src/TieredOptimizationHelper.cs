using TelraTia.Settings.Configurations;
using UnityEngine;

/// <summary>
/// The device's quality tier, from the benchmark's result, and the hook that applies it.
/// </summary>
public static class TieredOptimizationHelper
{
    private const string QUALITY_KEY = "ANDROID_QUALITY";

    public enum eDeviceClass
    {
        HIGH_END,
        MID_END,
        LOW_END,
        LOW_END_ANDROID
    }

    /// <summary>
    /// The tier the benchmark stored (high until it has run); a low tier on Android is LOW_END_ANDROID.
    /// </summary>
    private static eDeviceClass GetDeviceClass()
    {
        switch ((Benchmark.BenchmarkQuality)UserPreferences.Load(QUALITY_KEY, (int)Benchmark.BenchmarkQuality.HIGH))
        {
            case Benchmark.BenchmarkQuality.LOW:
                return Application.platform == RuntimePlatform.Android ? eDeviceClass.LOW_END_ANDROID : eDeviceClass.LOW_END;
            case Benchmark.BenchmarkQuality.MID:
                return eDeviceClass.MID_END;
            default:
                return eDeviceClass.HIGH_END;
        }
    }

    /// <summary>
    /// Calls the target's optimization for the device's tier.
    /// </summary>
    public static void Optimize(this ITieredOptimization target)
    {
        switch (GetDeviceClass())
        {
            case eDeviceClass.LOW_END_ANDROID:
                target.LowEndAndroidOptimization();
                break;
            case eDeviceClass.LOW_END:
                target.LowEndOptimization();
                break;
            case eDeviceClass.MID_END:
                target.MidEndOptimization();
                break;
            default:
                target.HighEndOptimization();
                break;
        }
    }
}
