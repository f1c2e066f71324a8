// The start (the host's part, as Unity's boot scene would do it): builds the boot scene and points the client at the servers.
using System.IO;
using UnityEngine;

namespace Start
{
    public static class Boot
    {
        public const string LogoPrefab = "GUI/Logo/LogoScene";

        /// <summary>Builds the boot scene on a fresh engine: GameClient with the scene's settings, UIRoot > UICamera > LogoScene.</summary>
        public static GameClient Scene(string serverUrl, string folder)
        {
            // Clears the engine first, so each call builds its scene on an empty engine rather
            // than adding to objects left from an earlier call.
            EngineLoop.Reset();
            // Both paths lie under the given folder. CreateDirectory does nothing for a folder
            // that already exists, so reusing a folder keeps the files already in "persistent".
            Application.dataPath = Path.Combine(folder, "data");
            Application.persistentDataPath = Path.Combine(folder, "persistent");
            Directory.CreateDirectory(Application.dataPath);
            Directory.CreateDirectory(Application.persistentDataPath);

            string strBase = serverUrl.TrimEnd('/');
            GameObject clientObj = new GameObject("GameClient");
            // The object stays inactive until every URL and the upgrade type below are set. This
            // way the component's enable-time code runs with the final settings.
            clientObj.SetActive(false);
            GameClient client = clientObj.AddComponent<GameClient>();
            client.m_strPassPortLoginURL = strBase + "/pp/";
            client.m_strVersionCheckURL = strBase + "/nbapi.php?do=GetVersion";
            client.m_strUpdateLogURL = strBase + "/nbapi.php?do=GetUpdateLog";
            client.m_strMasterLoginURL = strBase + "/";
            client.XboxDelegateAuthURL = strBase + "/";
            client.m_strPleasureGroundURL = strBase + "/";
            client.m_strSNSRedirectUrl = strBase + "/weibo.php";
            client.m_strPlatRedirectUrl = strBase + "/";
            client.m_strSppLoginURL = strBase + "/";
            client.m_eUpgradeType = GameClient.UpgradeType.DoNotUpgrading;
            clientObj.SetActive(true);

            // Builds the hierarchy UIRoot, then its child "Camera" carrying Camera and UICamera,
            // then the logo instance as the camera's child.
            GameObject rootObj = new GameObject("UIRoot");
            rootObj.AddComponent<UIRoot>();
            GameObject cameraObj = new GameObject("Camera");
            cameraObj.transform.parent = rootObj.transform;
            cameraObj.AddComponent<Camera>();
            cameraObj.AddComponent<UICamera>();
            GameObject logo = (GameObject)Object.Instantiate(Resources.Load(LogoPrefab), cameraObj.transform);
            // The instance is renamed to "LogoScene" so lookups by that name find it.
            logo.name = "LogoScene";
            return client;
        }
    }
}
