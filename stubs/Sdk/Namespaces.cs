// Stand-ins for SDK namespaces the scripts import (using) but call nothing from: FenveDor.Common,
// FenveDor.GameCenter, FenveDor.InappPurchasing (a vendor's iOS plugins), Advertisements.iAd (Apple's ad
// banners) and JsonFx.Json (a JSON library). Each holds only what makes the import resolve.
namespace FenveDor.Common { static class Imported { } }
namespace FenveDor.GameCenter { static class Imported { } }
namespace FenveDor.InappPurchasing { static class Imported { } }
namespace Advertisements.iAd { static class Imported { } }
namespace JsonFx.Json { static class Imported { } }
