/*
 * Grows a root mesh step by step. Each iteration turns the heading sideways at random, then stops
 * if the next point leaves the bounds box or overlaps growth-layer geometry. Otherwise it bends
 * the step downward or levels it off depending on the height above ground, appends a node and
 * rebuilds the tube mesh and its collider. After each wait it may spawn a thinner, shorter copy
 * from an earlier node. When the active file's Kaizo is on, the random stream is reseeded from
 * seed before each draw, so growth repeats the same way on every run.
 */
using CharacterCreator;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProcRoots : MonoBehaviour
{
    public float iterationTime = 1;
    public float nodeDist = 0.2f;
    public int circleVerts = 8;
    public float radius = 0.1f;
    public float maxRadius = 0.2f;
    public float maxTurn = 10f;
    public int maxIterations = 20;
    public float chanceOfSubRoot = 0.2f;
    public BoxCollider bounds;
    public ProcRoots subRootPrefab;
    public int seed = 100;
    public LayerMask growthLayerMask;

    /// <summary>
    /// Horizontal heading in local space; the downward tilt is applied per step and never stored
    /// here.
    /// </summary>
    Vector3 growDir = Vector3.forward;
    MeshFilter mf;
    List<Vector3> nodes = new List<Vector3>();
    float fallAngleChange = 12;
    float maxFall = 20;
    float minFallHeight = 0.3f;
    /// <summary>
    /// Downward tilt in degrees, kept between 0 and maxFall and carried from step to step.
    /// </summary>
    float fallAngle;

    void Start()
    {
        mf = GetComponent<MeshFilter>();
        nodes.Add(Vector3.zero);
        StartCoroutine(SpreadRoots());
    }

    IEnumerator SpreadRoots()
    {
        // The collider is added once and given each rebuilt mesh.
        var col = gameObject.AddComponent<MeshCollider>();
        for (int i = 0; i < maxIterations; i++)
        {
            TurnGrowthHorizontally();

            var destPt = nodes.Last() + growDir * nodeDist;
            var destWorldPt = transform.TransformPoint(destPt);
            if ((bounds != null && !bounds.bounds.Contains(destWorldPt)) || Physics.CheckSphere(destWorldPt, 0.1f, growthLayerMask, QueryTriggerInteraction.Ignore))
            {
                // With only the start node there is no tube to draw, so the object removes itself.
                if (nodes.Count < 2)
                    Destroy(gameObject);
                break;
            }

            // Height of the root's underside above the ground, computed as point height minus
            // radius minus hit height; with no ground within 100 units it counts as infinitely
            // high.
            float groundDist = Physics.Raycast(destWorldPt, Vector3.down, out RaycastHit groundHit, 100f, growthLayerMask, QueryTriggerInteraction.Ignore) ? destWorldPt.y - radius - groundHit.point.y : float.MaxValue;
            var vertiDir = TurnGrowthVertically(groundDist);
            // The new node follows the tilted direction, while growDir itself stays level.
            var newNode = nodes[nodes.Count - 1] + vertiDir * nodeDist;
            nodes.Add(newNode);
            RebuildMesh();
            col.sharedMesh = mf.sharedMesh;

            yield return new WaitForSeconds(iterationTime);

            // Sub-roots branch from the third-last node, two steps behind the tip.
            if (nodes.Count > 3)
                TryMakingSubroots(nodes[nodes.Count - 3], i);
        }
    }

    void TryMakingSubroots(Vector3 pos, int iteration)
    {
        if (PlayerData.activeFile.Kaizo)
            Random.InitState(seed);

        // A branch needs more than 4 iterations on this root, at least 3 iterations left and a
        // clear 0.5-radius sphere around the spot.
        if (Random.value < chanceOfSubRoot && maxIterations > 4 && iteration < maxIterations-3 && !Physics.CheckSphere(transform.TransformPoint(pos), 0.5f, growthLayerMask, QueryTriggerInteraction.Ignore))
        {
            int angleChange = Random.Range(-45, 45);
            Quaternion rootRot = Quaternion.Euler(0, angleChange, 0) * transform.rotation;
            var subRoot = Instantiate(subRootPrefab, transform.TransformPoint(pos), rootRot);
            subRoot.bounds = bounds;
            // The child gets half the iterations, so 20 becomes 10. It tapers from this root's tip
            // radius: with radius 0.1 and maxRadius 0.2, the child runs from 0.1 down to 0.05.
            subRoot.maxIterations = (int)(maxIterations * 0.5f);
            subRoot.maxRadius = radius;
            subRoot.radius = radius * (radius / maxRadius);
        }

        // The next seed is drawn from the stream just used, chaining each reseed to the previous
        // one.
        seed = (int)(Random.value * 10000);
    }    

    Vector3 TurnGrowthVertically(float groundDist)
    {
        // A point at or below the ground keeps the level heading.
        if (groundDist <= 0)
            return growDir;

        // Above minFallHeight the tilt rises by 12 degrees per step, capped at 20, so it goes 0,
        // 12, 20; near the ground it eases back toward 0.
        if (groundDist > minFallHeight)
            fallAngle = Mathf.Clamp(fallAngle + fallAngleChange, 0, maxFall);
        else
            fallAngle = Mathf.Clamp(fallAngle - fallAngleChange, 0, maxFall);

        return Quaternion.Euler(fallAngle, 0, 0) * growDir;
    }

    void TurnGrowthHorizontally()
    {
        if (PlayerData.activeFile.Kaizo)
            Random.InitState(seed);

        float angleChange = Random.Range(-maxTurn, maxTurn);
        growDir = Quaternion.Euler(0, angleChange, 0) * growDir;

        seed = (int)(Random.value * 10000);
    }

    void RebuildMesh()
    {
        var mesh = new Mesh();
        // Each node except the last gets a ring of circleVerts vertices, and one tip vertex sits
        // at the last node, so 3 nodes with 8 verts give 17.
        Vector3[] verts = new Vector3[circleVerts * (nodes.Count - 1) + 1];
        for (int nI = 0; nI < nodes.Count - 1; nI++)
        {
            // The radius tapers from near maxRadius at the base toward radius at the tip; with 5
            // nodes the first ring uses t = 4/5.
            var currentRadius = Mathf.Lerp(radius, maxRadius, (float)(nodes.Count - nI - 1) / nodes.Count);
            for (int cI = 0; cI < circleVerts; cI++)
            {
                var segDir = (nodes[nI + 1] - nodes[nI]).normalized;
                // Each ring is laid out around the segment axis, starting from a vector
                // perpendicular to the segment and transform.up.
                var perpDir = Vector3.Cross(segDir, transform.up).normalized;
                var angle = (360f / circleVerts) * cI;
                var newPos = nodes[nI] + Quaternion.AngleAxis(angle, segDir) * perpDir * currentRadius;
                verts[nI * circleVerts + cI] = newPos;
            }
        }
        verts[verts.Length - 1] = nodes[nodes.Count - 1];
        mesh.vertices = verts;

        // Six indices per quad between neighbouring rings, plus three per tip triangle: 3 nodes
        // with 8 verts give 48 + 24 = 72.
        int[] tris = new int[circleVerts * (nodes.Count - 2) * 6 + circleVerts * 3];
        for (int nI = 0; nI < nodes.Count - 2; nI++)
        {
            for (int cI = 0; cI < circleVerts; cI++)
            {
                var p00 = nI * circleVerts + (cI + 0);
                // The modulo wraps the last column back to the first so each ring closes.
                var p10 = nI * circleVerts + (cI + 1) % circleVerts;
                var p01 = (nI + 1) * circleVerts + cI;
                var p11 = (nI + 1) * circleVerts + (cI + 1) % circleVerts;
                var ti0 = (nI * circleVerts + cI) * 6;
                tris[ti0 + 0] = p00;
                tris[ti0 + 1] = p10;
                tris[ti0 + 2] = p01;
                tris[ti0 + 3] = p11;
                tris[ti0 + 4] = p01;
                tris[ti0 + 5] = p10;
            }
        }

        //Add tip
        for (int cI = 0; cI < circleVerts; cI++)
        {
            var p00 = (nodes.Count - 2) * circleVerts + (cI + 0);
            var p10 = (nodes.Count - 2) * circleVerts + (cI + 1) % circleVerts;
            var p01 = verts.Length - 1;
            // The tip triangles are stored right after all the side quads.
            var ti0 = (nodes.Count - 2) * circleVerts * 6 + cI * 3;
            tris[ti0 + 0] = p00;
            tris[ti0 + 1] = p10;
            tris[ti0 + 2] = p01;
        }

        mesh.triangles = tris;

        // Every vertex gets the same UV, so the whole mesh samples one point of its texture.
        var uvs = new Vector2[verts.Length];
        for (int i = 0; i < uvs.Length; i++)
            uvs[i] = new Vector2(0.5f, 0.5f);
        mesh.uv = uvs;

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.RecalculateTangents();

        Destroy(mf.mesh);
        mf.mesh = mesh;
    }
}
