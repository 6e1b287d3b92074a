using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Changes properties of the widgets on this object, such as their color.
    /// </summary>
    public class UIChangeSpriteProperty : MonoBehaviour
    {
        public void SetColor(Color cColor)
        {
            UIWidget[] vWidgets = GetComponents<UIWidget>();
            for (int i = 0; i < vWidgets.Length; i++)
            {
                vWidgets[i].color = cColor;
            }
        }
    }
}
