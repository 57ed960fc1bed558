/*
 * Button that swaps its icon sprite on press and release and, when marked as an action button,
 * triggers its action key through FlowManager with additive scene loading after firing.
 */
using UnityEngine;

public class JalrizaUIButton: UIButton
{
    public bool m_IsActionButton=false;
    public string m_IconUpSpriteName = string.Empty;
    public string m_IconDownSpriteName = string.Empty;

    public override void OnButtonUp()
    {
        base.OnButtonUp();

        SwitchIconSprite(m_IconUpSpriteName);
    }

    public override bool OnButtonDown()
    {
        // The down icon is shown only when the base accepts the press.
        if(base.OnButtonDown())
        {

            SwitchIconSprite(m_IconDownSpriteName);
            return true;
        }
        return false;
    }

    public override void OnButtonFire()
    {
        base.OnButtonFire();

        if(m_IsActionButton && !string.IsNullOrEmpty(m_ActionKey))
        {
            FlowManager.Instance.TriggerAction(m_ActionKey, null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
    }
}
