// Stand-in for the IoC container library (outside library, not available here): the contract of an injectable object and the mark on an injected property.
using System;

namespace IoC
{
    public interface IInitialize
    {
        void OnInject();
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
    }
}
