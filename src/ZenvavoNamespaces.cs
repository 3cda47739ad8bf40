// PLACEHOLDER: an empty declaration so the build reaches member errors; replace with the real class.
using UnityEngine;

namespace com.zenvavo.cai { class Placeholder { } }
namespace com.zenvavo.logging { class Placeholder { } }
