/*
 * The three dictionaries keyed by device class each give a typed getter that sends the lookup to
 * GetTierValue. The non-generic pair classes are the entry types that the editable dictionaries
 * are built on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

/// <summary>
/// Values set per device tier in the inspector. A tier without a value takes the first one listed.
/// </summary>
public static class TieredOptimizationDictionaries
{
    [Serializable]
    public struct sFrequencyValues
    {
        public float StartingProbability;
        public int NbCyclesUntilForced;
    }

    [Serializable]
    public class FloatValuePair : SerializableKeyValuePair<TieredOptimizationHelper.eDeviceClass, float> { }

    [Serializable]
    public class OptimizedFloatValues : EditableSerializableDictionary<TieredOptimizationHelper.eDeviceClass, float, FloatValuePair>
    {
        public float GetFloatValue(TieredOptimizationHelper.eDeviceClass deviceClass)
        {
            return GetTierValue(this, deviceClass);
        }
    }

    [Serializable]
    public class FrequencyValuesPair : SerializableKeyValuePair<TieredOptimizationHelper.eDeviceClass, sFrequencyValues> { }

    [Serializable]
    public class OptimizedFrequencies : EditableSerializableDictionary<TieredOptimizationHelper.eDeviceClass, sFrequencyValues, FrequencyValuesPair>
    {
        public sFrequencyValues GetFrequencyValues(TieredOptimizationHelper.eDeviceClass deviceClass)
        {
            return GetTierValue(this, deviceClass);
        }
    }

    [Serializable]
    public class ParticleSystemPair : SerializableKeyValuePair<TieredOptimizationHelper.eDeviceClass, ParticleSystem> { }

    [Serializable]
    public class OptimizedParticleSystems : EditableSerializableDictionary<TieredOptimizationHelper.eDeviceClass, ParticleSystem, ParticleSystemPair>
    {
        public ParticleSystem GetParticleSystem(TieredOptimizationHelper.eDeviceClass deviceClass)
        {
            return GetTierValue(this, deviceClass);
        }
    }

    /// <summary>
    /// Returns the exact tier's value if present. Otherwise it returns the first value the
    /// dictionary enumerates. An empty dictionary gives the default: 0, a zeroed sFrequencyValues
    /// or a null particle system.
    /// </summary>
    private static TValue GetTierValue<TValue>(Dictionary<TieredOptimizationHelper.eDeviceClass, TValue> values, TieredOptimizationHelper.eDeviceClass deviceClass)
    {
        TValue value;
        if (values.TryGetValue(deviceClass, out value))
        {
            return value;
        }

        // This returns on the first pass, so the loop only fetches the first value without needing
        // an index.
        foreach (TValue first in values.Values)
        {
            return first;
        }

        return default(TValue);
    }
}
