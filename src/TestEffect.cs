/*
 * Draws a Create button that spawns the effect named in the inspector and places it at the UI
 * camera's origin.
 */
using UnityEngine;

public class TestEffect : MonoBehaviour {

    public string m_strEffectName;

    void OnGUI()
    {
        if (GUILayout.Button("Create"))
        {
            Effect.Create(m_strEffectName, (effect) => {
                effect.transform.parent = UISystem.Instance.uiCamera.transform;
                effect.transform.localPosition = Vector3.zero;
            });
        }
    }
}
