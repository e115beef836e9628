/*
 * Keeps a SizeX by SizeY grid of points and runs in the editor as well as in play mode. Start and
 * OnEnable both reset every point to its integer (x, y) position and replace the per-cell meshes.
 * Randomize jitters the points, and RandomizeIterated repeats that once per frame for Iterations
 * frames. OnDrawGizmos draws each point, the lines to its neighbours, and a grey quad for each
 * cell, built from the current points and the Triangles array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class JointVisualizer : MonoBehaviour {

    /// <summary>
    /// Indexed [x, y]; each point is an offset from the object's transform position.
    /// </summary>
    public Vector2[,] Joints;
    public Mesh[,] Meshes;

    /// <summary>
    /// Index list for every cell quad, whose vertices are 0 = (x, y), 1 = (x+1, y), 2 = (x, y+1)
    /// and 3 = (x+1, y+1); every index must lie between 0 and 3.
    /// </summary>
    public int[] Triangles;

    public int SizeX;
    public int SizeY;

    public int Iterations = 50;

    Coroutine runningCoroutine;

    // Use this for initialization
    void Start()
    {
        Joints = new Vector2[SizeX, SizeY];
        // DestroyImmediate is used because Destroy is not allowed in edit mode; it releases the
        // old meshes before new ones replace them.
        if (Meshes != null)
            foreach (Mesh mesh in Meshes) DestroyImmediate(mesh);
        Meshes = new Mesh[SizeX, SizeY];
        for (int x = 0; x < Joints.GetLength(0); x++)
        {
            for (int y = 0; y < Joints.GetLength(1); y++)
            {
                Joints[x, y] = new Vector2(x, y);
                Meshes[x,y] = new Mesh();
            }
        }
    }

    private void OnEnable()
    {
        Joints = new Vector2[SizeX, SizeY];
        if (Meshes != null)
            foreach (Mesh mesh in Meshes) DestroyImmediate(mesh);
        Meshes = new Mesh[SizeX, SizeY];
        for (int x = 0; x < Joints.GetLength(0); x++)
        {
            for (int y = 0; y < Joints.GetLength(1); y++)
            {
                Joints[x, y] = new Vector2(x, y);
                Meshes[x, y] = new Mesh();
            }
        }
    }

    [ContextMenu("Randomize")]
    public void RandomizeIterated()
    {
        runningCoroutine = StartCoroutine(Randomizer(Iterations));
    }

    public void Randomize()
    {
        for (int x = 0; x < Joints.GetLength(0); x++)
        {
            for (int y = 0; y < Joints.GetLength(1); y++)
            {
                // Each call moves every point by up to 0.1 on each axis, so after 50 iterations a
                // point can be at most 5 units from where it started on either axis.
                Joints[x, y] += new Vector2(UnityEngine.Random.Range(-.1f, .1f), UnityEngine.Random.Range(-.1f, .1f));
            }
        }
    }

    private void OnDrawGizmos()
    {
        if (Joints != null)
        {
            
            Gizmos.color = Color.green;
            for (int x = 0; x < Joints.GetLength(0); x++)
            {
                for (int y = 0; y < Joints.GetLength(1); y++)
                {
                    Gizmos.DrawWireCube(transform.position + (Vector3)Joints[x, y], Vector3.one / 5);

                    if (x > 0) Gizmos.DrawLine(transform.position + (Vector3)Joints[x, y], transform.position + (Vector3)Joints[x - 1, y]);
                    // Quads are built only where x+1 and y+1 both exist, so a 5 by 4 grid draws 4
                    // by 3 quads, and the meshes in the last row and column stay empty.
                    if (x < Joints.GetLength(0) - 1)
                    {
                        if (y < Joints.GetLength(1) - 1)
                        {
                            // Shades each quad by its column: with SizeX 5, column 0 is black and
                            // column 2 is 0.4 grey.
                            float n = (float)x / (float)Joints.GetLength(0);
                            Gizmos.color = new Color(n,n,n);
                            Vector3[] vertices = new Vector3[4];
                            vertices[0] = Joints[x, y];
                            vertices[1] = Joints[x+1, y];
                            vertices[2] = Joints[x, y+1];
                            vertices[3] = new Vector3(Joints[x+1, y+1].x, Joints[x+1, y+1].y);

                            Meshes[x, y].vertices = vertices;
                            Meshes[x, y].triangles = Triangles;
                            Vector3[] normals = new Vector3[4];
                            normals[0] = -Vector3.forward;
                            normals[1] = -Vector3.forward;
                            normals[2] = -Vector3.forward;
                            normals[3] = -Vector3.forward;
                            Meshes[x, y].normals = normals;

                            Vector2[] uv = new Vector2[4];
                            uv[0] = new Vector2(0,0);
                            uv[1] = new Vector2(1,0);
                            uv[2] = new Vector2(0,1);
                            uv[3] = new Vector2(1,1);
                            Meshes[x, y].uv = uv;

                            Gizmos.DrawMesh(Meshes[x,y], transform.position);
                        }
                        // Sets the colour back to green, because the quad above changed
                        // Gizmos.color; the later lines are drawn green. Each edge is drawn twice,
                        // once from each end.
                        Gizmos.color = Color.green;
                        Gizmos.DrawLine(transform.position + (Vector3)Joints[x, y], transform.position + (Vector3)Joints[x + 1, y]);
                    }
                    if (y > 0) Gizmos.DrawLine(transform.position + (Vector3)Joints[x, y], transform.position + (Vector3)Joints[x, y - 1]);
                    if (y < Joints.GetLength(1) - 1) Gizmos.DrawLine(transform.position + (Vector3)Joints[x, y], transform.position + (Vector3)Joints[x, y + 1]);
                }
            }
        }
    }

    IEnumerator Randomizer(int iterations)
    {
        // StartCoroutine runs this body up to its first yield before it returns, so
        // runningCoroutine still holds the previous run here; stopping that run keeps two
        // randomizers from jittering the points at once.
        if (runningCoroutine != null) StopCoroutine(runningCoroutine);
        for(int i = 0; i < iterations; i++)
        {
            Randomize();
            // Waits for the end of the frame, so the points are jittered once per frame.
            yield return new WaitForEndOfFrame();
        }
        
    }

}
