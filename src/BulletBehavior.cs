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
        Vector3 step = transform.forward * speed * Time.deltaTime;
        transform.position += step;

        RaycastHit hit;
        // Excludes the weapon and player layers, so this ray ignores other weapon objects and
        // characters; Player reacts to weapon-layer triggers itself.
        int layerMask = ~(1 << Util.WEAPON_LAYER | 1 << Util.PLAYER_LAYER);
        // Covers this frame's move from the position before it, and 0.1 units beyond.
        if (Physics.Raycast(transform.position - step, transform.forward, out hit, step.magnitude + 0.1f, layerMask)) {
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
