// Stand-in for the namespaces the game's files import but take no type from: each holds only an internal marker,
// because a namespace with no type in it does not reach another assembly.

namespace RGSDK { internal static class NamespaceMarker { } }
namespace RGNUI { internal static class NamespaceMarker { } }
namespace RGSK { internal static class NamespaceMarker { } }
namespace GameplayCore { internal static class NamespaceMarker { } }
namespace KUtil { internal static class NamespaceMarker { } }
namespace Metrics { internal static class NamespaceMarker { } }
namespace Server_Communication { internal static class NamespaceMarker { } }
namespace RestUnity { internal static class NamespaceMarker { } }
namespace GPConstants { internal static class NamespaceMarker { } }
namespace Cytera.Core { internal static class NamespaceMarker { } }
namespace Logiqa.TDD { internal static class NamespaceMarker { } }
namespace FuseEngine { internal static class NamespaceMarker { } }
namespace Soomla { internal static class NamespaceMarker { } }
namespace GooglePlayGames.BasicApi { internal static class NamespaceMarker { } }
namespace MiniJSON { internal static class NamespaceMarker { } }
namespace SimpleJSON { internal static class NamespaceMarker { } }
namespace GameAnalyticsSDK { internal static class NamespaceMarker { } }
namespace Fabric { internal static class NamespaceMarker { } }
namespace RGPlugins.ADClassSpecifics { internal static class NamespaceMarker { } }
namespace RGPlugins.AdGUI.People { internal static class NamespaceMarker { } }
namespace RGAdWaterfall.Scipt { internal static class NamespaceMarker { } }
namespace UnityEngine.UI { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }
