/*
 * Builds a box-like ice block from rect and width. It has a top face and a front face that use the
 * upper and lower halves of the texture, and a matching 2D box collider. The block is also drawn
 * as an editor gizmo.
 */
using UnityEngine;

public class IceScript : MonoBehaviour {

    public Material material;
    public PhysicsMaterial2D physicsMaterial;
    public Rect rect = new Rect(-1, -1, 2, 1);
    public float width = 2.1f;

    /// <summary>
    /// Builds the visible mesh and fits the collider and its material at runtime from rect and width.
    /// </summary>
    void Awake()
    {
        // The top face runs from z = +half to z = -half at y = yMax, and the front face drops from
        // yMax to yMin at z = -half. With the default width of 2.1, half is 1.05.
        float half = width / 2;
        // setup mesh
        Vector3[] vertices = new Vector3[8];
        vertices[0] = new Vector3(rect.xMin, rect.yMax, half);
        vertices[1] = new Vector3(rect.xMin, rect.yMax, -half);
        vertices[2] = new Vector3(rect.xMax, rect.yMax, half);
        vertices[3] = new Vector3(rect.xMax, rect.yMax, -half);
        vertices[4] = new Vector3(rect.xMin, rect.yMax, -half);
        vertices[5] = new Vector3(rect.xMin, rect.yMin, -half);
        vertices[6] = new Vector3(rect.xMax, rect.yMax, -half);
        vertices[7] = new Vector3(rect.xMax, rect.yMin, -half);

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = new int[] { 0, 2, 1, 1, 2, 3, 4, 6, 5, 5, 6, 7 };

        // The top face samples v from 0.5 to 1 and the front face samples v from 0 to 0.5.
        mesh.uv = new Vector2[] { 
            new Vector2(0, 1), new Vector2(0, 0.5f), new Vector2(1, 1), new Vector2(1, 0.5f), 
            new Vector2(0, 0.5f), new Vector2(0, 0), new Vector2(1, 0.5f), new Vector2(1, 0)
        };

        mesh.RecalculateNormals();

        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter == null) filter = gameObject.AddComponent<MeshFilter>();
        filter.mesh = mesh;

        MeshRenderer renderer = GetComponent<MeshRenderer>();
        if (renderer == null) renderer = gameObject.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = material;

        // setup physics
        BoxCollider2D collider = GetComponent<BoxCollider2D>();
        if (collider == null) collider = gameObject.AddComponent<BoxCollider2D>();
        collider.sharedMaterial = physicsMaterial;
        // With the default rect (-1, -1, 2, 1), the size is (2, 1) and the offset is (0, -0.5).
        collider.size = rect.size;
        collider.offset = rect.center;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(transform.TransformPoint(new Vector3(rect.center.x, rect.center.y)), new Vector3(rect.width, rect.height));
        Vector3[] vertices = new Vector3[4];
        vertices[0] = transform.TransformPoint(new Vector3(rect.xMin, rect.yMax));
        vertices[1] = transform.TransformPoint(new Vector3(rect.xMin, rect.yMin));
        vertices[2] = transform.TransformPoint(new Vector3(rect.xMax, rect.yMax));
        vertices[3] = transform.TransformPoint(new Vector3(rect.xMax, rect.yMin));

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
        mesh.RecalculateNormals();
        Gizmos.color = new Color(1, 1, 1, 0.5f);
        Gizmos.DrawMesh(mesh);
        // The temporary mesh is destroyed right after drawing, so meshes do not pile up on each
        // gizmo redraw.
        DestroyImmediate(mesh);
    }
}
