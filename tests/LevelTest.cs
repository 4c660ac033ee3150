/*
 * Loads the first level and checks its generated geometry and object behaviours. The terrain's
 * edge collider and mesh, and the ice's mesh and box collider, match fixed values. Crates sleep
 * kinematic with their collider off until visible. The cow breaks into pieces after eight hits,
 * and the pieces are gone after about three seconds. A coin's rotator spins and destroys its
 * parent coin.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class LevelTest : GameTest
{
    /// <summary>
    /// First loaded object of type T, or null when there is none.
    /// </summary>
    static T Get<T>() where T : Object { return Object.FindObjectOfType<T>(); }

    [Fact]
    public void TerrainIceSleepersCowRotatorRowsAndDestroys()
    {
        Boot();
        // Every leaderboard row's parent is sized 400×60.
        foreach (var row in Get<LeaderboardScript>().rows)
            Assert.Equal(new Vector2(400, 60), ((RectTransform)row.GetComponentInChildren<LeaderboardRowScript>(true).transform.parent).sizeDelta);
        SceneManager.LoadScene("easyone");
        Engine.Run(2);

        var terrain = Get<TerrainScript>();
        // The outline drops to y = -10 at both ends and follows the surface points in between.
        Assert.Equal(new[] { new Vector2(-10, -10), new Vector2(-10, 0), new Vector2(150, 4), new Vector2(410, 0), new Vector2(410, -10) }, terrain.GetComponent<EdgeCollider2D>().points);
        var mesh = terrain.GetComponent<MeshFilter>().mesh;
        // Vertex 7 sits on the bottom under x = 150, at minus half the 2.15 depth.
        Assert.Equal(new Vector3(150, -10, -2.15f / 2), mesh.vertices[7]);
        Assert.Equal(new[] { 4, 8, 5, 5, 8, 9 }, mesh.triangles.Skip(18).Take(6));
        Assert.Equal(new[] { 9, 12, 10, 10, 12, 13, 10, 13, 11, 11, 13, 14 }, mesh.triangles.Skip(36));
        mesh = Get<IceScript>().GetComponent<MeshFilter>().mesh;
        Assert.Equal(new Vector3(1, -1, -2.1f / 2), mesh.vertices[7]);
        Assert.Equal(new[] { 0, 2, 1, 1, 2, 3, 4, 6, 5, 5, 6, 7 }, mesh.triangles);
        var ice = Get<IceScript>().GetComponent<BoxCollider2D>();
        Assert.Equal((new Vector2(2, 1), new Vector2(0, -0.5f)), (ice.size, ice.offset));

        var crate = Get<SleepingObject>().gameObject;
        var body = crate.GetComponent<Rigidbody2D>();
        Assert.True(body.isKinematic && body.IsSleeping() && !crate.GetComponent<Collider2D>().enabled);
        // Both the renderer flag and the engine message are set, as happens when visibility
        // changes in play.
        crate.GetComponent<Renderer>().isVisible = true;
        crate.SendMessage("OnBecameVisible");
        Assert.True(!body.isKinematic && crate.GetComponent<Collider2D>().enabled);
        crate.GetComponent<Renderer>().isVisible = false;
        crate.SendMessage("OnBecameInvisible");
        Assert.True(body.isKinematic);

        var cow = Get<CowScript>();
        for (int i = 0; i < 8; i++)
        {
            // A destroyed object converts to false. The cow is alive before each of the eight hits
            // and gone after the last one's step.
            Assert.True(cow);
            cow.SendMessage("OnCollisionEnter2D", new Collision2D());
            Engine.Step();
        }
        Assert.False(cow);
        // The pieces spawn where the cow stood.
        Assert.Equal(new Vector3(170, 3), GameObject.Find("CowPieces(Clone)").transform.position);
        Engine.Run(3.1f);
        Assert.Null(GameObject.Find("CowPieces(Clone)"));

        var rotator = Get<RotatorScript>();
        rotator.SendMessage("OnWillRenderObject");
        // One render call turns the rotator by -100 degrees per second of deltaTime.
        Assert.Equal(-100 * Time.deltaTime, rotator.transform.eulerAngles.z);
        var coin = rotator.transform.parent;
        // Destroy removes the parent coin, not only the rotator.
        rotator.SendMessage("Destroy");
        Engine.Step();
        Assert.False(coin);
    }
}
