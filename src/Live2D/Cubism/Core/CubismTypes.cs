/*
 * Interfaces and enums for a Cubism model runtime: a task with a single Execute step, components
 * exposing an ExecutionOrder and a late-update hook, look-at targets and axes, parameter blend
 * modes, harmonic motion directions and fade curve kinds.
 */
namespace Live2D.Cubism.Core
{
    public interface ICubismTask
    {
        void Execute();
    }
}

namespace Live2D.Cubism.Framework
{
    /// <summary>
    /// Sets how a value is applied to a parameter: it replaces the value, is added to it, or
    /// multiplies it.
    /// </summary>
    public enum CubismParameterBlendMode
    {
        Override = 0,
        Additive = 1,
        Multiply = 2,
    }

    public interface ICubismUpdatable
    {
        int ExecutionOrder { get; }
        bool NeedsUpdateOnEditing { get; }
        bool HasUpdateController { get; set; }
        void OnLateUpdate();
    }
}

namespace Live2D.Cubism.Framework.HarmonicMotion
{
    public enum CubismHarmonicMotionDirection
    {
        Left = 0,
        Right = 1,
        Centric = 2,
    }
}

namespace Live2D.Cubism.Framework.LookAt
{
    public enum CubismLookAxis
    {
        X = 0,
        Y = 1,
        Z = 2,
    }

    public interface ICubismLookTarget
    {
        UnityEngine.Vector3 GetPosition();
        bool IsActive();
    }
}

namespace Live2D.Cubism.Framework.MotionFade
{
    public enum CubismFadeCurveType
    {
        Parameter = 0,
        Part = 1,
    }
}
