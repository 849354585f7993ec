using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Declared inside System.Runtime.CompilerServices so that code naming this attribute by that
    /// full name compiles against .NET Standard 2.0. That target does not ship this type.
    /// </summary>
    public sealed class SuppressIldasmAttribute : Attribute
    {
        /// <summary>
        /// NoInlining makes the constructor always run as a separate call and never get merged into
        /// the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SuppressIldasmAttribute() { }
    }
}
