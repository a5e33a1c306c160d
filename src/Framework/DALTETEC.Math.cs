using System.Collections.Generic;
using UnityEngine;

namespace DALTETEC.Math
{
	public struct DALTETECVector3
	{
		public float x;
		public float y;
		public float z;

		public DALTETECVector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static DALTETECVector3 zero { get { return new DALTETECVector3(0.0f, 0.0f, 0.0f); } }

		public static implicit operator Vector3(DALTETECVector3 v) { return new Vector3(v.x, v.y, v.z); }
		public static implicit operator DALTETECVector3(Vector3 v) { return new DALTETECVector3(v.x, v.y, v.z); }
	}

	/// <summary>
	/// Blends two values: t = 0 gives a, t = 1 gives b.
	/// </summary>
	public interface IMix<V>
	{
		V Mix(V a, V b, float t);
	}

	public struct DALTETECVector3Mix : IMix<DALTETECVector3>
	{
		public DALTETECVector3 Mix(DALTETECVector3 a, DALTETECVector3 b, float t)
		{
			return new DALTETECVector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
	}

	/// <summary>
	/// Plane through point; the inside is the side the normal points to.
	/// </summary>
	public struct DALTETECPlane
	{
		Vector3 normal;
		Vector3 point;

		public DALTETECPlane(Vector3 normal, Vector3 point)
		{
			this.normal = normal;
			this.point = point;
		}

		// Signed: zero or more is inside.
		public float Distance(Vector3 p)
		{
			return Vector3.Dot(normal, p - point);
		}
	}

	public static class DALTETECClip
	{
		sealed class Blend
		{
			public Vertex a;
			public Vertex b;
			public float t;
		}

		/// <summary>
		/// A clipped polygon vertex, expressed over the input points: either one point or a blend of
		/// two such vertices.
		/// </summary>
		public struct Vertex
		{
			int index;
			Blend blend;

			internal Vertex(int index)
			{
				this.index = index;
				blend = null;
			}

			internal Vertex(Vertex a, Vertex b, float t)
			{
				index = -1;
				blend = new Blend();
				blend.a = a;
				blend.b = b;
				blend.t = t;
			}

			public V Sample<V, M>(V[] points) where M : struct, IMix<V>
			{
				if (blend == null)
					return points[index];
				return default(M).Mix(blend.a.Sample<V, M>(points), blend.b.Sample<V, M>(points), blend.t);
			}
		}

		/// <summary>
		/// Sutherland–Hodgman: clips the polygon points[start .. start + count) against each plane in
		/// turn, keeping the inside, and appends the result to output (nothing when all is clipped).
		/// </summary>
		public static void ClipPolygon(DALTETECVector3[] points, DALTETECPlane[] planes, List<Vertex> output, int start, int count)
		{
			DALTETECVector3Mix mix = new DALTETECVector3Mix();
			List<Vertex> polygon = new List<Vertex>(count);
			List<DALTETECVector3> positions = new List<DALTETECVector3>(count);
			for (int i = start; i < start + count; ++i)
			{
				polygon.Add(new Vertex(i));
				positions.Add(points[i]);
			}

			foreach (DALTETECPlane plane in planes)
			{
				if (polygon.Count == 0)
					break;
				List<Vertex> clipped = new List<Vertex>(polygon.Count + 1);
				List<DALTETECVector3> clippedPositions = new List<DALTETECVector3>(polygon.Count + 1);
				Vertex prev = polygon[polygon.Count - 1];
				DALTETECVector3 prevPos = positions[polygon.Count - 1];
				float prevDist = plane.Distance(prevPos);
				for (int i = 0; i < polygon.Count; ++i)
				{
					Vertex cur = polygon[i];
					DALTETECVector3 curPos = positions[i];
					float curDist = plane.Distance(curPos);
					// A new vertex only where the edge strictly crosses the plane.
					if ((prevDist < 0.0f && curDist > 0.0f) || (prevDist > 0.0f && curDist < 0.0f))
					{
						float t = prevDist / (prevDist - curDist);
						clipped.Add(new Vertex(prev, cur, t));
						// Same arithmetic as Vertex.Sample, so later planes see the sampled position.
						clippedPositions.Add(mix.Mix(prevPos, curPos, t));
					}
					if (curDist >= 0.0f)
					{
						clipped.Add(cur);
						clippedPositions.Add(curPos);
					}
					prev = cur;
					prevPos = curPos;
					prevDist = curDist;
				}
				polygon = clipped;
				positions = clippedPositions;
			}
			output.AddRange(polygon);
		}
	}

	/// <summary>
	/// Transform matrix kept as its translation, rotation and scale parts.
	/// </summary>
	public struct DALTETECMatrix4x4
	{
		Vector3 translation;
		Quaternion orientation;
		Vector3 scale;

		public Vector3 position { get { return translation; } }
		public Quaternion rotation { get { return orientation; } }

		public static DALTETECMatrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			DALTETECMatrix4x4 m = new DALTETECMatrix4x4();
			m.translation = position;
			m.orientation = rotation;
			m.scale = scale;
			return m;
		}
	}
}
