// Stands for the Hayate particle asset's namespace: the scripts only import it (SceneAccessButtonUIScript), nothing in it is called.
namespace Hayate
{
    // Present so that the namespace exists for `using Hayate;`.
    internal static class HayateNamespace
    {
    }
}
