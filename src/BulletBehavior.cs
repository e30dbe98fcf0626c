using UnityEngine;

/// <summary>
/// Moves straight ahead each frame and removes itself on the first non-excluded collider it
/// touches.
/// </summary>
public class BulletBehavior : MonoBehaviour {
    public GameObject deathFx;
    public float speed = 10;

    AudioController ac;

    // Use this for initialization
    void Start()
    {
        ac = Util.GetAudioController();
    }

    // Update is called once per frame
    void Update()
    {
        transform.position += transform.forward * speed * Time.deltaTime;

        RaycastHit hit;
        // Excludes layers 9 and 10, Util.WEAPON_LAYER and Util.PLAYER_LAYER, so this ray ignores
        // other weapon objects and characters; Player reacts to weapon-layer triggers itself.
        int layerMask = ~(1 << 9 | 1 << 10);
        // Looks 0.1 units ahead, measured from the position after this frame's move.
        if (Physics.Raycast(transform.position, transform.forward, out hit, 0.1f, layerMask)) {
            GameObject go = hit.collider.gameObject;
            Die();
        }
    }

    void Die()
    {
        // The impact sound and effect play only when deathFx is set.
        if (deathFx != null) {
            ac.PlaySound(AudioController.Sound.IMPACT);
            Instantiate(deathFx, transform.position, Quaternion.identity);
        }
        Destroy(gameObject);
    }
}
