/*
 * Menu hair: strips "MainMenu" from the name, then turns off world-motion response and fixes
 * damping at 0.20 on every hair cloth.
 */
using System;
using UnityEngine;

public class MainMenuCharacterHair : CharacterHair
{
    private const float CLOTH_DAMPING_OVERRIDE = 0.20f;
    
    public override string CharacterName
    {
        get
        {
            return base.CharacterName.Replace("MainMenu", string.Empty);
        }
    }

    public override void Initialize(bool enableHairMovement)
    {
        base.Initialize(enableHairMovement);
        foreach (CharacterHairComponent chc in m_HairComponents)
        {
            chc.Cloth.worldVelocityScale = 0;
            chc.Cloth.worldAccelerationScale = 0;
            chc.Cloth.damping = CLOTH_DAMPING_OVERRIDE;
        }
        // Passes the stored accelerations on once the overrides are in place.
        UpdateMovement(m_ExternalAcceleration, m_RandomAcceleration);
    }
}
