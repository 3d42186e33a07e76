/*
 * Forwards each physics collision on this object, with the object itself, to CollisionHandler,
 * which must be assigned first.
 */
using UnityEngine;

namespace DigitalRuby.PyroParticles
{
    public class FireCollisionForwardScript : MonoBehaviour
    {
        /// <summary>
        /// Collision handler
        /// </summary>
        public ICollisionHandler CollisionHandler;

        public void OnCollisionEnter(Collision col)
        {
            CollisionHandler.HandleCollision(gameObject, col);
        }
    }
}
