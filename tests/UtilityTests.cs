/*
 * Checks DMData's JSON conversions for vectors, quaternions, colours and rects, how short or
 * scalar JSON is spread, and DMData.Compare. It also checks DMPhysics' clamping, angle and
 * collision helpers, DMSmoothAnimation after it is re-enabled, and the range and random-array
 * helpers. Only the animation test resets the engine with World.Fresh and steps frames.
 */
using DMSimpleJSON;
using UnityEngine;
using Xunit;

public class UtilityTests
{
	[Fact]
	public void VectorsQuaternionsColoursAndRectsGoToJsonAndBack()
	{
		JSONArray v2 = DMData.Vector2toJson(new Vector2(1.5f, -2f));
		// Parsing the text form back checks the round trip through a string, not only through the
		// live node.
		Assert.Equal(new Vector2(1.5f, -2f), DMData.Json2Vector2(JSONNode.Parse(v2.ToString())));
		Vector3 v3 = new Vector3(1f, 2f, 3.25f);
		Assert.Equal(v3, DMData.Json2Vector3(DMData.Vector3toJson(v3)));
		// The cast to JSONNode checks that the overload taking a general node gives the same
		// vector.
		Assert.Equal(v3, DMData.Json2Vector3((JSONNode)DMData.Vector3toJson(v3)));
		Vector4 v4 = new Vector4(1f, 2f, 3f, 4f);
		Vector4 back = DMData.Json2Vector4(DMData.Vector4toJson(v4));
		Assert.Equal(4f, back.w);
		Quaternion q = Quaternion.Euler(10f, 20f, 30f);
		Quaternion q2 = DMData.Json2Quatenion(DMData.Quatenion2Json(q));
		Assert.Equal(q.w, q2.w);
		Assert.Equal(q, DMData.Vector4ToQuatenion(DMData.QuatenionToVector4(q)));
		Color c = new Color(0.1f, 0.2f, 0.3f, 0.4f);
		Assert.Equal(0.4f, DMData.Json2Color(DMData.Color2Json(c)).a);
		Assert.Equal(c, DMData.Json2Color((JSONNode)DMData.Color2Json(c)));
		Rect r = DMData.Json2Rect(DMData.Rect2Json(new Rect(1f, 2f, 30f, 40f)));
		Assert.Equal(40f, r.height);
	}

	[Fact]
	public void ShortOrScalarJsonSpreadsOneValue()
	{
		Assert.Equal(new Vector2(3f, 3f), DMData.Json2Vector2(new JSONData("3")));
		// Missing elements become 0, so [1,2] gives a z of 0, while a plain number fills every
		// component.
		Assert.Equal(new Vector3(1f, 2f, 0f), DMData.Json2Vector3(JSONNode.Parse("[1,2]")));
		Assert.Equal(new Vector3(5f, 5f, 5f), DMData.Json2Vector3(new JSONData("5")));
		// A two-element colour array is expected to give opaque black instead of using its values.
		Assert.Equal(new Color(0f, 0f, 0f, 1f), DMData.Json2Color(JSONNode.Parse("[1,1]")));
	}

	[Fact]
	public void CompareUsesFloatThenIntThenText()
	{
		Assert.True(DMData.Compare(3, 3.0f, DMData.eCompare.Equal));
		Assert.True(DMData.Compare(2, 5, DMData.eCompare.LessThan));
		// Mixed number and text still compare as numbers, so 5 >= "5" holds. Two texts support
		// NotEqual, but "a" < "b" comes out false.
		Assert.True(DMData.Compare(5, "5", DMData.eCompare.GreaterEqual));
		Assert.True(DMData.Compare("a", "b", DMData.eCompare.NotEqual));
		Assert.False(DMData.Compare("a", "b", DMData.eCompare.LessThan));
	}

	[Fact]
	public void PhysicsHelpersStayInTheirBounds()
	{
		for (int i = 0; i < 200; i++)
			Assert.True(((Vector3)DMPhysics.RandomVector2(2f)).magnitude <= 2.0001f);
		// The clamp keeps direction: (20,10) against (10,10) scales by 0.5 to (10,5), and the
		// other two cases also halve.
		Assert.Equal(new Vector2(10f, 5f), DMPhysics.LimitRect(new Vector2(20f, 10f), new Vector2(10f, 10f)));
		Assert.Equal(new Vector2(4f, 2f), DMPhysics.LimitRect(new Vector2(8f, 4f), new Vector2(-4f, -4f), new Vector2(4f, 4f)));
		Assert.Equal(new Vector3(2f, 1f, 0.5f), DMPhysics.LimitRect(new Vector3(4f, 2f, 1f), new Vector3(-2f, -2f, -2f), new Vector3(2f, 2f, 2f)));
		// Angles wrap past 360, so 370 becomes 10.
		Assert.Equal(new Vector3(10f, 0f, 0f), DMPhysics.ResetEulerVector3(new Vector3(370f, 0f, 0f)));
		Assert.True(DMPhysics.IsCollision(Vector3.zero, 1f, new Vector3(1.5f, 0f, 0f), 1f));
		// Centres 2 apart with radii 1 and 1 only touch, which is not a collision; centres 1.5
		// apart collide.
		Assert.False(DMPhysics.IsCollision(Vector3.zero, 1f, new Vector3(2f, 0f, 0f), 1f));
	}

	[Fact]
	public void PitchAndYawTurnTheMatrixForward()
	{
		Matrix4x4 m = Matrix4x4.identity;
		Assert.True(Vector3.forward == DMPhysics.MatrixPitchYawToFoward(m, 0f, 0f));
		Assert.True(new Vector3(0f, -1f, 0f) == DMPhysics.MatrixPitchYawToFoward(m, Mathf.PI / 2f, 0f));
		Assert.True(new Vector3(1f, 0f, 0f) == DMPhysics.MatrixPitchYawToFoward(m, 0f, Mathf.PI / 2f));
		m = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, 90f, 0f), Vector3.one); // facing +x
		// With the matrix facing +x, a quarter-turn yaw gives -z, so yaw is applied relative to
		// the matrix.
		Assert.True(new Vector3(0f, 0f, -1f) == DMPhysics.MatrixPitchYawToFoward(m, 0f, Mathf.PI / 2f));
		// Up gives a negative pitch, as a normal just short of up does.
		Assert.Equal(-Mathf.PI / 2f, DMPhysics.normal2angle(Vector3.up).x);
		Assert.True(DMPhysics.normal2angle(new Vector3(0f, 0.998f, 0.06f)).x < -1.4f);
	}

	[Fact]
	public void SmoothAnimationRunsAgainWhenEnabledAgain()
	{
		World.Fresh();
		Animation anim = new GameObject("smooth").AddComponent<Animation>();
		anim.AddClip(new AnimationClip(), "loop");
		anim["loop"].wrapMode = WrapMode.Loop;
		anim.Play("loop");
		DMSmoothAnimation smooth = anim.gameObject.AddComponent<DMSmoothAnimation>();
		Engine.Step(2);
		smooth.enabled = false;
		// Disabling and enabling again must not leave the clip frozen; its time has to advance
		// over the next frames.
		smooth.enabled = true;
		float time = anim["loop"].time;
		Engine.Step(3);
		Assert.True(anim["loop"].time > time);
	}

	[Fact]
	public void RangesAndTheRandomArray()
	{
		DMFloatRange f = new DMFloatRange(2f, 6f);
		Assert.Equal(2f, f.GetValue(0f));
		Assert.Equal(4f, f.GetValue(0.5f));
		Assert.Equal(6f, f.GetValue(1f));
		// The weight is (5 - 2) / (6 - 2) = 0.75, and values past the maximum clamp to 1.
		Assert.Equal(0.75f, f.GetWeight(5f));
		Assert.Equal(1f, f.GetWeight(9f));

		DMRandomArray a = new DMRandomArray(1, 4);
		System.Collections.Generic.List<int> seen = new System.Collections.Generic.List<int>();
		for (int i = 0; i < 3; i++)
			seen.Add(a.GetValue());
		seen.Sort();
		// Bounds 1 and 4 give three draws of 1, 2 and 3, each once, so the upper bound is excluded
		// and no value repeats.
		Assert.Equal(new[] { 1, 2, 3 }, seen.ToArray());
	}
}
