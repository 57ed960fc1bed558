// Stand-in for the Chartboost ads SDK (ChartboostSDK): only the interstitial-shown event, never raised here.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class Chartboost : MonoBehaviour
    {
        public static event Action<CBLocation> didDisplayInterstitial;
    }

    public sealed class CBLocation
    {
        private readonly string m_Name;

        private CBLocation(string name) { m_Name = name; }

        public static CBLocation locationFromName(string name) { return new CBLocation(name); }

        public override string ToString() { return m_Name; }
    }
}
