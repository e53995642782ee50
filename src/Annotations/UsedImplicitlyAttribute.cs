using System;

namespace MeltaTix.Annotations
{
    /// <summary>
    /// Marks a symbol that is used though no code seems to use it.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}
