/*
 * Opens once every registered switch is pressed at the same time. It swaps in dissolve materials
 * and drives their _DissolveY value over dissolveSpeed seconds, then deactivates the door. Each
 * switch calls AddSwitch at Start and reports presses and releases through CheckAdd and
 * CheckRemove.
 */
using UnityEngine;
using System.Collections.Generic;

public class Door : MonoBehaviour {
    public Material dissolveMat;
    public Material roofDissolveMat;

    public float dissolveSpeed = 2;
    public float dissolveDist = 5;
    
    int switchCount;
    float dissolveTimestamp = -1;
    HashSet<DoorSwitch> pressedSwitches = new HashSet<DoorSwitch>();

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // A timestamp of -1 means the door has not opened.
        if (dissolveTimestamp > 0) {
            // Progress runs from 0 to 1 over dissolveSpeed seconds. With speed 2 and distance 5,
            // after 1 second p is 0.5 and _DissolveY is -2.5.
            float p = (Time.time - dissolveTimestamp) / dissolveSpeed;
            dissolveMat.SetFloat("_DissolveY", p * -dissolveDist);
            roofDissolveMat.SetFloat("_DissolveY", p * -dissolveDist);
            if (p > 1) {
                gameObject.SetActive(false);
            }
        }
	}

    public void AddSwitch()
    {
        switchCount++;
    }

    public void CheckAdd(DoorSwitch s)
    {
        // A set, so a second press from the same switch counts once.
        pressedSwitches.Add(s);
        if (pressedSwitches.Count >= switchCount) {
            Open();
            foreach (var sw in pressedSwitches) {
                sw.DoorOpened();
            }
        }
    }

    public void CheckRemove(DoorSwitch s)
    {
        pressedSwitches.Remove(s);
    }

    [ExposeMethod]
    void Open()
    {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        Material[] mats = mr.materials;
        mats[0] = dissolveMat;
        if (mats.Length > 1) {
            mats[1] = roofDissolveMat;
        }
        mr.materials = mats;
        dissolveTimestamp = Time.time;
    }
}
