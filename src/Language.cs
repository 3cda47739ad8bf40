// PLACEHOLDER: an empty declaration so the build reaches member errors; replace with the real class.
using UnityEngine;

public class Language : MonoBehaviour { }
