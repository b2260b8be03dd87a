// Stands in for Unity's engine (UnityEngine.UI): CUDLR imports the namespace and uses none of its types.
namespace UnityEngine.UI
{
}
