/*
 * Measures and shrinks the text in one pass per call: Wrap splits it into lines, and UpdateText
 * keeps lowering the scale while there are too many lines. The TextMesh and its authored character
 * size are fetched together on first use, so every later call scales from that size and shrinking
 * never compounds.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Keeps the text of its TextMesh inside a box: words wrap at m_MaxCharactersPerLine, and text
/// that still takes more than m_MaxLines lines is drawn smaller until it fits.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class BoundedText : MonoBehaviour
{
    public Color m_TextColor = Color.white;

    [SerializeField] private int m_MaxCharactersPerLine = 20;
    [SerializeField] private int m_MaxLines = 2;

    private TextMesh m_TextMesh;
    private float m_CharacterSize = -1f;

    public string CurrentText
    {
        get { return TextMesh.text; }
    }

    private TextMesh TextMesh
    {
        get
        {
            if (m_TextMesh == null)
            {
                m_TextMesh = GetComponent<TextMesh>();
                // Read once only, so characterSize stays the base that each update multiplies by
                // its scale.
                m_CharacterSize = m_TextMesh.characterSize;
            }

            return m_TextMesh;
        }
    }

    public void UpdateText(string text)
    {
        text = text ?? string.Empty;
        TextMesh textMesh = TextMesh;
        List<string> lines = Wrap(text, m_MaxCharactersPerLine);
        textMesh.text = string.Join("\n", lines);
        textMesh.color = m_TextColor;

        // Too many lines: the characters shrink, so each line holds more of them.
        float scale = 1f;
        int charactersPerLine = m_MaxCharactersPerLine;

        // The text.Length guard ends the loop even when explicit line breaks alone exceed
        // m_MaxLines. Example with 20 characters: scale 0.9 gives floor(20 / 0.9) = 22 per line,
        // and 0.81 gives 24.
        while (m_MaxLines > 0 && lines.Count > m_MaxLines && charactersPerLine < text.Length)
        {
            scale *= 0.9f;
            charactersPerLine = Mathf.FloorToInt(m_MaxCharactersPerLine / scale);
            lines = Wrap(text, charactersPerLine);
            textMesh.text = string.Join("\n", lines);
        }

        textMesh.characterSize = m_CharacterSize * scale;
    }

    public void SetTextColor(Color32 color)
    {
        m_TextColor = color;
        TextMesh.color = m_TextColor;
    }

    private static List<string> Wrap(string text, int charactersPerLine)
    {
        List<string> lines = new List<string>();

        foreach (string paragraph in text.Split('\n'))
        {
            StringBuilder line = new StringBuilder();

            foreach (string word in paragraph.Split(' '))
            {
                // A single word longer than the limit still gets its own line, unsplit; a limit of
                // zero or less turns wrapping off.
                if (line.Length > 0 && charactersPerLine > 0 && line.Length + 1 + word.Length > charactersPerLine)
                {
                    lines.Add(line.ToString());
                    line.Length = 0;
                }

                if (line.Length > 0)
                {
                    line.Append(' ');
                }

                line.Append(word);
            }

            // Every paragraph adds a line, even an empty one, so blank lines count toward
            // m_MaxLines.
            lines.Add(line.ToString());
        }

        return lines;
    }
}
