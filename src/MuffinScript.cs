// PLACEHOLDER: an empty declaration so the build reaches member errors; replace with the real class.
using UnityEngine;
using System;

public class MuffinScript : MonoBehaviour { protected virtual void Awake(){} protected virtual void OnEnable(){} protected virtual void OnFallOnPlayerOccured(object s, EventArgs e){} protected virtual void OnTriggerEnter(Collider c){} }
