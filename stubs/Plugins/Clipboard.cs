// Stand-in for Plugin.Clipboard: the app only names it in a using line, so an empty namespace is all there is.
namespace Plugin.Clipboard
{
	internal static class NamespaceMarker
	{
	}
}
