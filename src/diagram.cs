/*
 * Reshapes a four-vertex mesh into a four-axis diagram. Awake finds the vertex lying farthest
 * along each of up, right, left and down, and records that distance as the axis length. SetDiagram
 * places each of those vertices at its ratio times that length along its axis from the object's
 * position, so 0 collapses the vertex onto the centre and 1 restores its extent along the axis.
 */
using UnityEngine;

public class diagram : MonoBehaviour
{
	Plane[]	planes = new Plane[] {
		new Plane(Vector3.up, Vector3.zero),
		new Plane(Vector3.right, Vector3.zero),
		new Plane(Vector3.left, Vector3.zero),
		new Plane(Vector3.down, Vector3.zero),
	};
	int[]	indexs = new int[4];

	void Awake () {
		var worldPos = this.gameObject.transform.position;
		var localMatrix = transform.localToWorldMatrix;
		var meshFilter = GetComponent<MeshFilter>();
		var vertices = meshFilter.mesh.vertices;
		int idx = -1;
		while(++idx < 4) {
			// The offset is measured in world space relative to the object's position, so planes
			// through the origin act as axes through the centre.
			var pos = localMatrix.MultiplyPoint3x4(vertices[idx]) - worldPos;

			int p = -1;
			while(++p < 4) {
				var distance = planes[p].GetDistanceToPoint(pos);
				// A vertex behind or on the plane is skipped. A farther vertex wins because the
				// plane is then shifted out to the current best, so later vertices must exceed it.
				if(distance <= 0) {
					continue;
				}
				indexs[p] = idx;
				planes[p].distance = -distance;
			}
		}

		SetDiagram(new float[] {0,0,0,0});
	}

	public void SetDiagram(float[] ratio) {
		var meshFilter = GetComponent<MeshFilter>();
		var worldPos = this.gameObject.transform.position;
		var worldMatrix = transform.worldToLocalMatrix;

		Vector3[] vertices = new Vector3[4];
		int idx = -1;
		while(++idx < 4) {
			// -distance is the recorded axis length; e.g. a length of 2 with a ratio of 0.5 puts
			// the vertex 1 unit up from the centre.
			var pos = planes[idx].normal * ratio[idx] * -planes[idx].distance + worldPos;
			vertices[indexs[idx]] = worldMatrix.MultiplyPoint3x4(pos);
		}
		meshFilter.mesh.vertices = vertices;
	}

	public void SetPitchingSkill(DMSimpleJSON.JSONClass skills) {
		int idx = -1;
		var ratio = new float[] {0,0,0,0};
		foreach(var skill in skills.Dict) {
			var skillJson = Tables.instance.GetSkill(skill.Key, Tables.eSkillType.pitching);
			if(skillJson == null)continue;
			// Ratios follow the dictionary order of the pitching skills, and more than four would
			// overrun the array.
			ratio[++idx] = skill.Value.AsFloat;
		}
		SetDiagram(ratio);
	}

	public void SetPitchingRatio(DMSimpleJSON.JSONClass skills) {
		var ratio = new float[] {0,0,0,0};
		int idx = -1;
		while(++idx < skills.Count) {
			// Values are read by position, so their order picks up, right, left, down.
			ratio[idx] = skills[idx].AsFloat;
		}
		SetDiagram(ratio);
	}
}
