/*
 * Plays the rock sheens one at a time, in turn. A pause-aware timer waits a random time between
 * the minimum and maximum, then starts the next sheen. That sheen's completion callback restarts
 * the timer, so there is only one gap between each shine.
 */
using System.Collections.Generic;
using UnityEngine;

public class RockShineController : MonoBehaviour
{
   private int m_Index;
   [Header("Time inbetween shines")]
   [SerializeField] private float m_MinTime                                   = 4.0f;
   [SerializeField] private float m_MaxTime                                   = 10.0f;

   [Header("Shines")]
   [SerializeField] private List<RockSheenAnimation> m_Shines                 = new List<RockSheenAnimation>();

   private Timer m_Timer                                                      = new Timer(0.0f);

   private void Awake()
   {
      m_Timer.IsHandlingPauseManager = true;
      m_Timer.m_OnDone += PlayAnimation;
      SetTimer();
   }

   private void Update()
   {
      m_Timer.Update();
   }

   private void OnDestroy()
   {
      m_Timer.m_OnDone -= PlayAnimation;
   }

   private void SetTimer()
   {
      // The float overload of Random.Range picks any value in the range. With the defaults, the
      // wait is somewhere from 4 to 10 seconds.
      float time = UnityEngine.Random.Range(m_MinTime, m_MaxTime);
      m_Timer.StartTime = time;
      m_Timer.Start();
   }

   private void PlayAnimation()
   {
      // The index wraps to 0 after the last sheen. An empty list starts no sheen, so nothing
      // restarts the timer and the cycle stops.
      if (m_Index >= m_Shines.Count)
      {
         m_Index = 0;
      }

      if (m_Shines.Count > 0)
      {
         m_Shines[m_Index].BeginSheen(SetTimer);
         m_Index++;
      }
   }
}
