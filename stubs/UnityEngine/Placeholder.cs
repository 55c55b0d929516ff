// Stand-in for Unity (placeholder so the stubs library builds).
namespace UnityEngine { }
