using UnityEngine;

public class TextureScroll : MonoBehaviour {
    [RequiredComponent]
    public MeshRenderer meshRenderer;

    public Vector2 speed = Vector2.zero;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Offset grows by speed per second. Renderer.material gives this renderer its own material
        // instance.
        meshRenderer.material.mainTextureOffset += speed * Time.deltaTime;
    }
}
