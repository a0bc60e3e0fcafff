/*
 * Runs one of the local player's cells. Each frame it follows the camera object, sends its
 * position, mass and name to MultiplayerController, keeps inside four walls and slowly sheds mass.
 * Cells that are not the biggest also count down to merging into GameController's biggest cell.
 * Triggers handle eating food, absorbing fire bullets, splitting on destroyers and fights with
 * opponents, where a 1.25 mass ratio decides the winner. All own cells are found by the myPlayer
 * tag, and most mass changes go through makeItBigger, which rescales the cell, recomputes speed
 * and rebuilds camera zoom.
 */
using UnityEngine;
using System.Collections;
using TMPro;

[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour {

    #pragma warning disable 0649

    public GameObject _GameController = null;
    public CNAbstractController MovementJoystick;
    public GameObject _camera;
    public GameObject _Maincamera;

    /// <summary>
    /// Kept as decimal and cast to float in FollowCamera; CalculateSpeed sets it to 7.7 minus
    /// mass/220, with a floor of 2.
    /// </summary>
    public decimal _movementSpeed = 7.7m;
    public int _totalMass = 1;
    public int _myMass = 1;
    /// <summary>
    /// _timer counts seconds while mass is above 10; _decreaseTime is the threshold that
    /// DescreaseMass recomputes from mass every frame.
    /// </summary>
    public float _timer = 0;
    public float _decreaseTime = 40;
    /// <summary>
    /// _joinTimer counts jittered seconds toward _joinTime, which CalculateJoin sets to this cell's
    /// mass.
    /// </summary>
    public float _joinTimer = 0;
    public float _joinTime = 40;
    public GameObject _text = null;
    public TextMesh _ShowMassText = null;
    public GameObject _MultiplayerController= null;
    public string _agarID = string.Empty;
    /// <summary>
    /// The biggest cell sums the total mass of all own cells and never joins; other cells copy its
    /// total and count down to merging into it.
    /// </summary>
    public bool isBiggestAgar= false;
    /// <summary>
    /// Once set, the cell stops following the camera and stops sending its location while it moves
    /// into the biggest cell.
    /// </summary>
    public bool _startJoin = false;
    public GameObject _playerImage = null;
    public bool _isUsingCustomImage = false;
    float _buyumeMiktari;
    float _kuculmeMiktari;
    public Vector3 movement = new Vector3(0f, 0f);
    /// <summary>
    /// Cleared by CalculateJoin; while set, it allows camera following and the collision-ignore
    /// call in Update.
    /// </summary>
    public bool _follow = true;
    /// <summary>
    /// The opponent currently being touched; CrashWith sets it and OnTriggerExit clears it.
    /// </summary>
    public GameObject _CrashedAgar = null;

    /// <summary>
    /// Holds a CheckIfStillCrashing enumerator made in Start; OnTriggerExit passes it to
    /// StopCoroutine.
    /// </summary>
    System.Collections.IEnumerator coroutine;

    // Use this for initialization
    void Start ()
    {
        // Scene objects are looked up by name and tag. Update reads the joystick from the camera
        // object's Movement and calls into MultiplayerController, so both must exist when Start
        // runs.
        _MultiplayerController = GameObject.Find("Multiplayer Controller");
        _camera = GameObject.Find("Camera");

        MovementJoystick = _camera.GetComponent<Movement>().MovementJoystick;
        _Maincamera = GameObject.FindGameObjectWithTag("MainCamera");

        _GameController = GameObject.Find("GameController");

        coroutine = CheckIfStillCrashing(0.2f);
        
    }

    // Update is called once per frame
    void Update () {

        // Pins z at 9.8 and resets rotation before moving; z is pinned again after the move calls.
        transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y,9.8f);
        transform.localRotation = new Quaternion(0, 0, 0, 0);
        // The joystick axes are stored in movement because split and PlayerFire require both axes
        // to be non-zero.
        movement = new Vector3(MovementJoystick.GetAxis("Horizontal"), MovementJoystick.GetAxis("Vertical"), 0);
        if (!_startJoin)
        {
            // A cell launched by split is moved by PlayerFirstMove until that component disables
            // itself; only then does it follow the camera.
            if (_follow && !GetComponent<PlayerFirstMove>().enabled)
            {
                FollowCamera();
            }
        }

        // Stops the CharacterController from colliding with the capsule collider that
        // GetComponentInChildren finds on this cell.
        if (GetComponent<CharacterController>().enabled && GetComponentInChildren<CapsuleCollider>().enabled  && _follow)
            {
                Physics.IgnoreCollision(GetComponent<CharacterController>(), GetComponentInChildren<CapsuleCollider>());
            }
        


        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 9.8f);

        // Location is sent only while connected to both server and table, once the cell has an id,
        // while it is not merging and while its sprite is visible. A hidden, eaten cell therefore
        // stops reporting.
        if (_MultiplayerController.GetComponent<MultiplayerController>().PlayerIsConnectedToServer && _MultiplayerController.GetComponent<MultiplayerController>().PlayerIsConntectedToTable && _agarID != string.Empty && !_startJoin && GetComponent<SpriteRenderer>().enabled)
        {
            _MultiplayerController.GetComponent<MultiplayerController>().SendUpdateLocation(this.transform.position.x, this.transform.position.y,
                _myMass,_text.GetComponent<TextMeshPro>().text,_agarID);
        }
        // When another own cell's centre lies inside this non-biggest cell's bounds, the third
        // child's capsule is switched off for 0.02 seconds, once per overlapping cell per frame.
        GameObject[] myPlayers2 = GameObject.FindGameObjectsWithTag("myPlayer");
        foreach (GameObject player in myPlayers2)
        {
            if (player != this.gameObject && !isBiggestAgar)
            {

                Bounds meBounds = GetComponent<Renderer>().bounds;
                if (meBounds.Contains(player.GetComponent<Renderer>().bounds.center))
                {
                    StartCoroutine(ChangeCollide(0.02f));
                    
                }
            }
        }

        CheckPositionIfOutsideWall();
        DescreaseMass();
        if (isBiggestAgar)
        {
            // The biggest cell recomputes the mass sum of all own cells every frame and keeps its
            // join timer at 0, so it never joins.
            GameObject[] myPlayers = GameObject.FindGameObjectsWithTag("myPlayer");

            _totalMass = 0;
            foreach (GameObject _player in myPlayers)
            {
                _totalMass = _totalMass + _player.GetComponent<PlayerController>()._myMass;
            }
            _joinTimer = 0;
        }
        if (!isBiggestAgar)
        {
            // Other cells take that total from GameController's biggest cell and run the join
            // countdown; with no biggest cell they do neither.
            if (_GameController.GetComponent<GameController>()._BiggestAgar != null)
            {
                _totalMass = _GameController.GetComponent<GameController>()._BiggestAgar.GetComponent<PlayerController>()._totalMass;
                CalculateJoin();
            }
        }
    }

    /// <summary>
    /// Disables the capsule on the third child and re-enables it after s seconds; each call starts
    /// its own coroutine.
    /// </summary>
    IEnumerator ChangeCollide(float s)
    {
        this.gameObject.transform.GetChild(2).GetComponent<CapsuleCollider>().enabled = false;
        yield return new WaitForSeconds(s);
        this.gameObject.transform.GetChild(2).GetComponent<CapsuleCollider>().enabled = true;
    }

    /// <summary>
    /// Each wall's position marks a limit. A cell past it is moved to the inner side, offset by
    /// half the wall's thickness plus its own scale. For example, a top wall at y 50 with scale y 2
    /// and a cell of scale 0.3 puts the cell at y 48.7.
    /// </summary>
    void CheckPositionIfOutsideWall()
    {
        if (transform.position.y > _MultiplayerController.GetComponent<MultiplayerController>()._upWalls.transform.position.y)
        {
            float a = _MultiplayerController.GetComponent<MultiplayerController>()._upWalls.transform.position.y - _MultiplayerController.GetComponent<MultiplayerController>()._upWalls.transform.localScale.y /2f- this.gameObject.transform.localScale.y;
            this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, a, this.gameObject.transform.position.z);
        }
        if (transform.position.y < _MultiplayerController.GetComponent<MultiplayerController>()._downWalls.transform.position.y)
        {
            float a = _MultiplayerController.GetComponent<MultiplayerController>()._downWalls.transform.position.y + _MultiplayerController.GetComponent<MultiplayerController>()._downWalls.transform.localScale.y /2f+ this.gameObject.transform.localScale.y;
            this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, a, this.gameObject.transform.position.z);
        }
        if (transform.position.x > _MultiplayerController.GetComponent<MultiplayerController>()._rightWalls.transform.position.x)
        {
            float a = _MultiplayerController.GetComponent<MultiplayerController>()._rightWalls.transform.position.x - _MultiplayerController.GetComponent<MultiplayerController>()._rightWalls.transform.localScale.x /2f- this.gameObject.transform.localScale.x;
            this.gameObject.transform.position = new Vector3(a, this.gameObject.transform.position.y, this.gameObject.transform.position.z);
        }
        if (transform.position.x < _MultiplayerController.GetComponent<MultiplayerController>()._leftWalls.transform.position.x)
        {
            float a = _MultiplayerController.GetComponent<MultiplayerController>()._leftWalls.transform.position.x + _MultiplayerController.GetComponent<MultiplayerController>()._leftWalls.transform.localScale.x /2f+ this.gameObject.transform.localScale.x;
            this.gameObject.transform.position = new Vector3(a, this.gameObject.transform.position.y, this.gameObject.transform.position.z);
        }
    }

    /// <summary>
    /// Speed drops from 7.7 by 1/220 per unit of mass, with a floor of 2: mass 220 gives 6.7, and
    /// mass 1254 or more gives 2. The value is the same whether or not an opponent is being
    /// touched.
    /// </summary>
    void CalculateSpeed()
    {
        if (_CrashedAgar != null)
        {
            _movementSpeed = 7.7m - _myMass / 220m;
            if (_movementSpeed < 2)
            {
                _movementSpeed = 2;
            }
        }
        else
        {
            _movementSpeed = 7.7m - _myMass / 220m;
            if (_movementSpeed < 2)
            {
                _movementSpeed = 2;
            }
        }
    }

    void FollowCamera()
    {
        // Both points use z 9.8, so only the x and y distance counts; the step is clamped so the
        // cell stops on the camera's position.
        Vector3 dir = new Vector3(_camera.transform.position.x,_camera.transform.position.y, 9.8f)  - new Vector3(transform.position.x,transform.position.y,9.8f);
        Vector3 velocity = dir.normalized * (float)_movementSpeed * Time.deltaTime;

        if (velocity.magnitude > dir.magnitude)
            velocity = dir;

        GetComponent<CharacterController>().Move(velocity);
    }

    /// <summary>
    /// _joinTimer grows by 0.8 to 1.2 times the frame time, so a cell waits about its mass in
    /// seconds: mass 40 joins after roughly 40 seconds. Both values are rounded to int before they
    /// are compared.
    /// </summary>
    void CalculateJoin()
    {
        _joinTimer += UnityEngine.Random.Range(0.8f, 1.2f) * Time.deltaTime;
        _joinTime = this._myMass;
        if (System.Convert.ToInt32(_joinTimer) >= System.Convert.ToInt32(_joinTime))
        {
            // Once the join is due, the capsule is turned off and the cell moves toward the
            // biggest cell at 30 units per second. Because the timer keeps growing, the condition
            // stays true on later frames and the cell keeps moving.
            GetComponentInChildren<CapsuleCollider>().enabled = false;
            _startJoin = true;
            _follow = false;
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(_GameController.GetComponent<GameController>()._BiggestAgar.transform.position.x,_GameController.GetComponent<GameController>()._BiggestAgar.transform.position.y,9.8f), 30f * Time.deltaTime);
            // MoveTowards returns the target exactly once it is within one step, so x and y become
            // equal. The cell then passes its mass to the biggest cell, reports its id, rescales
            // that cell and destroys itself.
            if (transform.position.x == _GameController.GetComponent<GameController>()._BiggestAgar.transform.position.x)
            {
                if (transform.position.y == _GameController.GetComponent<GameController>()._BiggestAgar.transform.position.y)
                {
                    _GameController.GetComponent<GameController>()._BiggestAgar.GetComponent<PlayerController>().makeItBigger(_myMass);
                    _MultiplayerController.GetComponent<MultiplayerController>().sendUyduPlayerDestroy(_agarID);
                    _GameController.GetComponent<GameController>()._BiggestAgar.GetComponent<PlayerController>().CalculateScale();
                    DestroyObject(this.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Above mass 10 a timer runs. The interval is 40 minus mass/40 in integer division, so mass
    /// 400 loses one unit every 30 seconds. From mass 1600 up, that formula drops below 1 and
    /// cos(mass/70) is used as the interval instead.
    /// </summary>
    public void DescreaseMass()
    {
        if (_myMass > 10)
        {
            _timer += 1f * Time.deltaTime;
        }
        if (40 - (_myMass / 40)>= 1)
        {
            _decreaseTime = 40 - (_myMass / 40);
        }
        if (40 - (_myMass / 40) < 1)
        {
            _decreaseTime = (float)System.Math.Cos((double)_myMass / 70);
        }
        if (_timer > _decreaseTime)
        {
            if (_myMass > 10)
            {
                makeItBigger(-1);
                // Resetting to 1 rather than 0 makes every interval after the first one second
                // shorter.
                _timer = 1;
            }
        }
    }

    void OnTriggerEnter(Collider input)
    {
        if (input.gameObject.tag == "food")
        {
            makeItBigger(1);
            // Eating food adds 1 mass and reports the food's position and colour id to
            // MultiplayerController before the food is destroyed.
            _MultiplayerController.GetComponent<MultiplayerController>().SendFoodDestroy(input.gameObject.transform.position.x,input.gameObject.transform.position.y,input.gameObject.GetComponent<FoodRandomPlayer>().ColorID);
            DestroyObject(input.gameObject);
        }
        if (input.gameObject.tag == "firebullet")
        {

            string fireBulletID = input.GetComponent<BulletMove>()._fireBulletID;
            DestroyObject(input.gameObject);
            _MultiplayerController.GetComponent<MultiplayerController>().SendDestroyFireBullet(fireBulletID);
            // Absorbing a fire bullet adds 10 mass, the same amount PlayerFire removes.
            makeItBigger(10);
        }
        // Destroyers affect only cells of mass 80 or more. With integer bounds, Random.Range
        // excludes the upper value, so 3 is passed and two new cells are made. DestroyerSplit runs
        // before the mass is cut, so mass 100 shares 60 as two cells of 30 and then keeps 40.
        if (input.gameObject.tag == "destroyer" && this._myMass >= 80)
        {
            Debug.Log("destroyer'a çarptı.");
            DestroyerSplit(UnityEngine.Random.Range(3,4));
            _myMass = _myMass * 2 / 5;
            CalculateSpeed();
            CalculateScale();
            _MultiplayerController.GetComponent<MultiplayerController>().SendDestroyDestroy(input.gameObject.GetComponent<DestroyerController>().DestroyerID);
            DestroyObject(input.gameObject);
        }
        if (input.gameObject.tag == "opponent")
        {
            CrashWith(input.gameObject);
            
        }
    }

    void OnTriggerExit(Collider input)
    {
        if (input.gameObject.tag == "opponent")
        {
            // Clearing _CrashedAgar makes any pending CheckIfStillCrashing find null and do
            // nothing.
            if (_CrashedAgar != null)
            {
                StopCoroutine(coroutine);
                _CrashedAgar = null;
            }
        }
    }

    public void CrashWith(GameObject _agar)
    {
        // A new or different opponent starts a fresh check, while touching the same opponent again
        // does not. The outcome is decided 0.2 seconds later if _CrashedAgar is still set.
        if (_CrashedAgar == null || _CrashedAgar != _agar)
        {
            _CrashedAgar = _agar;
            StartCoroutine(CheckIfStillCrashing(0.2f));
        }
    }

    IEnumerator CheckIfStillCrashing(float s)
    {
        yield return new WaitForSeconds(s);
        if (_CrashedAgar != null)
        {
            // Eating requires at least 1.25 times the opponent's mass: mass 125 eats 100 but not
            // 101. The winner gains the opponent's mass, reports its player and agar ids, clears
            // its name and flags it for removal.
            if (_myMass >= _CrashedAgar.GetComponent<OpponentPlayer>()._myMass *1.25f && !_CrashedAgar.GetComponent<OpponentPlayer>()._destroyMe)
            {
                makeItBigger(_CrashedAgar.GetComponent<OpponentPlayer>()._myMass);
                _MultiplayerController.GetComponent<MultiplayerController>().SendDestroyOpponent(
                    _CrashedAgar.GetComponent<OpponentPlayer>()._PlayerID, _CrashedAgar.GetComponent<OpponentPlayer>()._agarID);

                _CrashedAgar.GetComponent<OpponentPlayer>()._destroyMe = true;
                _CrashedAgar.GetComponentInChildren<TextMeshPro>().text = string.Empty;
                _CrashedAgar.GetComponent<OpponentPlayer>().DestroyMe();
            }
            // Because the eat branch has just set _destroyMe, at most one branch runs per check.
            // Losing, to an opponent of 1.25 times this mass or more, hides this cell, and losing
            // the last cell leaves the table.
            if (_CrashedAgar.GetComponent<OpponentPlayer>()._myMass >= _myMass * 1.25f && !_CrashedAgar.GetComponent<OpponentPlayer>()._destroyMe)
            {
                GetComponent<SpriteRenderer>().enabled = false;
                this.GetComponentInChildren<TextMeshPro>().text = string.Empty;
                this._playerImage.GetComponent<SpriteRenderer>().enabled = false;

                GameObject[] myPlayers = GameObject.FindGameObjectsWithTag("myPlayer");

                if (myPlayers.Length == 1)
                {
                    _MultiplayerController.GetComponent<MultiplayerController>().userLeaveFromTable();
                }
            }

        }
    }

    public void makeItBigger(int _foodMass)
    {
        // Growth is allowed while the current mass is at most maxPlayerSize, so the last gain can
        // take it past that value. Above it, every change, losses included, is skipped.
        if(_MultiplayerController.GetComponent<MultiplayerController>().maxPlayerSize >= _myMass)
        {
            _myMass = _myMass + _foodMass;
            CalculateScale();
            CalculateSpeed();
        }
    }

    public void CalculateScale()
    {
        // Uses the same size formula as OpponentPlayer, so equal masses are drawn at equal sizes;
        // every rescale also rebuilds the camera zoom.
        transform.localScale = new Vector3(0.15f + (_myMass - 1) * 0.0015f, 0.15f + (_myMass - 1) * 0.0015f, 0.15f + (_myMass - 1) * 0.0015f);
        changeCamera();
    }

    public void changeCamera()
    {
        GameObject[] myPlayers = GameObject.FindGameObjectsWithTag("myPlayer");
        if (_Maincamera != null)
        {
            // Zoom is rebuilt from 4.1, adding 0.015 per mass unit across all own cells, and no
            // more cells once it has passed 20. A total of 200 gives 7.1.
            _Maincamera.GetComponent<Camera>().orthographicSize = 4.1f;
            foreach (GameObject player in myPlayers)
            {
                if (_Maincamera.GetComponent<Camera>().orthographicSize <= 20)
                {
                    _Maincamera.GetComponent<Camera>().orthographicSize += player.GetComponent<PlayerController>()._myMass * 0.015f;
                }
            }
        }
        // Only the biggest cell sets the camera object's speed, to one unit below its own.
        if (isBiggestAgar)
        {
            _camera.GetComponent<Movement>()._movementSpeed = _movementSpeed - 1;
        }
    }

    /// <summary>
    /// Spawns kacParca - 1 cells from the myPlayer resource at random offsets of up to 12 times
    /// this cell's scale on each axis. Each copies the sprite, name and custom-image flag, gets a
    /// new Guid id and an equal integer share of three fifths of the mass, and is announced to the
    /// server.
    /// </summary>
    public void DestroyerSplit(int kacParca)
    {

        int _newPlayerMass;
        int _sharedMass = this._myMass * 3 / 5;
        for (int i = 0; i < kacParca - 1; i++)
        {
            GameObject newPlayer = Instantiate(Resources.Load("myPlayer"), new Vector3(this.transform.position.x + UnityEngine.Random.Range(-1.2f,1.2f) * this.transform.localScale.x * 10f, this.transform.position.y + UnityEngine.Random.Range(-1.2f, 1.2f) * this.transform.localScale.y * 10f, 9.8f), Quaternion.identity) as GameObject;
            if (_isUsingCustomImage)
            {
                newPlayer.GetComponent<SpriteRenderer>().sprite = this.GetComponent<SpriteRenderer>().sprite;
                // With a custom image, the overlay sprite is loaded from Rounds/ using the
                // controller's colour id.
                newPlayer.GetComponent<PlayerController>()._playerImage.GetComponent<SpriteRenderer>().sprite = Resources.Load("Rounds/" + _MultiplayerController.GetComponent<MultiplayerController>()._ColorID, typeof(Sprite)) as Sprite;
            }
            else
            {
                newPlayer.GetComponent<SpriteRenderer>().sprite = this.GetComponent<SpriteRenderer>().sprite;
            }
            _newPlayerMass = _sharedMass / (kacParca - 1);
            CalculateScale();
            newPlayer.GetComponent<PlayerController>()._agarID = System.Guid.NewGuid().ToString();
            newPlayer.GetComponentInChildren<TextMeshPro>().text = this._text.GetComponent<TextMeshPro>().text;
            newPlayer.GetComponent<PlayerController>()._myMass = _newPlayerMass;
            newPlayer.GetComponent<PlayerController>().CalculateScale();
            _MultiplayerController.GetComponent<MultiplayerController>().SendCreateNewAgar(newPlayer.transform.position.x, newPlayer.transform.position.y, newPlayer.GetComponent<PlayerController>()._myMass, newPlayer.GetComponent<PlayerController>()._agarID);
            newPlayer.GetComponent<PlayerController>()._isUsingCustomImage = _isUsingCustomImage;
        }
    }

    public void split()
    {
        // Requires mass above 80 and both stick axes non-zero, so purely horizontal or vertical
        // input never splits. Halving uses integer division: mass 81 leaves 40 here and 40 in the
        // new cell.
        if (_myMass > 80 && movement.x != 0 && movement.y != 0)
        {
            GameObject newPlayer = Instantiate(Resources.Load("myPlayer"), new Vector3(this.transform.position.x + this.transform.localScale.x + movement.x * 3 + (_myMass / 40) * 0.1f, this.transform.position.y + this.transform.localScale.y + movement.y * 3 + (_myMass / 40) * 0.1f, 9.8f), Quaternion.identity) as GameObject;
            if (_isUsingCustomImage)
            {
                newPlayer.GetComponent<SpriteRenderer>().sprite = this.GetComponent<SpriteRenderer>().sprite;
                newPlayer.GetComponent<PlayerController>()._playerImage.GetComponent<SpriteRenderer>().sprite = Resources.Load("Rounds/" + _MultiplayerController.GetComponent<MultiplayerController>()._ColorID, typeof(Sprite)) as Sprite;
            }
            else
            {
                newPlayer.GetComponent<SpriteRenderer>().sprite = this.GetComponent<SpriteRenderer>().sprite;
            }
            this._myMass = this._myMass / 2;
            CalculateScale();
            newPlayer.GetComponent<PlayerController>()._agarID = System.Guid.NewGuid().ToString();
            newPlayer.GetComponentInChildren<TextMeshPro>().text = this._text.GetComponent<TextMeshPro>().text;
            newPlayer.GetComponent<PlayerController>()._myMass = this._myMass;
            newPlayer.GetComponent<PlayerController>().CalculateScale();
            // PlayerFirstMove carries the new cell toward endMarker, 19 stick units out, before it
            // starts following the camera in Update.
            newPlayer.GetComponent<PlayerFirstMove>().enabled = true;
            newPlayer.GetComponent<PlayerFirstMove>().startMarker = new Vector3(this.transform.position.x + this.transform.localScale.x + movement.x * 5, this.transform.position.y + this.transform.localScale.y + movement.y * 5, 9.8f);
            newPlayer.GetComponent<PlayerFirstMove>().endMarker = new Vector3(this.transform.position.x + this.transform.localScale.x + movement.x * 19, this.transform.position.y + this.transform.localScale.y + movement.y * 19, 9.8f);
            _MultiplayerController.GetComponent<MultiplayerController>().SendCreateNewAgar(newPlayer.transform.position.x,newPlayer.transform.position.y,newPlayer.GetComponent<PlayerController>()._myMass,newPlayer.GetComponent<PlayerController>()._agarID);
            newPlayer.GetComponent<PlayerFirstMove>().started = true;
            newPlayer.GetComponent<PlayerController>()._isUsingCustomImage = _isUsingCustomImage;

        }
    }

    public void PlayerFire()
    {
        // Requires mass above 30 and diagonal input. The bullet is placed outside the cell on the
        // side given by each axis's sign, pushed further by 4 times the stick value and by 0.1 per
        // whole 30 units of mass. Firing costs 10 mass.
        if (_myMass > 30 && movement.x != 0 && movement.y != 0)
        {
            int x = movement.x > 0.0f ? 1 : -1;
            int y = movement.y > 0.0f ? 1 : -1;
            _MultiplayerController.GetComponent<MultiplayerController>().SendCreateFireBullet(
                transform.position.x + this.transform.localScale.x * x + movement.x*4 + (_myMass/30)*0.1f * x,
                transform.position.y + this.transform.localScale.y * y + movement.y*4 + (_myMass / 30) * 0.1f * y,
                movement.x,
                movement.y
                );
            makeItBigger(-10);
        }
    }
}
