using UnityEngine;

public class ExampleWheelController : MonoBehaviour 
{
	static class Uniforms
	{
		internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
	}

	// wheel rotation
	public float acceleration = 0f;
	Rigidbody m_Rigidbody;

	// The motion vector renderer whose material will be affected by the rotation speed of the wheel
	public Renderer motionVectorRenderer;

	void Start()
	{
		m_Rigidbody = this.GetComponent<Rigidbody>();
		// Unity caps angular velocity at 7 rad/s by default; raising the cap lets the wheel spin
		// fast enough for the blur to show.
		m_Rigidbody.maxAngularVelocity = 100.0f;
	}

	void Update()
	{			
		if (Input.GetKey(KeyCode.UpArrow))
		{
			m_Rigidbody.AddRelativeTorque(new Vector3(-1.0f * acceleration, 0, 0), ForceMode.Acceleration);
		}
		else if (Input.GetKey(KeyCode.DownArrow))
		{
			m_Rigidbody.AddRelativeTorque(new Vector3(1.0f * acceleration, 0, 0), ForceMode.Acceleration);
		}

		// set the shader's "_MotionAmount" property to the rotational speed
		float val = -m_Rigidbody.angularVelocity.x / 100.0f;
		if (motionVectorRenderer) 
		{
			// Dividing by 100 and clamping to ±0.25 means any spin above 25 rad/s gives the same
			// amount. The sign is flipped so that Up-arrow spin gives a positive value.
			motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp( val, -0.25f, 0.25f));
		}
	}
}
