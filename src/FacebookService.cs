/*
 * A MonoBehaviour with no members, so adding it adds no behaviour to its object.
 */
using UnityEngine;

public class FacebookService : MonoBehaviour
{
}
