using UnityEngine;

/// <summary>
/// Textures from Resources: "Characters/" + type (with "_Sketch" for the locked look) and
/// "LevelUp/" + type + "_Sketch" for the level-up cards.
/// </summary>
public static class ResourceLoader {
	
	public static Texture LoadTexture(string path) {
		return (Texture)Resources.Load(path, typeof(Texture2D));
	}
	
	public static Texture LoadCharacterTexture(PlayerType.CharacterType characterType, bool sketch) {
		return LoadTexture("Characters/" + characterType + (sketch ? "_Sketch" : ""));
	}
	
	public static Texture LoadLvlUpCharacterThumbSketch(PlayerType.CharacterType characterType) {
		return LoadTexture("LevelUp/" + characterType + "_Sketch");
	}
}
