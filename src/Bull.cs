/*
 * Runs the Bull form as a timed rage. ShowMesh reads the rage length from game data, sets the
 * blink phase to a third of it and starts RageCR. In single player RageCR first plays the zoom and
 * camera cross-fade effect, then drains the rage bar and hands off to BlinkBlink, which runs the
 * final blinking third and switches the player back to PreviousPlayerCharacterType. While in the
 * form, StartShooting launches a charge of up to 1.7 s in the facing direction, and
 * ApplyPerkBullHit turns enemy contact into charge damage or a pushback. HideMesh stops all of its
 * coroutines at once.
 */
using UnityEngine;
using System.Collections;

public class Bull : PlayerType {
    private const float BULL_CHARGE_DAMAGE = 500f;
    /// <summary>
    /// Minimum seconds between pushbacks from ApplyPerkBullHit; lastPushbackAt starting at -1 lets
    /// the first one through.
    /// </summary>
    private const float BULL_PUSHBACK_TIMEOUT = 0.01f;
    public ParticleSystemActivator particleSparks;
    public AudioClip galopingSound;
    private float bullRageLength;
    private float bullRageBlinkLength;
    /// <summary>
    /// -1 or 1, fixed when the charge starts, so ChargeCR keeps driving movement that way even if
    /// the player turns.
    /// </summary>
    private float bullChargeDirection;
    private CharacterType previousPlayerType;
    /// <summary>
    /// Camera z saved before the rage zoom to -8, used by ExitJapaneseEffect to zoom back.
    /// </summary>
    private float cameraCurrentZPosition;
    /// <summary>
    /// Cleared for 0.05 s by SafetyTimeout to block StartShooting; ShowMesh sets it back.
    /// </summary>
    private bool safetyChargeEnabled = true;
    private float lastPushbackAt = -1;

    public CharacterType PreviousPlayerCharacterType {
        get { return previousPlayerType; }
        set { previousPlayerType = value; }
    }

    /// <summary>
    /// ShowMesh overwrites this and BullRageBlinkLength from game data, so values set here before
    /// it are lost.
    /// </summary>
    public float BullRageLength {
        set { bullRageLength = value; }
    }

    public float BullRageBlinkLength {
        set { bullRageBlinkLength = value; }
    }

    public IEnumerator SafetyTimeout() {
        safetyChargeEnabled = false;
        yield return new WaitForSeconds(0.05f);
        safetyChargeEnabled = true;
    }

    public override void StartShooting() {
        // Time.time is the same for the whole frame, so the first test only rejects a second start
        // within the frame of the last one.
        if (Time.time - lastShootTime > 0f && safetyChargeEnabled) {

            if (galopingSound) {
                AudioUtils.PlayLoopingSound(owner.CachedAudioSource, galopingSound);
            }

            AnimateShoot();
            shooting = true;
            lastShootTime = Time.time;
            owner.SetPlayerSpeedTrailEnabled(true);

            if (LookingLeft()) {
                bullChargeDirection = -1;
            } else {
                bullChargeDirection = 1;
            }

            owner.BullCharging = true;
            // Stopping by name first keeps a single ChargeCR alive; an older one would go on
            // forcing the direction.
            StopCoroutine("ChargeCR");
            StartCoroutine("ChargeCR", lastShootTime);
        }
        // Set whether or not the guard passed; ApplyPerkBullHit reads it to choose damage over
        // pushback.
        IsShooting = true;
    }

    public override void StopShooting() {
        StopCoroutine("ChargeCR");
        // Ends the charge through the owner's AccelerateBull with false, the same step ChargeCR
        // takes when the charge runs out.
        owner.StopCoroutine("AccelerateBull");
        owner.StartCoroutine("AccelerateBull", false);

        if (galopingSound) {
            AudioUtils.StopLoopingSound(owner.CachedAudioSource, galopingSound);
        }
        base.StopShooting();
    }

    IEnumerator ChargeCR(float chargeStartTime) {
        // Re-applies the direction every frame for 1.7 s after the start, ending early if the
        // owner loses control.
        while (Time.time - chargeStartTime < 1.7f && owner.controllable) {
            owner.MovementDirection = bullChargeDirection;
            yield return null;
        }
        // Only a still-controllable owner goes through AccelerateBull; otherwise BullCharging is
        // cleared directly.
        if (owner.controllable) {
            owner.StopCoroutine("AccelerateBull");
            owner.StartCoroutine("AccelerateBull", false);
        } else {
            owner.BullCharging = false;
        }
    }

    public override void ShowMesh() {
        base.ShowMesh();

        // Property 0 of the Bull is used as the rage length in seconds. For 9 s: 6 s of steady
        // drain, then 3 s of blinking.
        bullRageLength = GamePlayController.Instance.GetPropertyValue(CharacterType.Bull, 0);
        bullRageBlinkLength = bullRageLength / 3f;

        StartCoroutine("RageCR");
        // The component is reused each time the form appears, so the charge guard and pushback
        // throttle are reset here.
        safetyChargeEnabled = true;
        lastPushbackAt = -1;
    }

    public override void HideMesh() {
        owner.SetPlayerSpeedTrailEnabled(false);
        // Stops the rage, blink and charge coroutines together, so an early hide never reaches
        // BlinkBlink's switch back.
        StopAllCoroutines();
        owner.BullCharging = false;
        base.HideMesh();
    }

    public void ForceStopBullJapaneseEffect(bool forceZoomOutCamera) {
        // Stops a cross-fade still running, then restores the cameras with the saved z so the view
        // matches an effect that finished normally.
        GamePlayController.Instance.currCamera.cameraFader.StopFading(GamePlayController.Instance.MainCamera);
        StopCoroutine("EnterRageModeJapaneseEffect");
        ExitJapaneseEffect(cameraCurrentZPosition);
        if (forceZoomOutCamera) {
            GamePlayController.Instance.currCamera.ZoomOutToScreenExtents();
        }
    }

    private void ExitJapaneseEffect(float cameraZoomOutPosition) {
        particleSparks.gameObject.SetActiveRecursively(false);
        GamePlayController.Instance.MainCamera.enabled = true;
        GamePlayController.Instance.cameraShowingOnlyPlayer.enabled = false;
        GamePlayController.Instance.playerController.ExitBullJapaneseEffect();
        // Zero is read as no saved position, so the zoom back is skipped.
        if (cameraZoomOutPosition != 0) {
            GamePlayController.Instance.currCamera.ZoomToZPosition(cameraZoomOutPosition, 0.5f);
        }
    }

    IEnumerator EnableChargeTimer(float delay) {
        yield return new WaitForSeconds(delay);
    }

    IEnumerator EnterRageModeJapaneseEffect() {
        GamePlayController.Handler.ChangeGameSpeed(2f, 0.1f);
        GamePlayController.Instance.currCamera.cameraFader.CrossFade(GamePlayController.Instance.MainCamera, GamePlayController.Instance.cameraShowingOnlyPlayer, 1f);
        particleSparks.gameObject.SetActiveRecursively(true);
        particleSparks.Activate();
        owner.EnterBullJapaneseEffect();
        // Saved before the zoom so both the timed exit below and ForceStopBullJapaneseEffect
        // return to this z.
        cameraCurrentZPosition = GamePlayController.Instance.currCamera.transform.position.z;
        GamePlayController.Instance.currCamera.ZoomToZPosition(-8f, 1f);
        // 1.3 s of waits before the exit and 0.5 s after, 1.8 s in all that RageCR waits on before
        // the drain starts.
        yield return new WaitForSeconds(0.3f);
        yield return new WaitForSeconds(1f);
        ExitJapaneseEffect(cameraCurrentZPosition);
        yield return new WaitForSeconds(0.5f);
    }

    public IEnumerator RageCR() {
        if (soundAppear) {
            VoiceManager.PlayLadyTaunt(owner.CachedAudioSource, soundAppear);
        }
        if(GamePlayController.Handler is SinglePlayer) {
            // The countdown starts only after the effect ends, so in single player the form lasts
            // that much longer than bullRageLength.
            yield return StartCoroutine("EnterRageModeJapaneseEffect");
        }

        float timer = bullRageLength - bullRageBlinkLength;
        while (timer > 0) {
            timer -= Time.deltaTime;
            // Maps this phase to the bar range 1 down to blinkLength / rageLength: with 9 s and 3
            // s, 6 s of drain takes it from 1 to 0.333, where RageMeterUpdate picks up.
            UpdateRageProgressBar((timer + bullRageBlinkLength) / bullRageLength);
            yield return null;
        }
        StartCoroutine("BlinkBlink");
    }

    public IEnumerator BlinkBlink() {
        StartCoroutine("RageMeterUpdate", bullRageBlinkLength);
        // The round lengths are 1/2, 1/3 and 1/6 of the blink length, adding up to the whole of
        // it; RageMeterUpdate runs beside them over the same span.
        yield return StartCoroutine("BlinkOneRound", bullRageBlinkLength / 2);
        yield return StartCoroutine("BlinkOneRound", bullRageBlinkLength / 3);
        yield return StartCoroutine("BlinkOneRound", bullRageBlinkLength / 6);
        StopCoroutine("RageMeterUpdate");
        UpdateRageProgressBar(0);
        ResetCharacterMaterial();
        // Switches the player back to the stored previous character type, then starts the god-mode
        // timer.
        GamePlayController.Handler.OnPlayerChangeWeapon((int)previousPlayerType, owner.PlayerID);
        GamePlayController.Handler.OnGodModeTimer(owner);
    }

    private void UpdateRageProgressBar(float value) {
        GamePlayController.Handler.OnUpdateRageProgressBar(value, this);
    }

    public IEnumerator BlinkOneRoundSimple(float blinkLength) {
        // Each of the 3 cycles waits blinkLength / 6 twice, so a round lasts blinkLength; the rage
        // bar is hidden while the tint is on.
        for (short i = 0; i < 3; i++) {
            ChangeCharacterMaterialProperties(new Color(1f, 0.60784316f, 0f), Color.red);
            GamePlayController.Instance.RageProgressBar.transform.parent.gameObject.SetActiveRecursively(false);
            yield return new WaitForSeconds(blinkLength / 6);

            ResetCharacterMaterial();
            GamePlayController.Instance.RageProgressBar.transform.parent.gameObject.SetActiveRecursively(true);
            yield return new WaitForSeconds(blinkLength / 6);
        }
    }

    private IEnumerator BlinkOneRound(float blinkLength) {
        yield return StartCoroutine(GamePlayController.Handler.OnBlinkOneRound(this, blinkLength));
    }

    private IEnumerator RageMeterUpdate(float length) {
        float timer = length;
        while (timer > 0) {
            timer -= Time.deltaTime;
            // Divides by the full rage length so the bar continues from where RageCR left it and
            // reaches 0 with the timer.
            UpdateRageProgressBar(timer / bullRageLength);
            yield return null;
        }
    }

    public void ApplyPerkBullHit(EnemyModel killerEnemy) {
        if (IsShooting) {
            killerEnemy.ApplyDamage(new WeaponTable.AttackInfo(BULL_CHARGE_DAMAGE, owner, owner.Direction, CharacterType.Bull));
        } else {
            float pushbackDirection = 0;
            // pushbackDirection points from the enemy toward the Bull: -1 when the Bull is to the
            // left.
            if (owner.XForm.position.x < killerEnemy.XForm.position.x) {
                pushbackDirection = -1;
            } else {
                pushbackDirection = 1;
            }

            if (owner.controllable && Time.time - lastPushbackAt > BULL_PUSHBACK_TIMEOUT) {
                // Only at character level 0 is the Bull knocked back itself; at any level the
                // enemy is pushed and the throttle time stamped.
                if (CharacterLevel == 0) {
                    owner.StopCoroutine("HitBack");
                    owner.StartCoroutine("HitBack", pushbackDirection);
                }
                killerEnemy.ForcePushback(new Vector2(WeaponTable.PUSHBACK[(int)CharacterType.Bull], owner.Direction));
                lastPushbackAt = Time.time;
            }
        }
    }
}
