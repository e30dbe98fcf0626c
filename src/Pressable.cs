/*
 * Holds a press target's state and forwards presses and releases to every Listener component on
 * the same GameObject. armed gates presses and picks the shown material. pressable, once false,
 * blocks both events for good unless it is set back.
 */
using UnityEngine;

public class Pressable : MonoBehaviour {
    [RequiredComponent]
    public MeshRenderer meshRenderer;

    public Material inactiveMaterial;
    public Material activeMaterial;

    bool armed = true;
    bool pressable = true;

    public interface Listener {
        void OnPress(Player p);
        void OnRelease(Player p);
    }

    // Use this for initialization
    void Start () {
        // The active material defaults to the renderer's starting material.
        if (activeMaterial == null) {
            activeMaterial = meshRenderer.material;
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public bool GetArmed()
    {
        return armed;
    }

    public void SetArmed(bool armed)
    {
        this.armed = armed;
        meshRenderer.material = armed ? activeMaterial : inactiveMaterial;
    }

    public void SetPressable(bool pressable)
    {
        this.pressable = pressable;
        if (!pressable) {
            // Turning pressable back on does not re-arm.
            SetArmed(false);
        }
    }

    public void OnPress(Player player)
    {
        if (!armed || !pressable) {
            return;
        }

        Listener[] listeners = GetComponents<Listener>();
        foreach (var l in listeners) {
            l.OnPress(player);
        }
    }

    public void OnRelease(Player player)
    {
        // A release is forwarded only when the target is disarmed. That happens when a listener
        // disarmed it on press, as DoorSwitch does, or when AreaController disarmed all pads.
        if (armed || !pressable) {
            return;
        }

        Listener[] listeners = GetComponents<Listener>();
        foreach (var l in listeners) {
            l.OnRelease(player);
        }
    }
}
