/*
 * Declares the kinds of game entity; the default kind is the only member.
 */
namespace LanteNo
{
    public enum EntityType
    {
        DEFAULT_ENTITY_TYPE
    }
}
