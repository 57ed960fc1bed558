// Stand-in for vendor namespaces the game imports but never uses: each needs one type to exist (TouchScript is there as TouchScript.Hit's parent).
namespace TouchScript.Hit { internal static class VendorNamespaceMarker { } }
namespace Spine.Unity { internal static class VendorNamespaceMarker { } }
namespace FairyGUI { internal static class VendorNamespaceMarker { } }
namespace PaperPlaneTools { internal static class VendorNamespaceMarker { } }
namespace Speedy.Atlas { internal static class VendorNamespaceMarker { } }
namespace UnityEngine.Events { internal static class VendorNamespaceMarker { } }
namespace UnityEngine.Rendering { internal static class VendorNamespaceMarker { } }
