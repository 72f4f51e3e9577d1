// Stand-in for the MonoTorrent package (not served by any registry here). The app names these
// namespaces in using directives but calls nothing in them; an internal marker keeps each
// namespace present without adding any public member.
namespace MonoTorrent.Connections { internal static class EspacioDeNombres { } }
namespace MonoTorrent.Connections.Peer { internal static class EspacioDeNombres { } }
namespace MonoTorrent.Connections.Peer.Encryption { internal static class EspacioDeNombres { } }
namespace MonoTorrent.Trackers { internal static class EspacioDeNombres { } }
