/*
 * Exposes the NGUI progress bar's value as the IFloatValue Value property, reading and writing
 * base.value.
 */
namespace Solmevio.NGUI
{
    public class UIRenrenorProgressBar : UIProgressBar, IFloatValue
    {
        public float Value
        {
            get
            {
                return base.value;
            }
            set
            {
                base.value = value;
            }
        }

    }
}
