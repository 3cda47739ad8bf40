/*
 * Handles whatever enters the pit trigger and chooses a reaction by the collider's layer. Players
 * and enemies that are still alive are reported to the game handler, and so are muffins outside
 * the Christmas level. Some layers are exploded or broken, and anything that is not level geometry
 * is deactivated.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class FallOffTrigger : MonoBehaviour {

    public Transform playerRespawnPoint;
    public ParticleEmitter flamesPitOneShot;
    void OnTriggerEnter(Collider col)
    {
        // The flame burst plays for every entering collider, whatever its layer.
        if (flamesPitOneShot)
        {
            flamesPitOneShot.Emit();
        }
        if (col.gameObject.layer == 10)
        {
            PlayerController pc = col.GetComponent<PlayerController>();
            // Only a living player triggers the fall, and the respawn point's position is passed
            // along with it.
            if (pc.Alive)
            {
                GamePlayController.Handler.OnPlayerFallThroughHole(col.GetComponent<PlayerController>(), playerRespawnPoint.position);
            }
            
        }
        else if (col.gameObject.layer == PhysicsLayer.ENEMY)
        {
            EnemyModel em = col.GetComponent<EnemyModel>();
            if (em && !em.IsDead)
            {
                GamePlayController.Handler.OnEnemyFallThroughHole(em);
            }
        }
        else if (col.gameObject.layer == 13)
        {
            if (!GamePlayController.Instance.ChristmasLevelLoaded)
            { 
                GamePlayController.Handler.OnMuffinFallThroughHole(col.GetComponent<MuffinScript>());
            }
        }
        else if (col.gameObject.layer == 23)
        {
            // DontRequireReceiver avoids an error when nothing on the object handles Explode.
            col.gameObject.SendMessage("Explode", SendMessageOptions.DontRequireReceiver);
        }
        else if (col.gameObject.layer == 25)
        {
            col.gameObject.GetComponent<IceCube>().ForceBreake();
        }
        else if (col.gameObject.layer != PhysicsLayer.LEVEL)
        {
            col.gameObject.SetActiveRecursively(false);
        }
    }
}
