/*
 * Extends the transition view with a fairy guide reference and a marketing helper. When the
 * transition moves to its target, it runs the base handling and then plays a zoom sound effect.
 */
using UnityEngine;

public class MainMenuTransitionView : TransitionView
{
   protected const string TRANSITION_SFX                    = "EvR_MM_ZoomDown";
                  
   [Header("Fairy")]
   [SerializeField] protected FairyGuideBehaviour           m_FairyGuide                  = null;

   protected MainMenuMarketing                              m_MainMenuMarketing           = new MainMenuMarketing();

   protected override void OnTransitionMoveToTarget()
   {
      base.OnTransitionMoveToTarget();

      AudioManager.Instance.PlaySFX(TRANSITION_SFX, false, 0.0f, 1.0f);
   }
}
