/*
 * Moves the character from cross-platform input through its CharacterController. Input is bent
 * onto the ground slope, scaled for running, and combined with jumping, gravity and a downward
 * grounding push. The character turns to face its movement. The method also drives the animator's
 * speed value and timed footstep sounds. It pushes non-kinematic rigidbodies it runs into.
 * Movement stops entirely while the Player is frozen or dead.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class PlayerMoveController : MonoBehaviour {
    [RequiredComponent]
    public CharacterController characterController;
    [RequiredComponent]
    public Player player;

    public float speed = 5;
    public float runMultiplier = 1.5f;
    public float groundingForce = 10;
    public float jumpSpeed = 2;
    public float gravFactor = 2;

    public float footstepCycle = 1f;
    public float footstepJitter = 0.1f;
    public bool alwaysRun = true;

    private Animator animator;
    private CollisionFlags collisionFlags;

    bool willJump;
    bool groundedLastFrame;
    bool movingLastFrame;
    Vector3 moveDir = Vector3.zero;
    AudioController ac;

    float footstepTimer;

    // Use this for initialization
    void Start () {
        ac = Util.GetAudioController();
        animator = GetComponentInChildren<Animator>();
        footstepTimer = 0;
    }
	
	// Update is called once per frame
	void Update () {
        // The jump press is latched only while grounded. It is consumed by the next grounded move.
        if (!willJump && characterController.isGrounded) {
            willJump = CrossPlatformInputManager.GetButtonDown("Jump");
        }

        // On landing, this clears the vertical speed built up while airborne.
        if (characterController.isGrounded && !groundedLastFrame) {
            moveDir.y = 0;
        }
        groundedLastFrame = characterController.isGrounded;

        MovePlayer();
	}

    void MovePlayer()
    {
        if (player.IsFrozen() || player.IsDead()) {
            return;
        }

        Vector2 input = GetInputVector();
        bool run = CrossPlatformInputManager.GetButton("Run") || alwaysRun;

        Vector3 motion = new Vector3(input.x, 0, input.y);
        RaycastHit hit;
        // Casts a sphere down half the controller's height to find the ground normal. Projecting
        // onto it makes motion follow slopes, and renormalizing keeps the speed the same on
        // slopes.
        float sphereDist = characterController.height / 2;
        Physics.SphereCast(transform.position, characterController.radius, Vector3.down, out hit, sphereDist, -1, QueryTriggerInteraction.Ignore);
        motion = Vector3.ProjectOnPlane(motion, hit.normal).normalized;

        // With speed 5 and a multiplier of 1.5, running moves at 7.5 units per second.
        moveDir.x = motion.x * speed * (run ? runMultiplier : 1f);
        moveDir.z = motion.z * speed * (run ? runMultiplier : 1f);

        float animSpeed = 0;
        if (motion.magnitude > 0) {
            // Turns only when there is input, so the character keeps its facing while standing
            // still.
            transform.rotation = Quaternion.LookRotation(new Vector3(moveDir.x, 0, moveDir.z));
            animSpeed = run ? 1 : 0.5f;

            if (!movingLastFrame) {
                // Starting to move seeds the timer with a random offset between 0 and the jitter.
                // With a cycle of 1 and a start of 0.05, the first step plays about 0.95 seconds
                // later.
                footstepTimer = UnityEngine.Random.RandomRange(0, footstepJitter);
            } else {
                footstepTimer += Time.deltaTime;
                if (footstepTimer > footstepCycle) {
                    // Subtracting rather than zeroing keeps any overshoot in the timer.
                    footstepTimer -= footstepCycle;
                    if (characterController.isGrounded) {
                        ac.PlaySound(AudioController.Sound.FOOTSTEP);
                    }
                }
            }

            movingLastFrame = true;
        } else {
            movingLastFrame = false;
        }

        if (characterController.isGrounded) {
            // A steady downward push keeps the controller touching the ground, so isGrounded stays
            // true.
            moveDir.y = -groundingForce;
            if (willJump) {
                willJump = false;
                moveDir.y = jumpSpeed;
            }
        } else {
            // Airborne, gravity scaled by gravFactor builds up speed each frame until landing
            // resets it.
            moveDir += Physics.gravity * gravFactor * Time.deltaTime;
        }

        collisionFlags = characterController.Move(moveDir * Time.deltaTime);
        animator.SetFloat("speed", animSpeed);
    }

    Vector2 GetInputVector()
    {
        float inputHor = CrossPlatformInputManager.GetAxis("Horizontal");
        float inputVert = CrossPlatformInputManager.GetAxis("Vertical");

        // Normalizing keeps diagonals from being faster. It also turns any nonzero analog input
        // into full speed.
        return new Vector2(inputHor, inputVert).normalized;
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        Rigidbody body = hit.collider.attachedRigidbody;

        // Skips pushing when the only contact flag is Below, meaning the controller is just
        // standing on something.
        if (collisionFlags == CollisionFlags.Below) {
            return;
        }

        if (body == null || body.isKinematic) {
            return;
        }

        // An impulse of 10% of the controller's velocity, applied at the contact point.
        body.AddForceAtPosition(characterController.velocity * 0.1f, hit.point, ForceMode.Impulse);
    }
}
