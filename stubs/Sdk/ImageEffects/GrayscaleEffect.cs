// Stand-in for the Grayscale image effect (Unity's standard assets), on the main camera. Nothing is drawn
// here: the effect is a behaviour whose enabled flag is kept.
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour
{
}
