/*
 * A concrete, serializable UnityEvent that passes SignInWithApple.CallbackArgs, so listeners
 * taking those arguments can be serialized and assigned in the Inspector.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine.Events;

namespace UnityEngine.SignInWithApple
{
    [Serializable]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Used by the Unity Editor")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "lower case to match javascript")]
    public class SignInWithAppleEvent : UnityEvent<SignInWithApple.CallbackArgs>
    {
    }
}
