// The studio's namespaces MainMenuView.OptionsAndLocalMultiplayer imports. Nothing the scripts call lives in them, so each
// holds only a marker that makes the namespace exist.
namespace com.zenvavo.cai { static class NamespaceMarker { } }
namespace com.zenvavo.logging { static class NamespaceMarker { } }
