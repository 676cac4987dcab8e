using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Provide for nameof (like) behavior
    /// https://github.com/dotnet/roslyn/blob/main/docs/features/caller-argument-expression.md
    /// Is internal so it does not surface in public API
    /// 
    /// https://learn.microsoft.com/en-us/dotnet/api/system.runtime.compilerservices.callerargumentexpressionattribute?view=net-8.0
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple =false, Inherited =false)]
    internal sealed class CallerArgumentExpressionAttribute : Attribute
    {
        /// <summary>
        /// The compiler finds this attribute by its full name, so declaring it here lets older
        /// targets use the feature. parameterName must name another parameter of the same method.
        /// </summary>
        public CallerArgumentExpressionAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; }
    }
}
