/*
 * Base for shooters whose subclass supplies the owner, attack number and bullet prefab. ShootAt
 * waits for the owner to look at the point, spawns a bullet at GetBulletSpawnPoint with the
 * shooter's rotation, and subscribes its Hit event to damage characters.
 */
using UnityEngine;
using System.Collections;

public abstract class Shooter : MonoBehaviour {
    protected abstract CharacterBase Owner { get; }
    protected abstract int AttackNumber { get; }
    protected abstract Bullet GetBulletPrefab();

    public Coroutine ShootAt(Vector3 targetPoint) {
        return StartCoroutine(ShootAtImpl(targetPoint));
    }

    private IEnumerator ShootAtImpl(Vector3 targetPoint) {
        yield return Owner.LookAtPoint(targetPoint, 1f);

        Bullet prefab = GetBulletPrefab();
        Vector3 position = GetBulletSpawnPoint();
        var bullet = (Bullet)Instantiate(prefab, position, transform.rotation);
        // Each hit on a collider carrying a CharacterBase damages it with the owner's attack
        // number; other colliders are ignored.
        bullet.Hit += (sender, e) => {
            var chara = e.Collider.GetComponent<CharacterBase>();
            if (chara) {
                chara.Status.Damage(Owner, AttackNumber, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE);
            }
        };
    }

    /// <summary>
    /// Subclasses override this to spawn bullets somewhere other than the shooter's own position.
    /// </summary>
    protected virtual Vector3 GetBulletSpawnPoint() {
        return transform.position;
    }
}
