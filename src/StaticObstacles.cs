/*
 * A marker with no behavior; Consumable looks for it to relocate crates.
 */
using UnityEngine;

public class StaticObstacles : MonoBehaviour
{
}
