// Stand-in for SmoothMoves: Sprite, TextureAtlas.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	public class Sprite : MonoBehaviour
	{
		public TextureAtlas atlas;
		public string textureGUID = "";
		public void SetTextureGUID(string guid) { textureGUID = guid; }
	}

	// The atlas's textures: textureNames[i] has the GUID textureGUIDs[i].
	public class TextureAtlas : ScriptableObject
	{
		public List<string> textureNames = new List<string>();
		public List<string> textureGUIDs = new List<string>();
		public string GetTextureGUIDFromName(string textureName)
		{
			int i = textureNames.IndexOf(textureName);
			return i >= 0 && i < textureGUIDs.Count ? textureGUIDs[i] : "";
		}
	}
}
