/*
 * Draws and moves another player's cell on this client. Each frame it sizes the cell from its mass
 * and moves it toward _destinationPos at a capped speed. Once _destroyMe is set, it keeps its own
 * sprite and its first child's sprite hidden. DestroyMe then removes the object one second later.
 * IfThereIsNotExit looks up the object tagged multiplayer and asks it to leave the table when the
 * agar id is "0".
 */
using UnityEngine;
using System.Collections;

public class OpponentPlayer : MonoBehaviour {
    #pragma warning disable 0649
    public Sprite[] bacterySprites;
    #pragma warning restore 0649

    public string _PlayerID;
    public string _agarID;
    public string _nick;
    public float _movementSpeed = 8f;
    public int _myMass = 1;
    public SpriteRenderer _sp;
    public Vector3 _destinationPos = new Vector3(0f,0f,0f);
    public bool _destroyMe = false;
    public GameObject _MultiplayerController = null;

    /// <summary>
    /// Picks the sprite by index into bacterySprites, so the index must be within the array's
    /// bounds.
    /// </summary>
    public void SetBacteryNumber(int bacteryNumber)
    {
        GetComponent<SpriteRenderer>().sprite = bacterySprites[bacteryNumber];
    }

    // Use this for initialization
    void Start () {
        _sp = GetComponentInChildren<SpriteRenderer>();
    }

    void Update()
    {
        CalculateScale();
        Movement();
        if (_destroyMe)
        {
            // Both renderers are hidden again every frame while _destroyMe stays set, so the cell
            // stays invisible until it is removed.
            GetComponent<SpriteRenderer>().enabled = false;
            this.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;

        }
    }

     void OnTriggerEnter(Collider input)
    {
        if (input.gameObject.tag == "firebullet")
        {
            DestroyObject(input.gameObject);
        }
    }

    public void CalculateScale()
    {
        // Scale grows linearly from 0.15 at mass 1, adding 0.0015 per unit: mass 101 gives 0.3 on
        // every axis.
        transform.localScale = new Vector3(0.15f + (_myMass - 1) * 0.0015f, 0.15f + (_myMass - 1) * 0.0015f, 0.15f + (_myMass - 1) * 0.0015f);
    }

    public void DestroyMe()
    {
        // Does nothing unless _destroyMe was set before the call.
        if(_destroyMe)
        StartCoroutine(Destroy1Second());
    }

    IEnumerator Destroy1Second()
    {
        yield return new WaitForSeconds(1);
        Destroy(this.gameObject);
    }

    public void IfThereIsNotExit()
    {
        _MultiplayerController = GameObject.FindGameObjectWithTag("multiplayer");
        if (_agarID == "0")
        {
            _MultiplayerController.GetComponent<MultiplayerController>().userLeaveFromTable();
            Debug.Log(_agarID);
        }
    }

    private void Movement()
    {
        Vector3 dir = _destinationPos - transform.position;
        Vector3 velocity = dir.normalized * _movementSpeed * Time.deltaTime;

        // The step is clamped to the remaining distance, so the cell stops on the target instead
        // of passing it when speed times frame time is larger.
        if (velocity.magnitude > dir.magnitude)
            velocity = dir;

        GetComponent<CharacterController>().Move(velocity);
    }
}
