/*
 * Tests three engine-level components, each on a freshly reset engine with its own throwaway data
 * folder. The first is a joint grid whose randomize call spreads its movement over a number of
 * frames. The second is a light component that copies a target's position into a material property
 * every frame, and the third is a CompareTag overload that accepts several tags. No game scene is
 * loaded, so only the objects each test creates exist.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class EngineComponentsTests
{
    /// <summary>
    /// Each call makes a new GUID-named temp folder, so data from one test never reaches the next.
    /// </summary>
    static void FreshEngine() =>
        EngineHost.Reset(Path.Combine(Path.GetTempPath(), "engine-components-" + System.Guid.NewGuid().ToString("N")));

    [Fact]
    public void RandomizeMovesEveryJointWithinItsBoundOverItsIterations()
    {
        FreshEngine();
        var grid = new GameObject("Grid").AddComponent<JointVisualizer>();
        grid.SizeX = 3;
        grid.SizeY = 2;
        grid.Iterations = 10;
        EngineHost.RunFrames(1);

        // Iterations is 10, so three frames in the movement is unfinished and the midway snapshot
        // differs from the final one. Twenty more frames is past the end.
        grid.RandomizeIterated();
        EngineHost.RunFrames(3);
        var midway = (Vector2[,])grid.Joints.Clone();
        EngineHost.RunFrames(20);

        bool movedAfterMidway = false;
        for (int x = 0; x < 3; x++)
            for (int y = 0; y < 2; y++)
            {
                // The test uses grid point (x, y) as joint x,y's resting place, so the offset is
                // what randomizing added. Each offset must be non-zero and within one unit on each
                // axis.
                var offset = grid.Joints[x, y] - new Vector2(x, y);
                Assert.True(offset != Vector2.zero);
                Assert.InRange(offset.x, -1f, 1f);
                Assert.InRange(offset.y, -1f, 1f);
                movedAfterMidway |= grid.Joints[x, y] != midway[x, y];
            }
        Assert.True(movedAfterMidway);
        // Five more frames must leave every joint unchanged, which shows the movement stops after
        // its iterations.
        var done = (Vector2[,])grid.Joints.Clone();
        EngineHost.RunFrames(5);
        Assert.Equal(done, grid.Joints);
    }

    [Fact]
    public void DioLightWritesItsTargetPositionIntoTheMaterialEveryFrame()
    {
        FreshEngine();
        var target = new GameObject("Target").transform;
        target.position = new Vector3(1, 2, 3);
        var lamp = new GameObject("Lamp");
        lamp.AddComponent<SpriteRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        var light = lamp.AddComponent<DioLight>();
        light.target = target;
        light.distanceParameterName = "_LightPosition";

        EngineHost.RunFrames(1);
        var material = lamp.GetComponent<SpriteRenderer>().sharedMaterial;
        // xyz follow the target and w is 1, so (1, 2, 3) is stored as (1, 2, 3, 1).
        Assert.Equal(new Vector4(1, 2, 3, 1), material.GetVector("_LightPosition"));

        // Moving the target and running one frame checks that the value is rewritten each frame,
        // not only at start.
        target.position = new Vector3(-4, 5, 0);
        EngineHost.RunFrames(1);
        Assert.Equal(new Vector4(-4, 5, 0, 1), material.GetVector("_LightPosition"));
    }

    [Fact]
    public void CompareTagMatchesAnyOfSeveralTags()
    {
        FreshEngine();
        var eventSystem = new GameObject("EventSystem") { tag = "EventSystem" };

        // The overload returns true if the tag equals any argument. A plain object with the
        // default tag matches neither.
        Assert.True(eventSystem.CompareTag("MainCamera", "EventSystem"));
        Assert.False(eventSystem.CompareTag("MainCamera", "Blob"));
        Assert.False(new GameObject("Plain").CompareTag("MainCamera", "EventSystem"));
    }
}
