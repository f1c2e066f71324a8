/*
 * Provides a scene-persistent singleton that reuses a DevicePlugin already in the scene before
 * creating one, reports Unity's device unique identifier, and returns an empty string for IDFA.
 */
using UnityEngine;
public class DevicePlugin : MonoBehaviour
{
	private static DevicePlugin _instance;

	public static DevicePlugin Instance {
		get {
			if (_instance == null) {
				_instance = GameObject.FindObjectOfType (typeof(DevicePlugin)) as DevicePlugin;
				if (_instance == null) {
					GameObject gameObj = new GameObject ();
					_instance = gameObj.AddComponent<DevicePlugin> ();
					_instance.gameObject.name = "DevicePlugin";
				}
				// Also applied to an instance found in the scene, so a placed DevicePlugin
				// survives scene loads too.
				DontDestroyOnLoad (_instance.gameObject);
			}
			return _instance;
		}
	}

	public string getDeviceUniqueId ()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public string IDFA{
		get{
			return "";
		}
	}
}
