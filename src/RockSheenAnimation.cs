/*
 * Sweeps a sheen across a rock. While active, each frame advances the sheen and moves this object
 * to it; while inactive, the sheen is reset. Once the sheen's x drops below the end x, it
 * deactivates, resets and fires its callback.
 */
using System;
using JalriZa.Extensions;
using UnityEngine;

public class RockSheenAnimation : SheenAnimationBase
{
   private bool      m_IsActive = false;
   private Action    m_OnSheenDone;

   private void Update()
   {
      if (m_IsActive)
      {
         MoveSheen();
         transform.position = m_CurrentSheetPosition;
      }
      else
      {
         ResetSheen();
      }

      if (m_CurrentSheetPosition.x < m_EndAnimationPosition.x)
      {
         OnSheenDone();
      }
   }

   private void OnDestroy()
   {
      m_OnSheenDone = null;
   }

   public void BeginSheen(Action onDone = null)
   {
      m_IsActive = true;
      m_OnSheenDone = onDone;
   }

   private void OnSheenDone()
   {
      m_IsActive = false;
      ResetSheen();
      if (m_OnSheenDone != null)
      {
         m_OnSheenDone();
         // Cleared after it runs, so each BeginSheen callback fires at most once.
         m_OnSheenDone = null;
      }
   }
}
