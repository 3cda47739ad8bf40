// PLACEHOLDER: an empty declaration so the build reaches member errors; replace with the real class.
using UnityEngine;
using System;

public class PlayerType : MonoBehaviour { public enum CharacterType { } public enum SpecialWeaponLevel { }
public virtual void ShowMesh(){} public virtual void HideMesh(){} public virtual void StartShooting(){} public virtual void StopShooting(){}
public virtual void ChangeCharacterMaterialProperties(Color a, Color b){} public virtual void ResetCharacterMaterial(){} protected virtual void AnimationsInit(){}
protected virtual void ShootAmmo(){} public virtual void Initialize(CharacterType t, Transform x, PlayerController p){} public virtual void UpdateWeaponStats(){} }
