using UnityEngine;

public class ObjectRotatorPhysics : MonoBehaviour
{
    // Degrees per second around each local axis
    public Vector3 RotationSpeed;

    private void Update()
    {
        transform.localRotation = transform.localRotation * Quaternion.Euler(RotationSpeed * Time.deltaTime);
    }
}
