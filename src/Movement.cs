using UnityEngine;
using System.Collections;

public class Movement : MonoBehaviour {

    public CNAbstractController MovementJoystick;
    // The biggest own cell sets this to its own speed less one.
    public decimal _movementSpeed = 6.7m;

    // Update is called once per frame
    void Update () {
        // Own cells follow this object.
        transform.position += new Vector3(MovementJoystick.GetAxis("Horizontal"), MovementJoystick.GetAxis("Vertical"), 0) * (float)_movementSpeed * Time.deltaTime;
    }
}
