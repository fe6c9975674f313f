// Stand-in for SDKs that src/ imports with `using` but never calls (mobile ads, an audio manager, a
// game-data editor, the standard image effects and utilities, a UI filter effect): each namespace
// holds one empty internal type so that those `using` lines compile unchanged.
namespace GoogleMobileAds
{
	internal static class NamespacePlaceholder { }
}

namespace GoogleMobileAds.Api
{
	internal static class NamespacePlaceholder { }
}

namespace GoogleMobileAds.Common
{
	internal static class NamespacePlaceholder { }
}

namespace DarkTonic.MasterAudio
{
	internal static class NamespacePlaceholder { }
}

namespace GameDataEditor
{
	internal static class NamespacePlaceholder { }
}

namespace UnityStandardAssets.ImageEffects
{
	internal static class NamespacePlaceholder { }
}

namespace UnityStandardAssets.Utility
{
	internal static class NamespacePlaceholder { }
}

namespace UIFilterEffect
{
	internal static class NamespacePlaceholder { }
}
