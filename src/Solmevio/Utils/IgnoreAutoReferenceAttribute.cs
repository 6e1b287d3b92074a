using System;

namespace Solmevio.Utils
{
    /// <summary>
    /// Marks a serialized field that the automatic reference scan must leave alone.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IgnoreAutoReferenceAttribute : Attribute
    {
    }
}
