/*
 * Obstacle subclass that adds nothing beyond an empty public constructor.
 */
using UnityEngine;

public class KillPowerupObstacle : Obstacle
{
    public KillPowerupObstacle()
    {
        
    }
}
