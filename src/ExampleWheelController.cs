using UnityEngine;

public class ExampleWheelController : MonoBehaviour {
    public float acceleration;

    private Rigidbody m_Rigidbody;

    public Renderer motionVectorRenderer;

    void Start() {
        m_Rigidbody = GetComponent<Rigidbody>();

        // For the purpose of this example, we clamp the max angular velocity
        // of the rigidbody, because high values lead to weird artefacts.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update() {
        // If both arrows are held, Up wins.
        if (Input.GetKey(KeyCode.UpArrow)) {
            // Up torques about local -x. The minus in motionAmount turns that spin into a positive
            // amount.
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f, 0f, 0f) * acceleration,
                                          ForceMode.Acceleration);
        } else if (Input.GetKey(KeyCode.DownArrow)) {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f, 0f, 0f) * acceleration,
                                          ForceMode.Acceleration);
        }

        // Pass the angular velocity to the wheel shader to enable motion blur based on
        // the amount of rotation.
        float motionAmount = -m_Rigidbody.angularVelocity.x / 100f;

        if (motionVectorRenderer) {
            // Renderer.material gives this renderer its own material copy. Example: angular
            // velocity x of -50 gives 0.5, clamped to 0.25, so the blur stops growing past 25 in
            // either direction.
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(motionAmount, -0.25f, 0.25f));
        }
    }

    static class Uniforms {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
}
