using UnityEngine;

/// <summary>
/// An outline drawn behind a text: copies of the text, one step out in each direction, in the
/// outline colour. TakeOutline copies the current text and its look again.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class TextOutline : MonoBehaviour
{
    private static readonly Vector3[] DIRECTIONS =
    {
        new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(0f, -1f, 0f), new Vector3(0f, 1f, 0f)
    };

    [SerializeField] private Color m_OutlineColor = Color.black;
    [SerializeField] private float m_Thickness = 2f;

    private TextMesh[] m_Outlines;

    public void TakeOutline()
    {
        TextMesh text = GetComponent<TextMesh>();

        if (m_Outlines == null)
        {
            m_Outlines = new TextMesh[DIRECTIONS.Length];

            for (int i = 0; i < DIRECTIONS.Length; i++)
            {
                GameObject outline = new GameObject(name + "_Outline");
                outline.layer = gameObject.layer;
                outline.transform.SetParent(transform, false);
                m_Outlines[i] = outline.AddComponent<TextMesh>();
            }
        }

        for (int i = 0; i < m_Outlines.Length; i++)
        {
            TextMesh outline = m_Outlines[i];
            outline.text = text.text;
            outline.font = text.font;
            outline.fontSize = text.fontSize;
            outline.characterSize = text.characterSize;
            outline.lineSpacing = text.lineSpacing;
            Color color = m_OutlineColor;
            color.a *= text.color.a;
            outline.color = color;

            // Slightly behind the text, so the text is drawn over its outline.
            outline.transform.localPosition = DIRECTIONS[i] * m_Thickness + new Vector3(0f, 0f, 0.01f);
        }
    }
}
