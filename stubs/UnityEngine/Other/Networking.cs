// Stand-in for the engine's networking namespace: the scripts import it but play on one machine and use nothing from it.
namespace UnityEngine.Networking { internal static class NamespaceMarker { } }
