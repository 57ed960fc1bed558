using UnityEngine;
using JalriZa.Extensions;

/// <summary>
/// Dialog view that fits text through BoundedText when the text object has one.
/// </summary>
public class ExtendedDialogView : DialogView
{
    /// <summary>
    /// Overridden method used to set the text.
    /// </summary>
    /// <param name="textMesh">Text mesh receiving the text.</param>
    /// <param name="text">Text to display.</param>
    protected override void SetText(TextMesh textMesh, string text)
    {
        if (textMesh != null)
        {
            BoundedText boundedText = textMesh.GetComponent<BoundedText>();
            if (boundedText != null)
            {
                // BoundedText takes over setting the text so it can fit the box; base SetText is
                // skipped.
                boundedText.UpdateText(text);
            }
            else
            {
                base.SetText(textMesh, text);
            }
        }
    }
}
