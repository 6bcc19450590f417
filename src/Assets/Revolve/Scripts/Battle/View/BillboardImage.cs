/*
 * Each frame this turns the object to face a camera transform, looking up an object tagged
 * "FieldCamera" while none is assigned. SetLook can aim from the fixed Center point instead of the
 * object's own position, and then puts the object back. Its flags can turn the object to face away
 * from the camera, or flatten the look target so the rotation stays level.
 */
using UnityEngine;

namespace Assets.Revolve.Scripts.Battle.View
{
    public class BillboardImage : MonoBehaviour
    {
        public Transform targetCamera;
        [SerializeField] private bool SetCenter;
        [SerializeField] private Vector3 Center;
        [SerializeField] private bool IsRivers;
        [SerializeField] private bool YOnlyBillboad;
        [SerializeField] private bool YIgnoreBillboad;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if(targetCamera == null)
            {
                // The tag lookup repeats every frame until a tagged object exists.
                var temp = GameObject.FindGameObjectWithTag("FieldCamera");
                if (temp != null)
                    targetCamera = temp.transform;
            }
            SetLook();
        }

        [ContextMenu("Look")]
        void SetLook()
        {
            if (targetCamera != null)
            {
                var pos = transform.position;
                if (SetCenter){
                    transform.position= Center;
                }

                var look = targetCamera.transform.position;

                if(IsRivers){
                    var dif = (targetCamera.transform.position - transform.position);
                    // Aims at a point one unit directly away from the camera, so the forward axis
                    // points away from it.
                    look = transform.position - dif.normalized;
                }
                if (YOnlyBillboad){
                    // Giving the target the object's own height keeps the rotation about the
                    // vertical axis only.
                    look.y = transform.position.y;
                }
                if (YIgnoreBillboad)
                {
                    // Matching x keeps the rotation out of the object's x direction.
                    look.x = transform.position.x; 
                }

                transform.LookAt(look);

                if (SetCenter)
                {
                    transform.position = pos;
                }
            }
        }
    }
}
