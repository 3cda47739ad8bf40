/*
 * Gift pickup built on MuffinScript. Players on layer 10 collect it, SetCarrier parents it to the
 * carrier at the carrier's origin, and reaching a collider tagged Finish reports delivery for the
 * stored carrier. The game mode's handler decides what each event does. OnEnable restores the
 * gift's parent, visibility and pickedUp so a reused instance starts fresh.
 */
using System;
using UnityEngine;

public class SantaGiftScript : MuffinScript {
    public AudioClip soundPickup;
    private PlayerController carrier;
    private bool pickedUp = false;
    private Transform mainParent;

    protected override void Awake() {
        base.Awake();

        // The parent at creation is the one OnEnable returns the gift to after it has ridden on a
        // carrier.
        mainParent = transform.parent;
    }

    public void SetCarrier(PlayerController pc) {
        carrier = pc;
        pickedUp = true;
        transform.parent = pc.transform;
        transform.localPosition = Vector3.zero;
    }

    protected override void OnEnable() {
        base.OnEnable();
        MakeInvisible(false);
        pickedUp = false;
        transform.parent = mainParent;
    }

    public void MakeInvisible(bool invisible) {
        // Hides the cookie and cup renderers and the light rays together; nothing else is switched
        // off.
        muffinCookieRenderer.enabled = !invisible;
        muffinCupRenderer.enabled = !invisible;
        lightRays.gameObject.SetActiveRecursively(!invisible);
    }

    protected override void OnFallOnPlayerOccured(object sender, EventArgs args) {
        // The drop is stopped before the handler runs; sender must be the player's Collider, or
        // the cast throws.
        objectDropComponent.enabled = false;
        GamePlayController.Handler.OnPlayerTouchedGift(((Collider)sender).GetComponent<PlayerController>(), this);
    }

    protected override void OnTriggerEnter(Collider col) {
        if (col.gameObject.layer == 10) {
            GamePlayController.Handler.OnPlayerCollectedGift(col.gameObject.GetComponent<PlayerController>(), this);
        } else if (col.gameObject.tag.Equals("Finish")) {
            // Delivery is reported for the stored carrier, since col here is the Finish object.
            GamePlayController.Handler.OnPlayerDeliveredGift(carrier, this);
        }
    }

    #region Properties
    public PlayerController Carrier {
        get { return carrier; }
        set { carrier = value; }
    }

    public bool PickedUp {
        get { return pickedUp; }
        set { pickedUp = value; }
    }

    public Transform MainParent {
        get { return mainParent; }
        set { mainParent = value; }
    }

    public ObjectDrop ObjectDropComponent {
        get { return objectDropComponent; }
        set { objectDropComponent = value; }
    }

    public AudioClip SoundPickup {
        get { return soundPickup; }
        set { soundPickup = value; }
    }
    #endregion
}
