/*
 * Empty component with no behaviour; it only imports the LeaderBoard namespace.
 */
using UnityEngine;
using LeaderBoard;

public class TestScript : MonoBehaviour
{
}
