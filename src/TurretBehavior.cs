/*
 * A coroutine spawns a bullet along the turret's rotation every fireSpeed seconds while firing is
 * on. Update flips firing every firingInterval seconds. An interval of zero or less leaves firing
 * on all the time.
 */
using UnityEngine;
using System.Collections;

public class TurretBehavior : MonoBehaviour {
    public float fireSpeed = 1;
    public float firingInterval;
    public GameObject bulletPrefab;
    public Transform firingPoint;

    float dt = 0;
    bool firing = true;

    AudioController ac;
    AudioSource audio;

    // Use this for initialization
    void Start () {
        ac = Util.GetAudioController();
        audio = GetComponent<AudioSource>();
        StartCoroutine(Fire());
    }
	
	// Update is called once per frame
	void Update () {
        dt += Time.deltaTime;
        // With an interval of 2, the turret fires for 2 seconds and then pauses for 2, over and
        // over.
        if (firingInterval > 0 && dt > firingInterval) {
            dt -= firingInterval;
            firing = !firing;
        }
    }

    IEnumerator Fire()
    {
        while (true) {
            if (firing) {
                audio.Play();
                Instantiate(bulletPrefab, firingPoint.position, transform.rotation);
            }
            yield return new WaitForSeconds(fireSpeed);
        }
    }
}
