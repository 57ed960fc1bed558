/*
 * Swaps the button's sprite as inherited press events arrive (down on an accepted press, up on
 * release, up or disabled on cancel and refresh), and on fire hands its action key to FlowManager.
 */
using UnityEngine;

/// <summary>
/// A button that shows its up, down and disabled states on a sprite, and triggers its action key
/// on FlowManager when it fires.
/// </summary>
public class ActionUIButton : UIButton
{
    [SerializeField] protected LandanoSprite m_Sprite;
    [SerializeField] protected string m_UpSpriteName = string.Empty;
    [SerializeField] protected string m_DownSpriteName = string.Empty;
    [SerializeField] protected string m_DisabledSpriteName = string.Empty;

    public override void RefreshVisualStartState()
    {
        base.RefreshVisualStartState();
        ShowSprite(m_IsEnabled ? m_UpSpriteName : m_DisabledSpriteName);
    }

    /// <summary>
    /// The down sprite shows only when the base accepts the press; a refused press keeps the sprite
    /// and returns false.
    /// </summary>
    public override bool OnButtonDown()
    {
        if (base.OnButtonDown())
        {
            ShowSprite(m_DownSpriteName);
            return true;
        }

        return false;
    }

    public override void OnButtonUp()
    {
        base.OnButtonUp();
        ShowSprite(m_UpSpriteName);
    }

    public override void OnButtonCancel()
    {
        base.OnButtonCancel();
        ShowSprite(m_IsEnabled ? m_UpSpriteName : m_DisabledSpriteName);
    }

    public override void OnButtonFire()
    {
        base.OnButtonFire();

        // Nothing fires without an action key or while no FlowManager exists.
        if (!string.IsNullOrEmpty(m_ActionKey) && !FlowManager.IsInstanceNull)
        {
            FlowManager.Instance.TriggerAction(m_ActionKey);
        }
    }

    /// <summary>
    /// An empty name or missing sprite keeps the current sprite, so an unnamed state leaves the
    /// look unchanged.
    /// </summary>
    private void ShowSprite(string spriteName)
    {
        if (m_Sprite != null && !string.IsNullOrEmpty(spriteName))
        {
            m_Sprite.SwitchSprite(spriteName);
        }
    }
}
