/*
 * Target platform; an unset value reads as Android (0).
 */
namespace Solmevio.Types
{
    public enum Platform
    {
        Android,
        iOS
    }
}
