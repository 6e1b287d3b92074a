using System;

namespace Solmevio.Store
{
    /// <summary>
    /// Marks a constant that names a field of a saved PurchaseValidationData.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ValidationDataKeyAttribute : Attribute
    {
    }
}
