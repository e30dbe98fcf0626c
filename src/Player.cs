/*
 * Tracks one character's state. It dies when it falls below KILL_FLOOR, touches a weapon-layer
 * trigger or is hit by a kill laser. A freeze laser freezes it instead. Both paths count a
 * sacrifice, play a sound, swap the material and stop the animator. Each frame it presses the
 * Pressable directly beneath it and releases it on stepping off. The camera's listener and the
 * area controller are told of creation in Start, and of death or freezing later. A dead player is
 * destroyed 2 seconds after death.
 */
using UnityEngine;
using Invector;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour {
    private const float KILL_FLOOR = -4f;

    public GameObject deathFx;
    public Material frozenMaterial;
    public Material deadMaterial;
    public SkinnedMeshRenderer mainModelRenderer;
    
    Pressable lastPressable;

    AudioController ac;
    ScoreKeeper sk;
    Animator animator;

    bool frozen;
    bool dead;

    List<IPlayerLifeListener> listeners = new List<IPlayerLifeListener>();

	// Use this for initialization
	void Start () {
        ac = Util.GetAudioController();
        sk = Util.GetScoreKeeper();

        // Registering and announcing in Start means each listener counts the player once.
        listeners.Add(Camera.main.gameObject.GetComponent<IPlayerLifeListener>());
        listeners.Add(Util.GetAreaController(gameObject));

        foreach (var l in listeners) {
            l.OnPlayerCreated(this);
        }

        animator = GetComponentInChildren<Animator>();
    }
	
	// Update is called once per frame
	void Update () {
        if (transform.position.y < KILL_FLOOR) {
            Die();
        }

        CheckPress();
	}

    public void OnLaserHit(LaserBehavior.LaserType laserType)
    {
        if (laserType == LaserBehavior.LaserType.FREEZE) {
            Freeze();
        } else {
            Die();
        }
    }

    public bool IsFrozen()
    {
        return frozen;
    }

    public bool IsDead()
    {
        return dead;
    }

    void CheckPress()
    {
        RaycastHit hit;
        // Looks only 0.1 units straight down from the transform position.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, .1f) && hit.collider.GetComponent<Pressable>()) {
            Pressable p = hit.collider.GetComponent<Pressable>();
            // Presses once on arrival rather than every frame spent on the same pressable.
            if (p != lastPressable) {
                p.OnPress(this);
                lastPressable = p;
            }
        } else {
            ReleasePressable();
        }
    }

    void ReleasePressable()
    {
        if (lastPressable) {
            lastPressable.OnRelease(this);
            lastPressable = null;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == Util.WEAPON_LAYER) {
            Die();
        } else {
            Debug.Log("Unknown trigger! " + other.gameObject);
        }
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
    }

    public void OnTransported()
    {
        ac.PlaySound(AudioController.Sound.TRANSPORT);
        gameObject.SetActive(false);
    }

    void Die()
    {
        // Keeps listeners from getting a second death event, which would decrement the area
        // controller's count twice.
        if (dead) return;

        if (sk != null) {
            sk.AddSacrifice();
        }

        if (ac != null) {
            ac.PlaySound(AudioController.Sound.DIE);
        }

        mainModelRenderer.material = deadMaterial;

        // The movement controller already stops moving dead players, and disabling this also
        // removes the body's collision.
        GetComponent<CharacterController>().enabled = false;

        dead = true;
        animator.speed = 0;
        if (deathFx != null) {
            Instantiate(deathFx, transform.position, Quaternion.identity);
        }

        foreach (var l in listeners) {
            l.OnPlayerDestroyed(this);
        }
        
        // The body stays visible for 2 seconds before removal.
        StartCoroutine(DestroyDelayed(2));
    }

    void Freeze()
    {
        // A frozen player keeps its controller and stays in the scene, and it can still die later.
        if (frozen) return;

        if (sk != null) {
            sk.AddSacrifice();
        }

        if (ac != null) {
            ac.PlaySound(AudioController.Sound.FREEZE);
        }

        mainModelRenderer.material = frozenMaterial;

        frozen = true;
        animator.speed = 0;

        foreach (var l in listeners) {
            l.OnPlayerFrozen(this);
        }
    }
    
    IEnumerator DestroyDelayed(float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(this.gameObject);
    }
}
