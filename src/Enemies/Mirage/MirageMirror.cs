using UnityEngine;

namespace Enemies.Mirage
{
    /// <summary>
    /// A mirror on one of Mirage's orbits. MirageAI numbers it and shatters it at the end of
    /// phase one.
    /// </summary>
    public class MirageMirror : MonoBehaviour
    {
        public enum State
        {
            Idle,
            Shattering
        };

        public int ID;
        public State state;

        public void Die()
        {
            Destroy(gameObject);
        }
    }
}
