/*
 * Holds a destroyer's ID, which DestroyDestroy messages match to remove it.
 */
using UnityEngine;
using System.Collections;

public class DestroyerController : MonoBehaviour {
    public string DestroyerID;
}
