/*
 * Builds ground from the points polyline: an edge collider with a platform effector, closed down
 * to the bottom corners of bounds, plus a mesh. Setup writes four vertices per point and three
 * quads per segment through the helpers (surface, front band, fill to bounds.yMin), then adds a
 * cap at the last point.
 */
using UnityEngine;

public class TerrainScript : MonoBehaviour {

	public PhysicsMaterial2D material;

	public Material[] materials;

	public float width = 2.15f;

	public float upperEdge = 0.9f;

	public float lowerEdge = 0.1f;

	public Vector2 textureScale = Vector2.one;

	private float halfWidth;

	private float sideHeight;

	private float minSideHeight;

	public float minHeight = 1;

	public Vector3[] controlVertices = new Vector3[] { new Vector3(-3, -1, 0), new Vector3(3, -1, 0) };

	public Vector3[] tangentVertices = new Vector3[] { new Vector3(-2, -1, 0), new Vector3(2, -1, 0) };

	public Vector2[] points = new Vector2[] { new Vector2(-3, -1), new Vector2(3, -1) };

	public Rect bounds;

	private const int rowCount = 4;

	[System.NonSerialized]
	public bool preview;

	void Awake() {
		// Objects on the default layer move to layer 10, the ground layer RustyScript checks for
		// slip.
		if (gameObject.layer == 0) gameObject.layer = 10;
	}

	// Use this for initialization
	void Start() {
		Setup();
	}

	public void Setup(bool createCollider = true) {
		halfWidth = width / 2.0f;
		// The front band's world height: edges 0.9 and 0.1 at a y scale of 1 give 0.8.
		sideHeight = (upperEdge - lowerEdge) * textureScale.y;

		if (createCollider) {
			// Points (-3,-1),(3,-1) become bounds.min, (-3,-1), (3,-1), (xMax, yMin).
			Vector2[] col2DPoints = new Vector2[points.Length + 2];
			points.CopyTo(col2DPoints, 1);

			col2DPoints[0] = bounds.min;
			col2DPoints[col2DPoints.Length - 1] = new Vector2(bounds.xMax, bounds.yMin);

			var collider = GetComponent<EdgeCollider2D>();
			if (collider == null) {
				collider = gameObject.AddComponent<EdgeCollider2D>();
			}
			
			collider.sharedMaterial = material;
			collider.points = col2DPoints;
			collider.usedByEffector = true;

			if (GetComponent<PlatformEffector2D>() == null) gameObject.AddComponent<PlatformEffector2D>();
		}

		// For two points: 11 vertices, and 30 indices from one segment's 18 plus 12 for the two
		// cap quads.
		Vector3[] meshPoints = new Vector3[points.Length * rowCount + 3];
		Vector2[] uvs = new Vector2[points.Length * rowCount + 3];
		int[] triangles = new int[(points.Length - 1) * 3 * 2 * 3 + 2 * 3 * 2];

		// Generating first points
		SetMeshVertices(meshPoints, 0);
		SetMeshUVs(uvs, 0);
		// Each point from the second onward builds quads back to the previous point, whose rows
		// already exist.
		for (int i = 1; i < points.Length; i++) {
			SetMeshVertices(meshPoints, i);
			SetMeshUVs(uvs, i);
			SetMeshTriangles(triangles, i - 1);
		}

		Vector2 lastPoint = points[points.Length - 1];
		int position = points.Length * rowCount;

		// Generating last points
		meshPoints[position] = new Vector3(lastPoint.x, lastPoint.y, 1.0f);
		meshPoints[position + 1] = new Vector3(lastPoint.x, lastPoint.y - sideHeight, 1.0f);
		meshPoints[position + 2] = new Vector3(lastPoint.x, bounds.yMin, 1.0f);

		uvs[position] = new Vector2((lastPoint.x + 1.0f) * textureScale.x, upperEdge);
		uvs[position + 1] = new Vector2((lastPoint.x + 1.0f) * textureScale.x, lowerEdge);
		uvs[position + 2] = new Vector2((lastPoint.x + 1.0f) * textureScale.x, 0);

		// The last segment index; for two points it is 17, so the cap starts at 18.
		int lastSegmentIndex = (points.Length - 1) * 3 * 6 - 1;
		// The last point's front surface vertex; the cap quads join it and the two rows below it
		// to the three cap vertices.
		int lastRow = position - rowCount + 1;
		for (int i = 0; i < 2; i++) {
			int startIndex = lastSegmentIndex + 1 + i * 6;
			triangles[startIndex] = lastRow + i;
			triangles[startIndex + 1] = position + i;
			triangles[startIndex + 2] = lastRow + i + 1;

			triangles[startIndex + 3] = lastRow + i + 1;
			triangles[startIndex + 4] = position + i;
			triangles[startIndex + 5] = position + i + 1;
		}

		var mesh = new Mesh();
		mesh.vertices = meshPoints;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.RecalculateNormals();
		var renderer = GetComponent<MeshRenderer>();
		if (renderer == null) {
			renderer = gameObject.AddComponent<MeshRenderer>();
		} else {
			renderer.enabled = true;
		}
		var meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null) {
			meshFilter = gameObject.AddComponent<MeshFilter>();
		}

		renderer.materials = materials;
		meshFilter.mesh = mesh;
	}

	private void SetMeshVertices(Vector3[] vertices, int position) {
		// Rows 0 and 1 are the surface at +halfWidth and -halfWidth, row 2 lies sideHeight lower,
		// and row 3 is at bounds.yMin.
		vertices[position * rowCount] = new Vector3(points[position].x, points[position].y, halfWidth);
		vertices[position * rowCount + 1] = new Vector3(points[position].x, points[position].y, -halfWidth);
		vertices[position * rowCount + 2] = new Vector3(points[position].x, points[position].y - sideHeight, -halfWidth);
		vertices[position * rowCount + 3] = new Vector3(points[position].x, bounds.yMin, -halfWidth);
	}

	private void SetMeshUVs(Vector2[] uvs, int position) {
		// U is x times textureScale.x, so the texture tiles along the ground; V runs 1, upperEdge,
		// lowerEdge, 0 down the rows.
		uvs[position * rowCount] = new Vector2(points[position].x * textureScale.x, 1);
		uvs[position * rowCount + 1] = new Vector2(points[position].x * textureScale.x, upperEdge);
		uvs[position * rowCount + 2] = new Vector2(points[position].x * textureScale.x, lowerEdge);
		uvs[position * rowCount + 3] = new Vector2(points[position].x * textureScale.x, 0);
	}

	private void SetMeshTriangles(int[] triangles, int position) {
		// Quad i joins rows i and i+1 with the next point's rows, rowCount vertices later: segment
		// 1, quad 2 writes 6,10,7 and 7,10,11 at index 30.
		int planeCount = 3;
		int planeStepSize = planeCount * 6;
		for (int i = 0; i < planeCount; i++) {
			int index = position * planeStepSize + i * 6;
			int startIndex = position * rowCount + i;
			triangles[index] = startIndex;
			triangles[index + 1] = startIndex + rowCount;
			triangles[index + 2] = startIndex + 1;

			triangles[index + 3] = startIndex + 1;
			triangles[index + 4] = startIndex + rowCount;
			triangles[index + 5] = startIndex + rowCount + 1;
		}
	}
}
