/*
 * Initializes the shared achievement manager once, when this component's object awakes.
 */
using UnityEngine;

namespace Welnora.Fall
{
    public class GamePlatform : MonoBehaviour
    {
        void Awake()
        {
            Welnora.GamePlatform.GameAchievementManager.Instance.Init();
        }
    } 
}
