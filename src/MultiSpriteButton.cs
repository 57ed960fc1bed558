using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button that can hold multiple sprites that all need to swap over to the correct down/up state
/// when the button itself is pressed.
/// </summary>
public class MultiSpriteButton : UIButton {
    //////////////////////////////////////////
    // Serialized Vars
    //////////////////////////////////////////

    [SerializeField] protected List<sDownStateSpriteData> m_Sprites;

    /// <summary>
    /// Refresh the current visual displayed based on the latest data changes.
    /// </summary>
    public override void RefreshVisualStartState () {
        // The base refresh runs first, then every sprite is set to match: up when enabled, down
        // when disabled.
        base.RefreshVisualStartState();

        m_Sprites.ForEach( data => {
            data.m_Sprite.SwitchSprite( m_IsEnabled ? data.m_ButtonUpName : data.m_ButtonDownName );
        });
    }

    /// <summary>
    /// Sprites switch to down only while active and enabled. The base handler runs in every case,
    /// and its result is returned unchanged.
    /// </summary>
    public override bool OnButtonDown () {
        if( IsActive() && m_IsEnabled ) {
            m_Sprites.ForEach( data => {
                data.m_Sprite.SwitchSprite( data.m_ButtonDownName );
            });
        }

        return base.OnButtonDown();
    }

    public override void OnButtonUp () {
        if( IsActive() && m_IsEnabled ) {
            m_Sprites.ForEach( data => {
                data.m_Sprite.SwitchSprite( data.m_ButtonUpName );
            });
        }
        
        base.OnButtonUp();
    }
    
    /// <summary>
    /// Fire always returns sprites to up, even when disabled or inactive.
    /// </summary>
    public override void OnButtonFire () {
        m_Sprites.ForEach( data => {
            data.m_Sprite.SwitchSprite( data.m_ButtonUpName );
        });
        
        base.OnButtonFire();
    }

    /// <summary>
    /// Cancel checks only m_IsEnabled, not IsActive(), before restoring the up sprites.
    /// </summary>
    public override void OnButtonCancel () {
        if( m_IsEnabled ) {
            m_Sprites.ForEach( data => {
                data.m_Sprite.SwitchSprite( data.m_ButtonUpName );
            });
        }

        base.OnButtonCancel();
    }
    
    //////////////////////////////////////////////////////////////////////////////////////////////////////////////
    // Nested Struct - sDownStateSpriteData
    //////////////////////////////////////////////////////////////////////////////////////////////////////////////

    [System.Serializable]
    public struct sDownStateSpriteData {
        public LandanoSprite m_Sprite;
        public string m_ButtonUpName;
        public string m_ButtonDownName;
    }   
}
