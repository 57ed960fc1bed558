/*
 * Provides the shared state for a scrolling screen transition between an upward and a downward
 * target. Initialize takes a direction, stores the two callbacks, picks the start and target
 * transforms, and rebuilds the camera list with the main and GUI cameras. It also hands the
 * current progression state to the progression shader controller. SetTexture puts a screenshot on
 * whichever screenshot renderers are usable and rescales them. Subclasses implement
 * StartTransition and can read the direction, transforms, cameras, interpolation and callbacks
 * that Initialize and SetTexture leave behind.
 */
using System;
using System.Collections.Generic;
using JalriZa.Extensions;
using UnityEngine;

public abstract class BaseTransitionController : MonoBehaviour
{
   public enum eTransitionDirection
   {
      UP,
      DOWN
   }

   // Bundle of info required for each camera
   protected struct sCameraInfo
   {
      public Camera     Camera;
      public float      Scale;
      public Vector3    Offset;

      /// <summary>
      /// Camera-only form gives a neutral entry with a scale of 1 and a zero offset.
      /// </summary>
      public sCameraInfo(Camera camera)
      {
         Camera   = camera;
         Scale    = 1.0f;
         Offset   = Vector3.zero;
      }

      public sCameraInfo(Camera camera, float scale, Vector3 offset)
      {
         Camera   = camera;
         Scale    = scale;
         Offset   = offset;
      }
   }

   [Header("Transition Values")]
   [SerializeField] protected float       m_VerticalScrollSpeed   = 3000.0f;
   [SerializeField] protected float       m_HorizontalScrollSpeed = 0.0f;

   [Header("Upward Target Information")]
   [SerializeField] protected Transform   m_UpwardTarget          = null;
   [SerializeField] protected Renderer    m_UpwardScreenshotRenderer = null;
   
   [Header("Downward Target Information")]
   [SerializeField] protected Transform   m_DownwardTarget        = null;
   [SerializeField] protected Renderer    m_DownwardScreenshotRenderer = null;

   // Progression Shader
   [Header("Progression Shader")]
   [SerializeField] protected ApplyProgressionShader     m_ProgressionShaderController = null;

   protected Texture             m_ScreenshotTexture     = null;
   protected InterpolateValue    m_Interpolation         = new InterpolateValue();

   protected eTransitionDirection m_Direction = eTransitionDirection.DOWN;

   protected Transform            m_StartTransform;
   protected Transform            m_TargetTransform;

   protected Action               m_OnMoveToTarget;
   protected Action               m_OnTransitionComplete;

   protected List<sCameraInfo>    m_Cameras = new List<sCameraInfo>();

   public bool SceneIsLoaded { get; set; }

   public virtual void Initialize(eTransitionDirection direction, Action onMoveToTarget = null, Action onDone = null)
   {
      m_Direction = direction;

      m_OnMoveToTarget = onMoveToTarget;
      m_OnTransitionComplete = onDone;

      // The direction picks both ends. UP runs from the downward target to the upward one, and
      // DOWN runs the other way.
      m_StartTransform = m_Direction == eTransitionDirection.UP ? m_DownwardTarget : m_UpwardTarget;
      m_TargetTransform = m_Direction == eTransitionDirection.UP ? m_UpwardTarget : m_DownwardTarget;

      // Clearing first keeps repeated Initialize calls from piling up cameras. After this step the
      // list starts with the main camera and then the GUI camera. Any AddCamera calls made before
      // Initialize are lost.
      m_Cameras.Clear();
      AddCamera(CameraManager.Instance.MainCamera);
      AddCamera(CameraManager.Instance.GUICamera);

      // The progression shader controller must be assigned, because it is dereferenced with no
      // null check.
      m_ProgressionShaderController.Initialize(AchievementManager.Instance.GetProgressionState());
   }

   public void AddCamera(Camera camera)
   {
      m_Cameras.Add(new sCameraInfo(camera));
   }

   public void AddCamera(Camera camera, float scale, Vector3 offset)
   {
      m_Cameras.Add(new sCameraInfo(camera, scale, offset));
   }

   public void SetTexture(Texture texture)
   {
      // A null texture is ignored, so the previous screenshot and the renderer scales stay as they
      // were.
      if (texture != null)
      {
         m_ScreenshotTexture = texture;

         // Both renderers get the same scale, so the two screenshot quads match in size.
         Vector3 scale = CameraScreenshot.GetScreenshotScale();

         // A renderer that is missing, has no material or is disabled is skipped. When both pass,
         // the same texture is shown on both.
         if (m_UpwardScreenshotRenderer != null && m_UpwardScreenshotRenderer.material != null && m_UpwardScreenshotRenderer.enabled)
         {
            m_UpwardScreenshotRenderer.material.mainTexture = texture;
            m_UpwardScreenshotRenderer.transform.localScale = scale;
         }

         if (m_DownwardScreenshotRenderer != null && m_DownwardScreenshotRenderer.material != null && m_DownwardScreenshotRenderer.enabled)
         {
            m_DownwardScreenshotRenderer.material.mainTexture = texture;
            m_DownwardScreenshotRenderer.transform.localScale = scale;
         }
      }
   }

   public abstract void StartTransition();
}
