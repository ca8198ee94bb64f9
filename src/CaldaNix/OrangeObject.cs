using UnityEngine;

namespace CaldaNix
{
    /// <summary>
    /// The SDK's object in the scene. Once a frame it runs every coroutine of the SDK one step.
    /// </summary>
    public class OrangeObject : MonoBehaviour
    {
        public const string OBJECT_NAME = "OrangeObject";

        void Update()
        {
            OrangeCoroutine.StartCoroutine();
        }
    }
}
