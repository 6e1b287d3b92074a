/*
 * Anything exposing one float Value that can be read and set.
 */
namespace Solmevio.NGUI
{
    public interface IFloatValue
    {
        float Value
        {
            get;
            set;
        }
    }
}
