/*
 * Applies one shared material to the black hole's round renderer and, when assigned, to its whirl
 * renderer.
 */
using UnityEngine;

public class BlackHole : MonoBehaviour
{
    public Renderer roundBlackHole;
    public Renderer blackHoleWhirl;
    
    public void SetMaterial(Material newMaterial)
    {
        roundBlackHole.sharedMaterial = newMaterial;
        if (blackHoleWhirl)
        {
            blackHoleWhirl.sharedMaterial = newMaterial;
        }
    }
}
