// Stand-ins for the namespaces that the code names only in `using` directives (nothing is used from
// them). A C# using needs the namespace to exist, and a namespace exists only with a type in it, so
// each holds one empty internal anchor class.
namespace Assets.Scripts.data { internal static class NamespaceAnchor { } }
namespace Assets.resources.scripts.bririlin.unity.platform { internal static class NamespaceAnchor { } }
namespace BririlinLibrary { internal static class NamespaceAnchor { } }
namespace PO { internal static class NamespaceAnchor { } }
namespace bririlin.common.app { internal static class NamespaceAnchor { } }
namespace bririlin.common.data { internal static class NamespaceAnchor { } }
namespace bririlin.common.file.binary_handling { internal static class NamespaceAnchor { } }
namespace bririlin.common.form { internal static class NamespaceAnchor { } }
namespace bririlin.common.speech { internal static class NamespaceAnchor { } }
namespace bririlin.input { internal static class NamespaceAnchor { } }
namespace bririlin.resource { internal static class NamespaceAnchor { } }
namespace bririlin.surface { internal static class NamespaceAnchor { } }
namespace bririlin.unity.audio { internal static class NamespaceAnchor { } }
namespace bririlin.unity.base_ { internal static class NamespaceAnchor { } }
namespace bririlin.unity.debug { internal static class NamespaceAnchor { } }
namespace bririlin.unity.game { internal static class NamespaceAnchor { } }
namespace bririlin.unity.input { internal static class NamespaceAnchor { } }
namespace bririlin.unity.m3d4.intf3d { internal static class NamespaceAnchor { } }
namespace bririlin.unity.native { internal static class NamespaceAnchor { } }
namespace bririlin.unity.script { internal static class NamespaceAnchor { } }
namespace bririlin.unity.sound { internal static class NamespaceAnchor { } }
namespace bririlin.unity.system { internal static class NamespaceAnchor { } }
namespace bririlin.unity.view { internal static class NamespaceAnchor { } }
namespace bririlin.util { internal static class NamespaceAnchor { } }
namespace connection { internal static class NamespaceAnchor { } }
namespace form.dlg { internal static class NamespaceAnchor { } }
namespace game.soldier { internal static class NamespaceAnchor { } }
namespace protocol.game_commu { internal static class NamespaceAnchor { } }
namespace sound { internal static class NamespaceAnchor { } }
