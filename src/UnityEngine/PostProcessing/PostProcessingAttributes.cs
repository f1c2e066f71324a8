/*
 * Property attributes that attach data to serialized fields for editor use: a property name with a
 * dirty flag, a minimum value, a method name, and a marker that carries no data.
 */
namespace UnityEngine.PostProcessing
{
    public sealed class GetSetAttribute : PropertyAttribute
    {
        public readonly string name;
        public bool dirty;
        public GetSetAttribute(string name)
        {
            this.name = name;
        }
    }

    public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float min;
        public MinAttribute(float min) { this.min = min; }
    }
    public sealed class TrackballAttribute : PropertyAttribute
    {
        public readonly string method;
        public TrackballAttribute(string method)
        {
            this.method = method;
        }
    }
    public sealed class TrackballGroupAttribute : PropertyAttribute { }
}
