/*
 * Player character whose ShootAmmo only reports the spawn point to the GamePlayController handler.
 * Shoot then places a pooled projectile at a given position.
 */
using UnityEngine;

///<summary>
/// Responsible for the behaviour and stats of the Unicron.
/// 
///</summary>
public class Unicorn : PlayerType {

    protected override void ShootAmmo()
    {
        GamePlayController.Handler.OnUnicornShootAmmo(this,ammoSpawnPosition.position);
    }
    public override void UpdateWeaponStats()
    {
        // Reload time is 10 divided by property 0. For example, a value of 5 gives a 2-second
        // reload.
        currWeaponReloadTime = 10f / GamePlayController.Instance.GetPropertyValue(CharacterType.Unicorn, 0, characterLevel);
        currWeaponRange = GamePlayController.Instance.GetPropertyValue(CharacterType.Unicorn, 1, characterLevel);
    }

    public void Shoot(Vector3 position)
    {
        // Cleared first so loadedAmmo stays null when there is no pool.
        loadedAmmo = null;
        if (weaponProjectilesPool)
            loadedAmmo = weaponProjectiles.GetNextObject();
        if (loadedAmmo != null)
        {
            // The projectile is deactivated before it is moved and reactivated afterwards, so it
            // starts fresh at the new position.
            loadedAmmo.gameObject.SetActiveRecursively(false);
            loadedAmmo.transform.position = position;
            loadedAmmo.gameObject.SetActiveRecursively(true);
        }
     }
	
	
}
