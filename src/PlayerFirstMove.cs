/*
 * Eases a freshly split cell toward endMarker each frame while started is set; a coroutine clears
 * started and disables the component after twice the frame time.
 */
using UnityEngine;
using System.Collections;

public class PlayerFirstMove : MonoBehaviour {
    public Vector3 startMarker;
    public Vector3 endMarker;

    public bool started = false;

	// Use this for initialization
	void Start () {
        StartCoroutine(DisableComponent());
	}
	
	// Update is called once per frame
	void Update () {
        if (started)
        {
            // Lerp by deltaTime*2 covers a fraction of the remaining distance each frame, so the
            // cell slows as it nears endMarker.
            transform.position = Vector3.Lerp(transform.position, endMarker, Time.deltaTime * 2);
        }
    }

    IEnumerator DisableComponent()
    {
        yield return new WaitForSeconds(Time.deltaTime * 2);
        started = false;
        GetComponent<PlayerFirstMove>().enabled = false;
    }
}
