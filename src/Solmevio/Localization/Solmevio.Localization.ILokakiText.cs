/*
 * Localized text element that updates its text or removes its instance.
 */
namespace Solmevio.Localization
{
    public interface ILokakiText
    {
        void UpdateText();

        void RemoveInstance();
    }
}
