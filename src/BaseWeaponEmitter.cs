/*
 * Base for particle-based weapons, with helpers to swap the material, fix the particle size, turn
 * emission off on the emitter and all its children, stagger child emitters on, burst them once, or
 * clear them. Subclasses implement StartEmitting and pair it with StopEmitting. lastEmitTime and
 * singleEmitted let a subclass fire one immediate burst per press, and StopEmitting clears
 * singleEmitted so the next press may burst again.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Shooting weapon base class.
/// </summary>
public abstract class BaseWeaponEmitter : BaseWeapon {
    protected float lastEmitTime = -1f;
    protected bool singleEmitted = false;

    /// <summary>
    /// Weapons common init.
    /// </summary>
    public override void LoadWeaponProperties(){
        xForm = transform;
    }

    /// <summary>
    /// Sets the material.
    /// </summary>
    /// <param name="newMaterial">New material.</param>
    public void SetMaterial(Material newMaterial){
        if (particleEmitter){
            particleEmitter.renderer.material = newMaterial;
        }
    }

    /// <summary>
    /// Sets the size of the particle.
    /// </summary>
    /// <param name="size">Particle size.</param>
    public void SetParticleSize(float size){
        if (particleEmitter){
            particleEmitter.minSize = size;
            particleEmitter.maxSize = size;
        }
    }

    /// <summary>
    /// Starts emitting.
    /// </summary>
    public abstract void StartEmitting();

    public virtual void StopEmitting(){
        StopCoroutine("EmitChild");

        if (particleEmitter){
            particleEmitter.emit = false;
        }

        // Passing true to GetComponentsInChildren includes the emitter on this object and any
        // inactive children.
        ParticleEmitter[] pe = xForm.GetComponentsInChildren<ParticleEmitter>(true);

        foreach (ParticleEmitter p in pe){
            p.emit = false;
        }

        singleEmitted = false;
    }

    public IEnumerator EmitChild(){

        ParticleEmitter[] particles = xForm.GetComponentsInChildren<ParticleEmitter>(true);

        // Waits one emission interval of this object's emitter, then turns on each emitter 0.05 s
        // apart; with minEmission 20 the first wait is 0.05 s.
        yield return new WaitForSeconds(1 / particleEmitter.minEmission);

        foreach (ParticleEmitter pe in particles){
            pe.emit = true;
            yield return new WaitForSeconds(0.05f);
        }
    }

    protected void EmitChildOnce(){
        ParticleEmitter[] particles = xForm.GetComponentsInChildren<ParticleEmitter>(true);

        foreach (ParticleEmitter particle in particles){
            particle.Emit();
        }
    }

    public void ClearChildParticles(){
        ParticleEmitter[] particles = xForm.GetComponentsInChildren<ParticleEmitter>(true);

        foreach (ParticleEmitter particle in particles){
            if (particle.transform != xForm){

                particle.ClearParticles();
            }
        }
    }

    public void ClearParticles(){
        if (particleEmitter){
            particleEmitter.ClearParticles();
        }

        ClearChildParticles();
    }
}
