// PLACEHOLDER: empty declarations so the game's build reaches member errors; replaced by the SDK stand-ins.
using UnityEngine;

public class iTween : MonoBehaviour { }
public class GoogleIAB : MonoBehaviour { }
public class GoogleIABManager : MonoBehaviour { }
public class GooglePurchase : MonoBehaviour { }
public class GoogleSkuInfo : MonoBehaviour { }
public class StoreKitProduct : MonoBehaviour { }
public class StoreKitTransaction : MonoBehaviour { }
public class iCadeBinding : MonoBehaviour { }
public class iCadeState : MonoBehaviour { }
public class MogaButtonState : MonoBehaviour { }
public class MogaController : MonoBehaviour { }
public class GrayscaleEffect : MonoBehaviour { }
public class AmazonIAPConnector : MonoBehaviour { }
public class CmBillingAndroid : MonoBehaviour { }
public class FacebookConnector : MonoBehaviour { }
public class OpenFeintController : MonoBehaviour { }
public class TapJoyController : MonoBehaviour { }
public class NearMeHandler : MonoBehaviour { }
namespace FenveDor.Common { public class Placeholder { } }
namespace FenveDor.GameCenter { public class Placeholder { } }
namespace FenveDor.InappPurchasing { public class Placeholder { } }
namespace Advertisements.iAd { public class Placeholder { } }
namespace JsonFx.Json { public class Placeholder { } }
namespace P31RestKit { public class Placeholder { } }
namespace P31RestKit.JSON { public class Placeholder { } }
namespace P31RestKit.OpenFeint { public class Placeholder { } }
namespace PlayHaven { public class MetadataRequest { } public class ErrorHandler { } }
namespace UnityEngine.AnalyticsDLL { public class Placeholder { } }
namespace UnityEngine { public class Analytics { } }
