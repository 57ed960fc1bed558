/*
 * After the base start-state refresh, swaps m_Sprite for m_IconSprite.
 */
using UnityEngine;

public class CustomIconSpriteUIButton : ActionUIButton
{
    public override void RefreshVisualStartState()
    {
        base.RefreshVisualStartState();

        m_Sprite = m_IconSprite;
    }
}
