/*
 * Casts a ray forward every frame, up to maxDist. It draws the beam as three points in every child
 * LineRenderer and tells any Player it hits to freeze or die, depending on type. The two exposed
 * methods redraw or clear the beam outside of Update.
 */
using UnityEngine;

public class LaserBehavior : MonoBehaviour {
    public enum LaserType {
        FREEZE,
        KILL,
    }

    public LaserType type;

    public float maxDist = 100f;
    public float falloffPoint = 0.95f;

    LineRenderer[] lrs;

    // Use this for initialization
    void Start () {
        lrs = GetComponentsInChildren<LineRenderer>();
    }
	
	// Update is called once per frame
	void Update () {
        CastCheck();
    }

    public void CastCheck()
    {
        Vector3 end = transform.position + transform.forward * maxDist;
        Vector3[] points = new Vector3[3] {
            transform.position,
            end,
            end,
        };

        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit, maxDist) && hit.collider) {
            // The middle point sits at the falloff fraction of the way to the hit. A hit 10 units
            // away with 0.95 gives 9.5 units. With no hit, the last two points both sit at
            // maxDist.
            points[1] = Vector3.Lerp(transform.position, hit.point, falloffPoint);
            points[2] = hit.point;

            if (hit.collider.GetComponent<Player>()) {
                hit.collider.GetComponent<Player>().OnLaserHit(type);
            }
        }

        foreach (var lr in lrs) {
            lr.positionCount = 3;
            lr.SetPositions(points);
        }
    }

    [ExposeMethod]
    public void CastCheckDebug()
    {
        // Fetches the renderers again, since Start may not have run yet.
        lrs = GetComponentsInChildren<LineRenderer>();
        CastCheck();
    }

    [ExposeMethod]
    public void ClearDebug()
    {
        lrs = GetComponentsInChildren<LineRenderer>();
        foreach (var lr in lrs) {
            lr.positionCount = 0;
        }
    }
}
