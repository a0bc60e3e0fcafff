using UnityEngine;
using System.Collections;

public class GameController : MonoBehaviour {

    public GameObject _BiggestAgar = null;

    // Update is called once per frame
    void Update () {
        GameObject[] myPlayers = GameObject.FindGameObjectsWithTag("myPlayer");
        // The own cell with the largest mass becomes the biggest; on a tie the current one stays.
        foreach (GameObject player in myPlayers)
        {
            if (_BiggestAgar == null || player.GetComponent<PlayerController>()._myMass > _BiggestAgar.GetComponent<PlayerController>()._myMass)
            {
                _BiggestAgar = player;
            }
        }
        foreach (GameObject player in myPlayers)
        {
            player.GetComponent<PlayerController>().isBiggestAgar = player == _BiggestAgar;
        }
    }
}
