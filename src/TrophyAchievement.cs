/*
 * Shows a trophy award. Initialize starts the falling petals (prewarmed when the intro is skipped)
 * and prepares the text blur. It then either bounces the trophy and launches fireworks for the
 * intro, or just starts the glow particles. For the text blur, the shadow and highlight cameras
 * are sized to their renderers and the text is shifted by an offset. A coroutine waits one frame,
 * renders each camera once, shifts the text back, and bounces it when there is no intro. After the
 * trophy bounce, the glow particles start and the god rays fade in.
 */
using System.Collections;
using System.Collections.Generic;

using TelraTia.Extensions;

using JalriZa.Extensions;

using UnityEngine;

public class TrophyAchievement : MonoBehaviour
{
   private const float GOD_RAY_FADE_TIME           = 1.2f;
   private static readonly Vector3 OFFSCREEN_OFFSET    = new Vector3(0.0f, 768.0f, 0.0f);

   [SerializeField] private BouncyScale m_TextBounce        = null;
   [SerializeField] private BouncyScale m_TrophyBounce      = null;
   [SerializeField] private LandanoSprite m_GodRays           = null;

   [Header("Particles")]
   [SerializeField] private ParticleSystem m_FallingPetals = null;
   [SerializeField] private ParticleSystem m_GlowParticles = null;

   [Header("Text Blur")]
   [SerializeField] private Camera m_ShadowCamera      = null;
   [SerializeField] private Transform m_ShadowRenderer = null;

   [SerializeField] private Camera m_HighlightCamera      = null;
   [SerializeField] private Transform m_HighlightRenderer = null;

   //Firework stuff
   [SerializeField] private List<ParticleSystem> m_Fireworks = new List<ParticleSystem>();

   public void Initialize(bool showIntro)
   {
      if (m_FallingPetals != null)
      {
         ParticleSystem.MainModule module = m_FallingPetals.main;
         // Prewarm is on only when the intro is skipped, so the petals appear to be mid-fall
         // straight away.
         module.prewarm = !showIntro;
         m_FallingPetals.Play();
      }

      SetupTextBlur(!showIntro);

      if (showIntro)
      {
         BounceTrophy();

         for (int i = 0; i < m_Fireworks.Count; ++i)
         {
            m_Fireworks[i].Play();
         }
      }
      else if (m_GlowParticles != null)
      {
         m_GlowParticles.Play();
      }
   }

   private IEnumerator CameraRender(bool bounce)
   {
      // Waits one frame before the cameras render once each.
      yield return null;
      if (m_ShadowCamera != null)
      {
         m_ShadowCamera.Render();
      }

      if (m_HighlightCamera != null)
      {
         m_HighlightCamera.Render();
      }

      if (m_TextBounce != null)
      {
         // Undoes the offset added in SetupTextBlur, so the text returns to its place after the
         // cameras have rendered.
         m_TextBounce.transform.localPosition -= OFFSCREEN_OFFSET;

         // If not intro, just bounce it after the blur is done
         if (bounce)
         {
            // Without the intro, the text bounces only after the blur render. With the intro, it
            // is moved back but does not bounce here.
            m_TextBounce.Initialize(true);
            m_TextBounce.StartBounce(null);
         }
      }
   }

   private void SetupTextBlur(bool bounce)
   {
      // Set up Shadow Blur
      if (m_ShadowRenderer != null)
      {
         if (m_ShadowCamera != null)
         {
            // The camera's view matches the renderer's scale. For example, a scale of 4 by 1 gives
            // an orthographic size of 0.5 and an aspect of 4.
            m_ShadowCamera.orthographicSize = m_ShadowRenderer.localScale.y * 0.5f;
            m_ShadowCamera.aspect = m_ShadowRenderer.localScale.x / m_ShadowRenderer.localScale.y;
         }
         else
         {
            // A renderer with no camera is hidden rather than left showing nothing.
            m_ShadowRenderer.gameObject.SetActive(false);
         }
      }

      // Set up Highlight Blur
      if (m_HighlightRenderer != null)
      {
         if (m_HighlightCamera != null)
         {
            m_HighlightCamera.orthographicSize = m_HighlightRenderer.localScale.y * 0.5f;
            m_HighlightCamera.aspect = m_HighlightRenderer.localScale.x / m_HighlightRenderer.localScale.y;
         }
         else
         {
            m_HighlightRenderer.gameObject.SetActive(false);
         }
      }

      if (m_TextBounce != null)
      {
         // The shift is added before the coroutine starts, and CameraRender subtracts it again
         // afterwards.
         m_TextBounce.transform.localPosition += OFFSCREEN_OFFSET;
      }

      StartCoroutine(CameraRender(bounce));
   }

   private void BounceTrophy()
   {
      if (m_GodRays != null)
      {
         // The god rays start out invisible and are faded in only after the trophy bounce ends.
         m_GodRays.Alpha = 0.0f;
      }

      if (m_TrophyBounce != null)
      {
         m_TrophyBounce.Initialize(true);
         m_TrophyBounce.StartBounce(OnBounceDone);
      }
   }

   private void OnBounceDone()
   {
      if (m_GlowParticles != null)
      {
         m_GlowParticles.Play();
      }

      // The fade is started with GOD_RAY_FADE_TIME, 1.2 seconds, and 1.0. It is not null-checked,
      // so m_GodRays must be assigned when the trophy bounces.
      this.StartStoppableCoroutine(m_GodRays.FadeLandanoSprite(GOD_RAY_FADE_TIME, 1.0f), true);
   }
}
