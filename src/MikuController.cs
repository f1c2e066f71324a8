/*
 * Holds inspector references to a Live2D model's moc, physics and pose assets and its textures.
 */
using UnityEngine;
using Live2D;
using Live2D.Cubism.Framework.Json;
using Live2D.Cubism.Framework.UserData;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class MikuController : MonoBehaviour {

	public TextAsset mocFile;
	public TextAsset physicsFile;
	public TextAsset poseFile;
	public Texture2D[] textureFiles;
}
