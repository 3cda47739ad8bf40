/*
 * When enabled, shows one of two thumbnails for characterType: the saved unlock flag picks either
 * the colored or the sketch renderer, loads the matching texture from ResourceLoader into it and
 * hides the other renderer.
 */
using UnityEngine;

public class CharacterThumb : MonoBehaviour {
    public PlayerType.CharacterType characterType;
    public GameObject thumbColored;
    public GameObject thumbSketch;

    void OnEnable()
    {
        // The default of false makes a character with no saved flag show as locked.
        if (PrefsWriter.GetValueCSPM<bool>("CharacterUnlocked" + characterType, false)) 
        {
            thumbColored.renderer.enabled = true;
            Texture tex = ResourceLoader.LoadCharacterTexture(characterType, false);
            thumbColored.renderer.material.SetTexture("_MainTex", tex);
            thumbSketch.renderer.enabled = false;
        }
        else
        {
            thumbColored.renderer.enabled = false;
            thumbSketch.renderer.enabled = true;
            Texture tex = ResourceLoader.LoadCharacterTexture(characterType, true);
            thumbSketch.renderer.material.SetTexture("_MainTex", tex);
        }
    }
}
