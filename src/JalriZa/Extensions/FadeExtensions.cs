using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;

namespace JalriZa.Extensions
{
    /// <summary>
    /// Coroutine helpers that fade or recolour renderers, sprites and texts. The caller must start
    /// them with StartCoroutine. Most are also called as extension methods of what they fade.
    /// </summary>
    public static class FadeExtensions
    {
        private const string SHADER_PROPERTY_UNDERLAY_COLOR = "_UnderlayColor";

        public static IEnumerator ColorSwap(Renderer renderer, Color targetColor, float timeForSwap, Action onColorSwapComplete = null)
        {
            // Reading renderer.material makes Unity create an instance of the material for this
            // renderer, so only this renderer changes colour. A renderer with no _Color property
            // is skipped and the callback is not called.
            if (renderer != null && renderer.material.HasProperty("_Color"))
            {
                if (timeForSwap > 0f)
                {
                    Color rendererColor = renderer.material.color;

                    // t grows by deltaTime/timeForSwap each frame, so with timeForSwap = 0.5 and
                    // 60 fps it takes about 30 frames. The final frame usually stops short of t =
                    // 1, which is why the target is set exactly after the loop.
                    for (float t = 0f; t < 1f; t += Time.deltaTime / timeForSwap)
                    {
                        AdjustColor(renderer.material, rendererColor, targetColor, t);
                        yield return null;
                    }
                }

                renderer.material.color = targetColor;

                if (null != onColorSwapComplete)
                    onColorSwapComplete();
            }
        }


        public static IEnumerator ColorSwap(List<Renderer> renderers, Color targetColor, float timeForSwap, Action onColorSwapComplete = null)
        {
            // Each distinct material is stored once with {start, target}. Start colours are
            // captured before any lerp, so every frame interpolates from the same origin.
            if (renderers.Count > 0)
            {
                //A list of the materials and their target colors
                Dictionary<Material, Color[]> coloredMaterials = new Dictionary<Material, Color[]>();

                //Check all renderers to make sure they are valid.
                for (int i = 0; i < renderers.Count; i++)
                {
                    // The ContainsKey check stops the same material from being added twice.
                    // Without it, Dictionary.Add would throw.
                    if (renderers[i] != null && renderers[i].material.HasProperty("_Color") && !coloredMaterials.ContainsKey(renderers[i].material))
                    {
                        //add to the materials dictionary
                        coloredMaterials.Add(renderers[i].material, new Color[] { renderers[i].material.color, targetColor });
                    }
                }

                IList<Material> materialKeys = new List<Material>(coloredMaterials.Keys).AsReadOnly();

                if (timeForSwap > 0f)
                {
                    //loop through the renderers and alter the color of their materials
                    for (float t = 0f; t < 1f; t += Time.deltaTime / timeForSwap)
                    {
                        AdjustColor(materialKeys, coloredMaterials, t);

                        yield return null;
                    }
                }

                //Finish color swap to ensure color completion
                for (int i = 0; i < materialKeys.Count; i++)
                {
                    materialKeys[i].color = coloredMaterials[materialKeys[i]][1];
                }
            }

            // Unlike the single-renderer overload, the callback fires even when the list is empty.
            if (null != onColorSwapComplete)
                onColorSwapComplete();
        }


        public static IEnumerator FadeRenderer(this Renderer renderer, float targetAlpha, float timeForFade, Action onFadeComplete = null)
        {
            if (renderer != null && renderer.material.HasProperty("_Color"))
            {
                Color rendererColor = renderer.material.color;
                // Only alpha changes; RGB keeps the material's current colour.
                Color targetColor = rendererColor;
                targetColor.a = targetAlpha;

                if (timeForFade > 0f)
                {
                    for (float t = 0f; t < 1f; t += Time.deltaTime / timeForFade)
                    {
                        AdjustColor(renderer.material, rendererColor, targetColor, t);
                        yield return null;
                    }
                }

                renderer.material.color = targetColor;

                if (null != onFadeComplete)
                    onFadeComplete();
            }
        }


        public static IEnumerator FadeRenderer(this List<Renderer> renderers, float targetAlpha, float timeForFade, Action onFadeComplete = null)
        {
            if (renderers.Count > 0)
            {
                //A list of the materials and their target colors
                Dictionary<Material, Color[]> coloredMaterials = new Dictionary<Material, Color[]>();

                //Check all renderers to make sure they are valid.
                Color targetColor = Color.white;
                for (int i = 0; i < renderers.Count; i++)
                {
                    // Null renderers are skipped here. FadeInRenderer does not check for null, so
                    // a null entry there throws.
                    if(renderers[i] != null)
                    {
                        if(!coloredMaterials.ContainsKey(renderers[i].material) && renderers[i].material.HasProperty("_Color"))
                        {
                            //add to the materials dictionary
                            targetColor = renderers[i].material.color;
                            targetColor.a = targetAlpha;
                            coloredMaterials.Add(renderers[i].material, new Color[] { renderers[i].material.color, targetColor });
                        }

                        // A particle renderer's trail uses a separate material, so it is faded
                        // too.
                        if(renderers[i] is ParticleSystemRenderer)
                        {
                            ParticleSystemRenderer particleSystem = renderers[i] as ParticleSystemRenderer;
                            if(particleSystem.trailMaterial != null && !coloredMaterials.ContainsKey(particleSystem.trailMaterial) && particleSystem.trailMaterial.HasProperty("_Color"))
                            {
                                targetColor = particleSystem.trailMaterial.color;
                                targetColor.a = targetAlpha;
                                coloredMaterials.Add(particleSystem.trailMaterial, new Color[] { particleSystem.trailMaterial.color, targetColor });
                            }
                        }
                    }
                }

                IList<Material> materialKeys = new List<Material>(coloredMaterials.Keys).AsReadOnly();

                if (timeForFade > 0f)
                {
                    //loop through the renderers and alter the color of their materials
                    for (float t = 0f; t < 1f; t += Time.deltaTime / timeForFade)
                    {
                        AdjustColor(materialKeys, coloredMaterials, t);

                        yield return null;
                    }
                }

                //Finish color swap to ensure color completion
                for (int i = 0; i < materialKeys.Count; i++)
                {
                    materialKeys[i].color = coloredMaterials[materialKeys[i]][1];
                }
            }

            if (null != onFadeComplete)
                onFadeComplete();
        }

        public static IEnumerator FadeInRenderer(List<Renderer> renderers, float timeForFade, Action onFadeComplete = null)
        {
            if (renderers.Count > 0)
            {
                //A list of the materials and their target colors
                Dictionary<Material, Color[]> coloredMaterials = new Dictionary<Material, Color[]>();

                //Check all renderers to make sure they are valid.
                Color startColor = Color.white;
                // Each material fades from its current colour with alpha 0 up to that colour. The
                // material is not set to alpha 0 before the first frame, so the first frame can
                // show the full colour.
                for (int i = 0; i < renderers.Count; i++)
                {
                    if (!coloredMaterials.ContainsKey(renderers[i].material) && renderers[i].material.HasProperty("_Color"))
                    {
                        //add to the materials dictionary
                        startColor = renderers[i].material.color;
                        startColor.a = 0f;
                        coloredMaterials.Add(renderers[i].material, new Color[] { startColor, renderers[i].material.color });
                    }

                    if (renderers[i] is ParticleSystemRenderer)
                    {
                        ParticleSystemRenderer particleSystem = renderers[i] as ParticleSystemRenderer;
                        if (particleSystem.trailMaterial != null && !coloredMaterials.ContainsKey(particleSystem.trailMaterial) && particleSystem.trailMaterial.HasProperty("_Color"))
                        {
                            startColor = particleSystem.trailMaterial.color;
                            startColor.a = 0f;
                            coloredMaterials.Add(particleSystem.trailMaterial, new Color[] { startColor, particleSystem.trailMaterial.color });
                        }
                    }

                }

                IList<Material> materialKeys = new List<Material>(coloredMaterials.Keys).AsReadOnly();

                if (timeForFade > 0f)
                {
                    //loop through the renderers and alter the color of their materials
                    for (float t = 0f; t < 1f; t += Time.deltaTime / timeForFade)
                    {
                        AdjustColor(materialKeys, coloredMaterials, t);

                        yield return null;
                    }
                }

                //Finish color swap to ensure color completion
                for (int i = 0; i < materialKeys.Count; i++)
                {
                    materialKeys[i].color = coloredMaterials[materialKeys[i]][1];
                }
            }

            if (null != onFadeComplete)
                onFadeComplete();
        }

        /// <summary>
        /// Sets the alpha of the shared material to the target.
        /// </summary>
        /// <param name="renderers">List of renderers for the shared materials to be adjusted.</param>
        /// <param name="targetAlpha">The target alpha.</param>
        /// <param name="useSharedMaterial">If true the shared material is adjusted.</param>
        public static void SetRendererAlpha(this List<Renderer> renderers, float targetAlpha, bool useSharedMaterial = false)
        {
            for (int i = 0; i < renderers.Count; i++)
            {
                SetRendererAlpha(renderers[i], targetAlpha, useSharedMaterial);
            }
        }

        /// <summary>
        /// Sets the alpha of the shared material to the target.
        /// </summary>
        /// <param name="renderer">Renderer for the shared material to be adjusted.</param>
        /// <param name="targetAlpha">The target alpha.</param>
        /// <param name="useSharedMaterial">If true the shared material is adjusted.</param>
        public static void SetRendererAlpha(this Renderer renderer, float targetAlpha, bool useSharedMaterial = false)
        {
            if (renderer != null)
            {
                Color color = Color.white;

                // The shared material is used by every renderer that references it, so changing it
                // affects all of them. In the editor the change persists to the asset.
                if (useSharedMaterial && renderer.sharedMaterial.HasProperty("_Color"))
                {
                    color = renderer.sharedMaterial.color;
                    color.a = targetAlpha;
                    renderer.sharedMaterial.color = color;
                }
                else if (!useSharedMaterial && renderer.material.HasProperty("_Color"))
                {
                    color = renderer.material.color;
                    color.a = targetAlpha;
                    renderer.material.color = color;
                }
            }
        }

        /// <summary>
        /// Runs the callback even when landanoSprite is null.
        /// </summary>
        public static IEnumerator FadeLandanoSprite(this LandanoSprite landanoSprite, float time, float targetAlpha, Action onFadeComplete = null)
        {
            if (landanoSprite != null)
            {
                Color startColor = landanoSprite.color;
                Color endColor = startColor;
                endColor.a = targetAlpha;
                if (time > 0f)
                {
                    for (float t = 0f; t < 1f; t += Time.deltaTime / time)
                    {
                        landanoSprite.color = Color.Lerp(startColor, endColor, t);
                        yield return null;
                    }
                }
                landanoSprite.color = endColor;
            }
            if (null != onFadeComplete)
                onFadeComplete();
        }

        public static IEnumerator FadeLandanoSprites(this List<LandanoSprite> landanoSprites, float time, float targetAlpha, Action onFadeComplete = null)
        {
            if (landanoSprites != null && landanoSprites.Count > 0)
            {
                Dictionary<LandanoSprite, Color> colorDictionary = new Dictionary<LandanoSprite, Color>();
                for(int i = 0; i < landanoSprites.Count; ++i)
                {
                    // Add throws if the same sprite appears twice in the list.
                    colorDictionary.Add(landanoSprites[i], landanoSprites[i].color);
                }

                Color tempColor = Color.white;
                if (time > 0f)
                {
                    for (float t = 0f; t < 1f; t += Time.deltaTime / time)
                    {
                        for(int i = 0; i < landanoSprites.Count; ++i)
                        {
                            // The lerp target takes RGB from the sprite's current colour each
                            // frame while the start colour stays fixed. The final step restores
                            // the stored RGB with the target alpha.
                            tempColor = landanoSprites[i].color;
                            tempColor.a = targetAlpha;
                            landanoSprites[i].color = Color.Lerp(colorDictionary[landanoSprites[i]], tempColor, t);
                        }
                        
                        yield return null;
                    }
                }

                for (int i = 0; i < landanoSprites.Count; ++i)
                {
                    tempColor = colorDictionary[landanoSprites[i]];
                    tempColor.a = targetAlpha;
                    landanoSprites[i].color = tempColor;
                }
            }
            if (null != onFadeComplete)
                onFadeComplete();
        }
        public static IEnumerator FadeTextMeshPro(this TextMeshPro tmp, float time, float alpha, Action onDone = null)
        {
            if(tmp != null)
            {
                Color baseColor = tmp.color;
                // The underlay colour is read from fontMaterial, which is an instance, and written
                // through material. TextMesh Pro returns the same instance for both once it
                // exists.
                Color underlayColor = tmp.fontMaterial.GetColor(SHADER_PROPERTY_UNDERLAY_COLOR);
                Color temp = Color.white;

                if (time > 0f)
                {
                    for (float t = 0f; t < 1f; t += Time.deltaTime / time)
                    {
                        temp = baseColor;
                        // Base alpha and underlay alpha both move to the same alpha value, each
                        // from its own start.
                        temp.a = Mathf.Lerp(baseColor.a, alpha, t);
                        tmp.color = temp;

                        temp = underlayColor;
                        temp.a = Mathf.Lerp(underlayColor.a, alpha, t);
                        tmp.material.SetColor(SHADER_PROPERTY_UNDERLAY_COLOR, temp);

                        yield return null;
                    }
                }
                temp = baseColor;
                temp.a = alpha;
                tmp.color = temp;

                temp = underlayColor;
                temp.a = alpha;
                tmp.material.SetColor(SHADER_PROPERTY_UNDERLAY_COLOR, temp);

                if (null != onDone)
                    onDone();
            }
        }
        /// <summary>
        /// Fades the text meshes to the target alpha after a delay.
        /// </summary>
        public static IEnumerator FadeTextMesh(List<TextMesh> texts, float delay, float alpha, float time)
        {
            if (texts != null && texts.Count > 0)
            {
                //delay
                if (delay > 0f)
                {
                    // The delay uses the same frame-stepped loop, so it lasts about delay seconds
                    // in scaled time.
                    for (float t = 0f; t < 1f; t += Time.deltaTime / delay)
                    {
                        yield return null;
                    }
                }
                //Create start alpha list for each text
                List<float> startAlphas = new List<float>();
                for (int i = 0; i < texts.Count; i++)
                    startAlphas.Add(texts[i].color.a);

                //Fade texts
                Color textColor = Color.white;
                if (time > 0f)
                {
                    for (float t = 0f; t < 1f; t += Time.deltaTime / time)
                    {
                        for (int i = 0; i < texts.Count; i++)
                        {
                            textColor = texts[i].color;
                            // LerpUnclamped gives the same result here because t stays below 1
                            // inside the loop.
                            textColor.a = Mathf.LerpUnclamped(startAlphas[i], alpha, t);
                            texts[i].color = textColor;
                        }
                        yield return null;
                    }
                }

                //Set texts to target near end of the function so if it doesn't make the target alpha it is correct
                for (int i = 0; i < texts.Count; i++)
                {
                    textColor = texts[i].color;
                    textColor.a = alpha;
                    texts[i].color = textColor;
                }
            }
        }

        public static IEnumerator FadeTextMesh(this TextMesh textMesh, float delay, float alpha, float time)
        {
            if (textMesh != null)
            {
                //delay
                if (delay > 0f)
                {
                    for (float t = 0f; t < 1f; t += Time.deltaTime / delay)
                    {
                        yield return null;
                    }
                }

                //start fade
                Color textColor = textMesh.color;
                float startAlpha = textColor.a;
                if (time > 0f)
                {
                    for (float t = 0f; t < 1f; t += Time.deltaTime / time)
                    {
                        textColor.a = Mathf.Lerp(startAlpha, alpha, t);
                        textMesh.color = textColor;

                        yield return null;
                    }
                }

                //Set mesh to target near end of the function so if it doesn't make the target alpha it is correct
                textColor.a = alpha;
                textMesh.color = textColor;
            }
        }

        /// <summary>
        /// Convenience for adjusting the color of a material.
        /// </summary>
        /// <param name="material">The material being adjusted.</param>
        /// <param name="originalColor">The original color of the material.</param>
        /// <param name="targetColor">The target color.</param>
        /// <param name="ratio">How far the color shift is.</param>
        private static void AdjustColor(Material material, Color originalColor, Color targetColor, float ratio)
        {
            if (material != null)
            {
                Color lerpColor = new Color(
                    Mathf.Lerp(originalColor.r, targetColor.r, ratio),
                    Mathf.Lerp(originalColor.g, targetColor.g, ratio),
                    Mathf.Lerp(originalColor.b, targetColor.b, ratio),
                    Mathf.Lerp(originalColor.a, targetColor.a, ratio)
                );

                material.color = lerpColor;
            }
        }

        /// <summary>
        /// Convenience for adjusting the color of a material.
        /// </summary>
        /// <param name="material">The material being adjusted.</param>
        /// <param name="colors">Array containing colors. [0] = original color, [1] = target color.</param>
        /// <param name="ratio">How far the color shift is.</param>
        private static void AdjustColor(Material material, Color[] colors, float ratio)
        {
            // colors must have at least two entries: [0] is the start and [1] is the target.
            if (material != null)
                AdjustColor(material, colors[0], colors[1], ratio);
        }

        /// <summary>
        /// Adjust the color of materials based on a readonly list of material keys.
        /// </summary>
        /// <param name="materialKeys">readonly list of materials.</param>
        /// <param name="coloredMaterials">A dictionary of materials and color information. [0] = original color, [1] = target color.</param>
        /// <param name="ratio">How far the color shift is.</param>
        private static void AdjustColor(IList<Material> materialKeys, Dictionary<Material, Color[]> coloredMaterials, float ratio)
        {
            for (int i = 0; i < materialKeys.Count; i++)
            {
                AdjustColor(materialKeys[i], coloredMaterials[materialKeys[i]], ratio);
            }
        }
    }
}
