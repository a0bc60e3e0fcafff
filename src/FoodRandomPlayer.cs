/*
 * Holds a food item's colour index, parsed from the server's Food message.
 */
using UnityEngine;
using System.Collections;

public class FoodRandomPlayer : MonoBehaviour {
    public int ColorID;
}
