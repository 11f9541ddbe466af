/*
 * Declares an empty MonoBehaviour named CharacterController with no members.
 */
using UnityEngine;

namespace Welnora.Rush.Managers
{
    public class CharacterController : MonoBehaviour
    {
    }
}
