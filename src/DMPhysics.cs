/*
 * Static vector helpers: wrapping Euler angles, testing sphere overlap, picking a random point in
 * a disc, clamping a 2D or 3D offset to box bounds, turning a direction into pitch and yaw, and
 * turning a matrix's forward axis by pitch and yaw. The methods share no state and can be called
 * in any order.
 */
using UnityEngine;

public class DMPhysics : MonoBehaviour
{
	/// <summary>
	/// Shifts each component by whole turns of 360 until it lies in [-180, 180], so 370 becomes 10
	/// and -190 becomes 170; exactly 180 and -180 are kept as they are.
	/// </summary>
	public static Vector3 ResetEulerVector3(Vector3 vec)
	{
		while (vec.x > 180) {
			vec.x -= 360;
		}
		while (vec.x < -180) {
			vec.x += 360;
		}
		while (vec.y > 180) {
			vec.y -= 360;
		}
		while (vec.y < -180) {
			vec.y += 360;
		}
		while (vec.z > 180) {
			vec.z -= 360;
		}
		while (vec.z < -180) {
			vec.z += 360;
		}
		return vec;
	}

	/// <summary>
	/// Compares squared distance against the squared sum of radii to avoid a square root; the test
	/// is strict, so centres 3 apart with radii 1 and 2 (9 &lt; 9) do not count as colliding.
	/// </summary>
	public static bool IsCollision(Vector3 aCoor, float aRadius, Vector3 bCoor, float bRadius)
	{
		Vector3 axy = aCoor - bCoor;
		float r = aRadius + bRadius;
		return ((axy.x * axy.x) + (axy.y * axy.y) + (axy.z * axy.z)) < (r * r);
	}

	// 원 내부의 임의의 위치를 구한다
	public static Vector2 RandomVector2(float radius)
	{
		// Distance and angle are drawn separately: the distance uniformly in [0, radius] and the
		// angle in radians over a full turn.
		float r = UnityEngine.Random.Range(0, radius);
		float angle = UnityEngine.Random.Range(0, Mathf.PI * 2.0f);
		return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
	}

	/// <summary>
	/// Clamps x first, then y, and scales the other component by the same ratio so the direction is
	/// kept. Because y is tested after x's rescale, (10, 20) with limit (5, 5) becomes (5, 10),
	/// then (2.5, 5).
	/// </summary>
	public static Vector2 LimitRect(Vector2 distance, Vector2 limit)
	{
		if (distance.x < -limit.x) {
			float scaleFactor = -limit.x / distance.x;
			distance.x = -limit.x;
			distance.y *= scaleFactor;
		}

		if (distance.x > limit.x) {
			float scaleFactor = limit.x / distance.x;
			distance.x = limit.x;
			distance.y *= scaleFactor;
		}

		if (distance.y > limit.y) {
			float scaleFactor = limit.y / distance.y;
			distance.x *= scaleFactor;
			distance.y = limit.y;
		}

		if (distance.y < -limit.y) {
			float scaleFactor = -limit.y / distance.y;
			distance.x *= scaleFactor;
			distance.y = -limit.y;
		}
		return distance;
	}

	/// <summary>
	/// Same order as the symmetric overload, but each ratio is bound divided by value, so direction
	/// is kept only when they share a sign; e.g. (-8, 2) with min (-4, -4) gives ratio 0.5 and (-4,
	/// 1).
	/// </summary>
	public static Vector2 LimitRect(Vector2 distance, Vector2 limitMin, Vector2 limitMax)
	{
		if (distance.x < limitMin.x) {
			float scaleFactor = limitMin.x / distance.x;
			distance.x = limitMin.x;
			distance.y *= scaleFactor;
		}

		if (distance.x > limitMax.x) {
			float scaleFactor = limitMax.x / distance.x;
			distance.x = limitMax.x;
			distance.y *= scaleFactor;
		}

		if (distance.y > limitMax.y) {
			float scaleFactor = limitMax.y / distance.y;
			distance.x *= scaleFactor;
			distance.y = limitMax.y;
		}

		if (distance.y < limitMin.y) {
			float scaleFactor = limitMin.y / distance.y;
			distance.x *= scaleFactor;
			distance.y = limitMin.y;
		}

		return distance;
	}

	/// <summary>
	/// Clamps x, then y, then z, and each clamp rescales the other two components, so later axes
	/// test values that earlier clamps already shrank.
	/// </summary>
	public static Vector3 LimitRect(Vector3 distance, Vector3 limitMin, Vector3 limitMax)
	{
		if (distance.x < limitMin.x) {
			float scaleFactor = limitMin.x / distance.x;
			distance.x = limitMin.x;
			distance.y *= scaleFactor;
			distance.z *= scaleFactor;
		}
		
		if (distance.x > limitMax.x) {
			float scaleFactor = limitMax.x / distance.x;
			distance.x = limitMax.x;
			distance.y *= scaleFactor;
			distance.z *= scaleFactor;
		}
		
		if (distance.y > limitMax.y) {
			float scaleFactor = limitMax.y / distance.y;
			distance.x *= scaleFactor;
			distance.y = limitMax.y;
			distance.z *= scaleFactor;
		}
		
		if (distance.y < limitMin.y) {
			float scaleFactor = limitMin.y / distance.y;
			distance.x *= scaleFactor;
			distance.y = limitMin.y;
			distance.z *= scaleFactor;
		}

		if (distance.z > limitMax.z) {
			float scaleFactor = limitMax.z / distance.z;
			distance.x *= scaleFactor;
			distance.y *= scaleFactor;
			distance.z = limitMax.z;
		}

		if (distance.z < limitMin.z) {
			float scaleFactor = limitMin.z / distance.z;
			distance.x *= scaleFactor;
			distance.y *= scaleFactor;
			distance.z = limitMin.z;
		}

		return distance;
	}

	/// <summary>
	/// Returns (pitch, yaw) in radians for a unit direction: yaw is 0 along +z, +π/2 along +x and π
	/// along -z, and pitch is negative when y is up. Nearly vertical input (|y| ≥ 0.999) gives yaw
	/// 0 and pitch ±π/2, and a zero vector gives (0, 0). Example (0, 0.5, 0.866): t = 0.866, yaw 0,
	/// pitch -π/6. The ternaries keep the acos inputs inside its domain when rounding pushes them
	/// to 1.
	/// </summary>
	public static Vector2 normal2angle(Vector3 normal)
	{
		Vector2 angle = Vector2.zero;
		if (Mathf.Abs(normal.y) < 0.999f) {
			float t = Mathf.Sqrt(normal.x * normal.x + normal.z * normal.z);
			if (t == 0) {
				return angle;
			}
			float n = normal.z / t;
			angle.y = Mathf.Abs(n) < 1 ? Mathf.Acos(n) : n < 0 ? Mathf.PI : 0;
			if (normal.x < 0) {
				angle.y = -angle.y;
			}
			angle.x = t < 1 ? Mathf.Acos(t) : 0;
			if (normal.y > 0) {
				angle.x = -angle.x;
			}
		} else {
			angle.x = normal.y < 0 ? Mathf.PI / 2 : -Mathf.PI / 2;
		}
		return angle;
	}

	/// <summary>
	/// Takes the third column as the forward axis, turns it toward the second column by pitch
	/// (identity with pitch π/2 gives (0, -1, 0)), then about world Y by yaw with y unchanged ((0,
	/// 0, 1) with yaw π/2 gives (1, 0, 0)). Angles are radians, and with both zero the column comes
	/// back unchanged.
	/// </summary>
	public static Vector3 MatrixPitchYawToFoward(Matrix4x4 src, float pitch, float yaw)
	{
		Vector3 desc = new Vector3(src.m02, src.m12, src.m22);
		if (pitch != 0) {
			float cos = Mathf.Cos(pitch);
			float sin = Mathf.Sin(pitch);
			float ncs = -sin;
			float cpcs = cos;
			desc.x = ncs * src.m01 + cpcs * src.m02;
			desc.y = ncs * src.m11 + cpcs * src.m12;
			desc.z = ncs * src.m21 + cpcs * src.m22;
			// The pitched forward is written back into the local copy of the struct, so the yaw
			// step turns the pitched vector; the caller's matrix is not changed.
			src.m02 = desc.x;
			src.m12 = desc.y;
			src.m22 = desc.z;
		}
		if (yaw != 0) {
			float cos = Mathf.Cos(yaw);
			float sin = -Mathf.Sin(yaw);
			float ncs = -sin;
			float cpcs = cos;
			desc.x = src.m02 * cos + src.m22 * ncs;
			desc.z = src.m02 * sin + src.m22 * cpcs;
		}
		return desc;
	}
}
