using System;
using System.Reflection;

namespace Solmevio.Utils.Extensions.Reflection
{
    /// <summary>
    /// Reflection shortcuts.
    /// </summary>
    public static class RenrenorReflectionExtensions
    {
        /// <summary>
        /// The attributes of type pAttributeType on the member (inherited ones too with bInherit).
        /// </summary>
        public static object[] GetCustomAttributess(this MemberInfo pMember, Type pAttributeType, bool bInherit)
        {
            return pMember.GetCustomAttributes(pAttributeType, bInherit);
        }
    }
}
