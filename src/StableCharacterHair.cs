using System;
using UnityEngine;
using System.Collections.Generic;

public class StableCharacterHair : CharacterHair
{
    private const float MAX_DIST_MODIFIER = 0.30f;
    [SerializeField]
    private bool m_IgnoreModfier = false;

    public override string CharacterName
    {
        get
        {
            return base.CharacterName.Replace("Stable", string.Empty);
        }
    }

    protected override void AdditionalComponentSetup(CharacterHairComponent hairComponent)
    {
        base.AdditionalComponentSetup(hairComponent);

        // this function is overwritten do to the unique nature of the stable scene's hair
        // since it isn't moving or doing anything the hair needs to look less superflous 
        if (!m_IgnoreModfier)
        {
            // Scales whatever coefficients the cloth has at this point. Example: 0.1 becomes 0.03.
            // ClothSkinningCoefficient is a struct, so reusing one variable writes a separate copy
            // into each slot.
            List<ClothSkinningCoefficient> coefficiants = new List<ClothSkinningCoefficient>(hairComponent.Cloth.coefficients);
            ClothSkinningCoefficient newCoefficients = new ClothSkinningCoefficient();
            for (int i = 0; i < coefficiants.Count; i++)
            {
                newCoefficients.collisionSphereDistance = coefficiants[i].collisionSphereDistance;
                newCoefficients.maxDistance = coefficiants[i].maxDistance * MAX_DIST_MODIFIER;
                coefficiants[i] = newCoefficients;
            }
            hairComponent.Cloth.coefficients = coefficiants.ToArray();
        }
    }
}
