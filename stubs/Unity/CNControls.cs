// Stand-in for CN Controls, the on-screen joystick package: the host sets the joystick's two axes.
using UnityEngine;

public abstract class CNAbstractController : MonoBehaviour
{
    public abstract float GetAxis(string axisName);
}

public class CNJoystick : CNAbstractController
{
    public float Horizontal;
    public float Vertical;

    public override float GetAxis(string axisName)
    {
        return axisName == "Horizontal" ? Horizontal : axisName == "Vertical" ? Vertical : 0f;
    }
}
