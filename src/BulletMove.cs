using UnityEngine;
using System.Collections;

public class BulletMove : MonoBehaviour {
    public string _fireBulletID;
    public Vector3 endMarker;

    // Update is called once per frame
    void Update () {
        // Glides like PlayerFirstMove: each frame closes 2 × deltaTime of the remaining gap.
        transform.position = Vector3.Lerp(transform.position, endMarker, Time.deltaTime * 2);
    }
}
