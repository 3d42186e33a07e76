// Stand-in for Unity's navigation agent: no path-finding, it drives straight over the ground to its destination.
namespace UnityEngine.AI
{
    public class NavMeshAgent : MonoBehaviour
    {
        public float speed = 3.5f;
        public bool isStopped;

        bool hasDestination;
        Vector3 destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasDestination = true;
            return true;
        }

        /// <summary>
        /// speed units a second towards the destination's x and z, keeping y, while not stopped.
        /// </summary>
        void Update()
        {
            if (isStopped || !hasDestination)
                return;
            Vector3 here = transform.position;
            Vector3 way = new Vector3(destination.x, here.y, destination.z) - here;
            float step = speed * Time.deltaTime;
            transform.position = way.magnitude <= step ? here + way : here + way.normalized * step;
        }
    }
}
