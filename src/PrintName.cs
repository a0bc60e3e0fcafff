/*
 * Copies the name input field onto a TextMesh each frame and trims the field while it is longer
 * than 12 characters.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrintName : MonoBehaviour {
    #pragma warning disable 0649
    public TextMesh _txt;
    public InputField _ifield;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (_txt != null)
        {
            // Only one character is removed per frame, so a longer pasted name shrinks to 12 over
            // several frames.
            if (_ifield.text.Length > 12)
            {
                _ifield.text = _ifield.text.Substring(0, _ifield.text.Length-1);
            }
            _txt.text = _ifield.text;
            transform.localScale = new Vector3(1,1,1);
        }
    }
}
