/*
 * Spins the listed wheel meshes in proportion to how far the parent's rigidbody moved since the
 * last frame, either always or only while the parent FieldTool is active.
 */
using UnityEngine;

public class FakeWheel : MonoBehaviour
{

    public Transform[] fakeWheels; 

    public bool rotateWhileActive = false;

    Vector3 oldPosition = Vector3.zero;

    Rigidbody _rigidbody;
    FieldTool _tool;

    void Start()
    {
        // Both components are looked up once on the parent, and Update does nothing if either is
        // missing.
        _rigidbody = transform.parent.GetComponent<Rigidbody>();
        _tool = transform.parent.GetComponent<FieldTool>();

    }

    void Update()
    {
        if (_rigidbody != null && _tool != null) {
            if (rotateWhileActive == false || _tool.isActive) {
                // A zero oldPosition means there is no sample yet, so the first frame only records
                // the position. The spin per frame is distance × 8000 × deltaTime degrees.
                if (oldPosition != Vector3.zero) {
                    var speed = (_rigidbody.transform.position - oldPosition).magnitude * 8000;
                    foreach (Transform fakeWheel in fakeWheels) {
                        fakeWheel.Rotate(speed * Time.deltaTime, 0, 0);
                    }
                }
                oldPosition = _rigidbody.transform.position;
            }
        }

    }
}
