/*
 * Links a Pressable to a Door. Pressing it plays a sound, disarms it and reports to the door.
 * Releasing it re-arms it and withdraws the report. Once the door opens, it is locked so it cannot
 * be pressed again.
 */
using UnityEngine;

public class DoorSwitch : MonoBehaviour, Pressable.Listener {
    [RequiredComponent]
    public MeshRenderer meshRenderer;
    [RequiredComponent]
    public Pressable pressable;

    public Door door;

    AudioController ac;

    // Use this for initialization
    void Start ()
    {
        ac = Util.GetAudioController();

        // With no door it is disarmed, so presses never reach it.
        if (!door) {
            Debug.LogWarning("No door for switch, deactivating.");
            pressable.SetArmed(false);
            return;
        }

        door.AddSwitch();
	}

    public void OnPress(Player player)
    {
        ac.PlaySound(AudioController.Sound.SWITCH_ON);
        // Disarming is needed because Pressable only forwards a release while disarmed.
        pressable.SetArmed(false);
        door.CheckAdd(this);
    }

    public void OnRelease(Player player)
    {
        ac.PlaySound(AudioController.Sound.SWITCH_OFF);
        pressable.SetArmed(true);
        door.CheckRemove(this);
    }

    public void DoorOpened()
    {
        ac.PlaySound(AudioController.Sound.DOOR);
        pressable.SetPressable(false);
    }
}
