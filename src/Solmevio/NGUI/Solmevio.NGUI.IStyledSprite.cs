/*
 * Reads or sets a sprite's style by name.
 */
namespace Solmevio.NGUI
{
    public interface IStyledSprite
    {
        string GetStyleName();

        void SetStyle(string sName);
    }
}
