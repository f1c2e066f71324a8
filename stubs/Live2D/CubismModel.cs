// Stand-in for the Live2D Cubism SDK (Live2D.Cubism), an outside model library that can't be had here: a blank model with the parameters found under it; nothing is drawn.
using UnityEngine;

namespace Live2D.Cubism.Core
{
    public class CubismParameter : MonoBehaviour
    {
        public float Value;
    }

    /// <summary>A model; here it has only the CubismParameter components placed under it (none when blank).</summary>
    public class CubismModel : MonoBehaviour
    {
        CubismParameter[] m_arrParameters;

        public CubismParameter[] Parameters
        {
            get
            {
                if (m_arrParameters == null)
                {
                    m_arrParameters = GetComponentsInChildren<CubismParameter>(true);
                }
                return m_arrParameters;
            }
        }
    }

    public static class ComponentExtensionMethods
    {
        /// <summary>The model on the component's object (or on a parent when asked), else null.</summary>
        public static CubismModel FindCubismModel(this Component self, bool includeParents = false)
        {
            if (self == null)
            {
                return null;
            }
            CubismModel model = self.GetComponent<CubismModel>();
            if (model == null && includeParents)
            {
                model = self.GetComponentInParent<CubismModel>();
            }
            return model;
        }
    }
}

namespace Live2D.Cubism.Framework.Json
{
    // Imported by the callers; none of its types is used.
}

namespace Live2D.Cubism.Framework.UserData
{
    // Imported by the callers; none of its types is used.
}
