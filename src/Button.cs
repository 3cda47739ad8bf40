// PLACEHOLDER: an empty declaration so the build reaches member errors; replace with the real class.
using UnityEngine;
using System;

public class Button : MonoBehaviour { public virtual TextMesh buttonText { get { return null; } } public virtual void UpdateAppearanceBasedOnSelected(){} public virtual void UpdateTouch(){} protected virtual void Start(){} public virtual void UpdateKeys(){} }
