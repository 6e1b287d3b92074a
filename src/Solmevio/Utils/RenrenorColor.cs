using System.Globalization;
using UnityEngine;

namespace Solmevio.Utils
{
    /// <summary>
    /// A colour written as hex text, "RRGGBB" or "RRGGBBAA", with or without a leading '#'. Text
    /// that is not such a colour gives white.
    /// </summary>
    public class RenrenorColor
    {
        protected Color m_cColor = Color.white;

        public RenrenorColor(string sHex)
        {
            if (sHex == null)
            {
                return;
            }

            string sDigits = sHex.Trim().TrimStart('#');
            uint uValue;
            if ((sDigits.Length != 6 && sDigits.Length != 8) || !uint.TryParse(sDigits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uValue))
            {
                return;
            }
            if (sDigits.Length == 6)
            {
                uValue = (uValue << 8) | 0xFF;
            }

            m_cColor = new Color(
                ((uValue >> 24) & 0xFF) / 255f,
                ((uValue >> 16) & 0xFF) / 255f,
                ((uValue >> 8) & 0xFF) / 255f,
                (uValue & 0xFF) / 255f);
        }

        public static implicit operator Color(RenrenorColor pColor)
        {
            return pColor.m_cColor;
        }
    }
}
