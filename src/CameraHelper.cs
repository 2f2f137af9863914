using UnityEngine;

/// <summary>
/// Planar-reflection math for PlanarReflections. Planes are Vector4 (a, b, c, d) for the points p
/// with a*p.x + b*p.y + c*p.z + d = 0.
/// </summary>
public static class CameraHelper
{
	/// <summary>
	/// Fills matrix with the reflection across the plane: R = I - 2nn' with translation -2dn.
	/// </summary>
	public static void CalculateReflectionMatrix(ref Matrix4x4 matrix, Vector4 plane)
	{
		matrix.m00 = 1f - 2f * plane.x * plane.x;
		matrix.m01 = -2f * plane.x * plane.y;
		matrix.m02 = -2f * plane.x * plane.z;
		matrix.m03 = -2f * plane.x * plane.w;

		matrix.m10 = -2f * plane.y * plane.x;
		matrix.m11 = 1f - 2f * plane.y * plane.y;
		matrix.m12 = -2f * plane.y * plane.z;
		matrix.m13 = -2f * plane.y * plane.w;

		matrix.m20 = -2f * plane.z * plane.x;
		matrix.m21 = -2f * plane.z * plane.y;
		matrix.m22 = 1f - 2f * plane.z * plane.z;
		matrix.m23 = -2f * plane.z * plane.w;

		matrix.m30 = 0f;
		matrix.m31 = 0f;
		matrix.m32 = 0f;
		matrix.m33 = 1f;
	}

	/// <summary>
	/// The plane through position with the given world normal, in the camera's view space;
	/// sideSign -1 flips which side faces the camera.
	/// </summary>
	public static Vector4 CameraSpacePlane(Camera camera, Vector3 position, Vector3 normal, float sideSign)
	{
		Matrix4x4 worldToCamera = camera.worldToCameraMatrix;
		Vector3 cameraPosition = worldToCamera.MultiplyPoint(position);
		Vector3 cameraNormal = worldToCamera.MultiplyVector(normal).normalized * sideSign;
		return new Vector4(cameraNormal.x, cameraNormal.y, cameraNormal.z, -Vector3.Dot(cameraPosition, cameraNormal));
	}

	/// <summary>
	/// Replaces the projection's near plane with the given view-space clip plane (oblique near-plane
	/// clipping): the third row becomes the scaled plane minus the fourth row.
	/// </summary>
	public static void CalculateObliqueMatrix(ref Matrix4x4 projection, Vector4 clipPlane)
	{
		Vector4 corner = projection.inverse * new Vector4(Mathf.Sign(clipPlane.x), Mathf.Sign(clipPlane.y), 1f, 1f);
		Vector4 scaled = clipPlane * (2f / Vector4.Dot(clipPlane, corner));
		projection.m20 = scaled.x - projection.m30;
		projection.m21 = scaled.y - projection.m31;
		projection.m22 = scaled.z - projection.m32;
		projection.m23 = scaled.w - projection.m33;
	}
}
