/*
 * A spawn pad. It registers with the area controller at Start. When pressed, it hands off to the
 * area controller, which spawns players on the other armed pads, and plays the teleport sound.
 */
using UnityEngine;

public class PlayerPad : MonoBehaviour, Pressable.Listener {
    [RequiredComponent]
    public MeshRenderer meshRenderer;

    public AudioClip sound;

    AreaController areaController;
    AudioController ac;

    // Use this for initialization
    void Start () {
        areaController = Util.GetAreaController(gameObject);
        areaController.RegisterPad(this);
        ac = Util.GetAudioController();
    }
    
	
	// Update is called once per frame
	void Update () {
	
	}
    
    public void OnPress(Player player)
    {
        areaController.PlayerPadPressed(this, player);
        ac.PlaySound(AudioController.Sound.TELEPORT);
    }

    public void OnRelease(Player player) { }
}
