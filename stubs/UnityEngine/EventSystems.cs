// Stand-in for UnityEngine (the engine is not rebuilt): the UnityEngine.EventSystems namespace, which scripts import but whose types they do not use.
namespace UnityEngine.EventSystems
{
}
